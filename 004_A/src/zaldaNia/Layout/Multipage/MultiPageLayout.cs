/*
 * Splits a LayoutGraph into pages no larger than MaximumPageSize. Edges that cross pages become
 * connector nodes, and nodes that are repeated become proxy and proxy-reference nodes. For graphs
 * that MultiPageSplitter accepts, calculateLayout hands the work to it; otherwise it runs
 * CreatePages, ReducePageCount and PackPages, and then FinalizePages lays out every changed page
 * again and numbers the pages. All these steps share per-run state that Initialize sets up and
 * calculateLayout releases: the LayoutContext holds a MultiPageNodeInfo or MultiPageEdgeInfo for
 * each element and maps ids to the element that currently holds them, alongside the changed-page
 * set, the bounds cache and the grouping maps. PageMerger picks merge groups from a weighted page
 * graph, the MaximumDuration budget bounds most steps, and LayoutCopyFactory makes infos, ids and
 * data-provider values follow each element onto its new page.
 */
using System;
using System.Collections.Generic;

namespace zaldaNia.Layout.Multipage
{
    /// <summary>
    /// Layout stage whose CoreLayout lays out each single page. ApplyLayout runs the whole
    /// pagination and passes the MultiPageLayoutResult to LayoutCallback.
    /// </summary>
    public class MultiPageLayout : LayoutStageBase
    {
        /// <summary>
        /// Keys for providers that a caller registers on the input graph. calculateLayout throws if
        /// the node id, edge id, node label id or edge label id provider is absent. All six keys
        /// are also in excludedDataProviderKeys, so page graphs never get copies of them.
        /// </summary>
        public static readonly Algorithms.NodeDpKey<object> NodeClusterIdDpKey;
        public static readonly Algorithms.NodeDpKey<object> NodeIdDpKey;
        public static readonly Algorithms.EdgeDpKey<object> EdgeIdDpKey;
        public static readonly Algorithms.IEdgeLabelLayoutDpKey<object> EdgeLabelIdDpKey;
        public static readonly Algorithms.INodeLabelLayoutDpKey<object> NodeLabelIdDpKey;
        public static readonly Algorithms.EdgeDpKey<object> EdgeTypeDpKey;

        /// <summary>
        /// Provider keys that LayoutCopyFactory.BeforeCopy and CopyDataProviders skip.
        /// InsertGroupNodes and TransferGrouping rebuild the grouping keys on each page, and this
        /// class's id keys are handled through the LayoutContext.
        /// </summary>
        private static readonly HashSet excludedDataProviderKeys;
        /// <summary>
        /// Gap in layout units that PlaceSideBySide leaves between two combined pages;
        /// TryPlaceSideBySide includes it when it checks whether both fit.
        /// </summary>
        private const double ComponentSpacing = 50d;
        /// <summary>
        /// Tolerance used by HasRoutingStyle. A segment counts as axis-parallel when one of its
        /// extents is at most this value, and as a 45-degree diagonal when its two extents differ
        /// by at most this value.
        /// </summary>
        private const double SegmentTolerance = 0.51;
        /// <summary>
        /// Upper bound for the edge keys in PageMerger. A key is this value minus the connection
        /// weight, so a strongly connected pair gets a small key.
        /// </summary>
        private const int MaximumEdgeWeight = 200;

        /// <summary>
        /// When true, AreIdsCompatible lets two pages combine only if their common proxy data
        /// (GetCommonId) is equal or is null on one side.
        /// </summary>
        private bool strictClusterSeparation;
        private Algorithms.Geometry.YDimension maximumPageSize;
        private long maximumDuration;
        /// <summary>
        /// Holds the sbyte value of a GroupingMode. The setter accepts only AllNodes, Ignore and
        /// OriginalNodesOnly.
        /// </summary>
        private sbyte groupingMode;
        /// <summary>
        /// Bit set read by EdgeKey. Bit 1 puts every edge on its own connector, bit 2 makes
        /// bundling depend on direction, and bit 4 bundles only edges with equal EdgeTypeDpKey
        /// values.
        /// </summary>
        private int edgeBundleModeMask;
        private bool labelingEnabled;
        private ILayoutStage labeling;
        private bool degreeBasedMerging;
        private IElementFactory elementFactory;
        private ILayoutCallback layoutCallback;
        /// <summary>
        /// Clock reading taken by Initialize. GetRemainingTime and the parameterless HasTimeLeft
        /// measure the run budget from it.
        /// </summary>
        private long startTime;
        /// <summary>
        /// Working list of page graphs. FinalizePages replaces it with the final ordering, and
        /// calculateLayout sets it to null once the result holds it.
        /// </summary>
        private ObjectArrayList pages;
        private LayoutGraph originalGraph;
        /// <summary>
        /// Holds the info and id mapping of every element on every page. Initialize creates it for
        /// each run and calculateLayout drops it, so the id-based helpers work only during a run.
        /// </summary>
        private LayoutContext layoutContext;
        /// <summary>
        /// Maps each page graph to the set of original group ids it contains. It is null when
        /// grouping is inactive, and then SharesGroups and GetSharedEdgeWeight report no sharing.
        /// </summary>
        private HashMap groupIdsByPage;
        /// <summary>
        /// Pages that merging, packing or connector removal created or modified. FinalizePages lays
        /// out only these again.
        /// </summary>
        private HashSet changedPages;
        /// <summary>
        /// Bounding rectangles per page. GetBounds fills it lazily, FitsPage and PlaceSideBySide
        /// set entries directly, and DisposePage and FitsPage drop entries.
        /// </summary>
        private HashMap boundsCache;
        /// <summary>
        /// Parent group id for each original node id. It is null when grouping is ignored or no
        /// group nodes exist, and every grouping helper returns early while it is null.
        /// </summary>
        private HashMap parentIds;
        /// <summary>
        /// Insets object per original group id, read from GroupNodeInsetsDpKey; each value is null
        /// when that provider is absent.
        /// </summary>
        private HashMap groupInsets;
        private int additionalParentCount;
        private bool multipleComponentsOnSinglePage = true;
        private bool createProxyReferenceNodes = true;

        /// <summary>
        /// Creates the public keys, each tagged with this type and its own name, and fills the
        /// excluded-key set before any instance copies pages.
        /// </summary>
        static MultiPageLayout()
        {
            NodeClusterIdDpKey = new Algorithms.NodeDpKey<object>(typeof(MultiPageLayout), "NodeClusterIdDpKey");
            NodeIdDpKey = new Algorithms.NodeDpKey<object>(typeof(MultiPageLayout), "NodeIdDpKey");
            EdgeIdDpKey = new Algorithms.EdgeDpKey<object>(typeof(MultiPageLayout), "EdgeIdDpKey");
            EdgeLabelIdDpKey = new Algorithms.IEdgeLabelLayoutDpKey<object>(typeof(MultiPageLayout), "EdgeLabelIdDpKey");
            NodeLabelIdDpKey = new Algorithms.INodeLabelLayoutDpKey<object>(typeof(MultiPageLayout), "NodeLabelIdDpKey");
            EdgeTypeDpKey = new Algorithms.EdgeDpKey<object>(typeof(MultiPageLayout), "EdgeTypeDpKey");
            excludedDataProviderKeys = new HashSet();
            excludedDataProviderKeys.TryAdd(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
            excludedDataProviderKeys.TryAdd(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
            excludedDataProviderKeys.TryAdd(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey);
            excludedDataProviderKeys.TryAdd(zaldaNia.Layout.Grouping.GroupingKeys.GroupNodeInsetsDpKey);
            excludedDataProviderKeys.TryAdd(zaldaNia.Layout.Grouping.GroupingKeys.MinimumNodeSizeDpKey);
            excludedDataProviderKeys.TryAdd(NodeClusterIdDpKey);
            excludedDataProviderKeys.TryAdd(NodeIdDpKey);
            excludedDataProviderKeys.TryAdd(EdgeIdDpKey);
            excludedDataProviderKeys.TryAdd(EdgeLabelIdDpKey);
            excludedDataProviderKeys.TryAdd(NodeLabelIdDpKey);
            excludedDataProviderKeys.TryAdd(EdgeTypeDpKey);
        }
        
        /// <summary>
        /// Wraps the given core layout. Defaults: a 1000 by 1000 page, no time limit,
        /// GroupingMode.AllNodes and degree-based merging. Proxy reference nodes and several
        /// components per page are enabled by their field initializers, and labeling stays off even
        /// though a labeler is prepared.
        /// </summary>
        public MultiPageLayout(ILayoutAlgorithm core) : base(core)
        {
            // The prepared GenericLabeling places edge labels only and has a duration limit of 1.
            // ApplyPageLayout uses it only while LabelingEnabled is set.
            labeling = new zaldaNia.Layout.Labeling.GenericLabeling();
            ((zaldaNia.Layout.Labeling.GenericLabeling) labeling).PlaceNodeLabels = false;
            ((zaldaNia.Layout.Labeling.GenericLabeling) labeling).MaximumDuration = 1L;
            maximumPageSize = new Algorithms.Geometry.YDimension(1000d, 1000d);
            maximumDuration = long.MaxValue;
            groupingMode = (sbyte) zaldaNia.Layout.Multipage.GroupingMode.AllNodes;
            degreeBasedMerging = true;
        }

        public virtual bool CreateProxyReferenceNodes
        {
            get { return createProxyReferenceNodes; }
            set { createProxyReferenceNodes = value; }
        }

        public virtual bool StrictClusterSeparation
        {
            get { return strictClusterSeparation; }
            set { strictClusterSeparation = value; }
        }

        public virtual bool LabelingEnabled
        {
            get { return labelingEnabled; }
            set { labelingEnabled = value; }
        }

        /// <summary>
        /// Factory hook that the ElementFactory getter calls when no factory is set.
        /// </summary>
        protected virtual IElementFactory CreateElementFactory()
        {
            return new DefaultElementFactory();
        }

        /// <summary>
        /// Lazily creates the factory that builds connector, proxy and proxy-reference elements.
        /// After null is assigned, the next read creates a new factory through
        /// CreateElementFactory.
        /// </summary>
        public virtual IElementFactory ElementFactory
        {
            get
            {
                if (elementFactory == null)
                {
                    elementFactory = CreateElementFactory();
                }
                return elementFactory;
            }
            set { elementFactory = value; }
        }

        public virtual ILayoutCallback LayoutCallback
        {
            get { return layoutCallback; }
            set { layoutCallback = value; }
        }

        /// <summary>
        /// Negative values are rejected with an ArgumentException; zero and above are stored as
        /// given.
        /// </summary>
        public virtual int AdditionalParentCount
        {
            get { return additionalParentCount; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(
                        "Additional parent count must not be negative.");
                }
                additionalParentCount = value;
            }
        }

        /// <summary>
        /// Exposes the bit set used by EdgeKey; values pass through an sbyte cast in both
        /// directions.
        /// </summary>
        public virtual EdgeBundleModes EdgeBundleModeMask
        {
            get { return (EdgeBundleModes) (sbyte) edgeBundleModeMask; }
            set { edgeBundleModeMask = (sbyte) value; }
        }

        /// <summary>
        /// Any value other than the three named modes throws. Ignore makes InitializeGrouping turn
        /// off all group handling.
        /// </summary>
        public virtual GroupingMode GroupingMode
        {
            get { return (GroupingMode) groupingMode; }
            set
            {
                if (value != zaldaNia.Layout.Multipage.GroupingMode.AllNodes && value != zaldaNia.Layout.Multipage.GroupingMode.Ignore
                                                   && value != zaldaNia.Layout.Multipage.GroupingMode.OriginalNodesOnly)
                {
                    throw new ArgumentException("Invalid group mode " + (sbyte) value);
                }
                groupingMode = (sbyte) value;
            }
        }

        /// <summary>
        /// Time budget in the units of LangSupport.GetFixedTimeMillis. long.MaxValue means
        /// unlimited and GetRemainingTime handles it as a special case; negative values throw.
        /// </summary>
        public virtual long MaximumDuration
        {
            get { return maximumDuration; }
            set
            {
                if (value < 0L)
                {
                    throw new ArgumentException("Invalid duration " + value);
                }
                maximumDuration = value;
            }
        }

        public virtual ILayoutStage Labeling
        {
            get { return labeling; }
            set { labeling = value; }
        }

        /// <summary>
        /// When false, PackPages skips PlaceConnectedComponents, so only pages linked through
        /// connectors are packed onto one page.
        /// </summary>
        public virtual bool MultipleComponentsOnSinglePage
        {
            get { return multipleComponentsOnSinglePage; }
            set { multipleComponentsOnSinglePage = value; }
        }

        internal virtual LayoutContext GetLayoutContext()
        {
            return layoutContext;
        }

        /// <summary>
        /// Resets the per-run state before pages are built. InitializeGrouping must run after the
        /// LayoutContext exists, because it reads node ids from the context.
        /// </summary>
        private void Initialize(LayoutGraph graph)
        {
            startTime = LangSupport.GetFixedTimeMillis();
            originalGraph = graph;
            layoutContext = new LayoutContext(graph, this);
            changedPages = new HashSet();
            pages = new ObjectArrayList();
            boundsCache = new HashMap();
            InitializeGrouping();
        }

        /// <summary>
        /// Spends two shares of the remaining budget: 70 percent on merging connected pages, then
        /// 50 percent of what is left on absorbing pages of at most six nodes. With 1000 ms left,
        /// the first step may use 700; if it takes 400, the second step gets half of the remaining
        /// 600, which is 300.
        /// </summary>
        private void ReducePageCount()
        {
            if (HasTimeLeft())
            {
                MergeConnectedPages(pages, LangSupport.TruncateToLong(GetRemainingTime() * 0.7), false, true, 2);
            }
            if (HasTimeLeft())
            {
                MergeSmallPages(6, LangSupport.TruncateToLong(GetRemainingTime() * 0.5));
            }
        }

        /// <summary>
        /// First packs neighbour pages linked by connectors side by side. If allowed, it then packs
        /// any small pages together. Finally it removes connector pairs whose two ends now share a
        /// page. Each step runs only while time remains.
        /// </summary>
        private void PackPages()
        {
            if (HasTimeLeft())
            {
                PackNeighborPages(true, pages);
            }
            if (HasTimeLeft() && MultipleComponentsOnSinglePage)
            {
                PlaceConnectedComponents(pages);
            }
            if (HasTimeLeft())
            {
                RemoveRedundantConnectors(pages, GetRemainingTime());
            }
        }

        /// <summary>
        /// Binds an existing info to a new node and registers the node under the info's id in the
        /// LayoutContext.
        /// </summary>
        internal virtual void AdoptNodeInfo(Algorithms.Node node, INodeInfo info)
        {
            ((MultiPageNodeInfo) info).node = node;
            layoutContext.SetInfo(node, info);
            layoutContext.SetId(node, info.Id);
        }

        /// <summary>
        /// Uses the element factory to create an edge between a connector and the page node other.
        /// The info takes the original edge's id as represented edge id, and its constructor types
        /// the edge as Connector. atTarget is true when other is the target of the original edge.
        /// </summary>
        internal virtual Algorithms.Edge CreateConnectorEdge(LayoutGraph graph, Algorithms.Node connector, Algorithms.Node other, Algorithms.Edge origEdge, bool atTarget)
        {
            // The factory receives only the context, so the context is first pointed at the page
            // being built.
            layoutContext.SetGraph(graph);
            object id = layoutContext.GetEdgeInfo(origEdge).Id;
            Algorithms.Edge edge = ElementFactory.CreateConnectorEdge(layoutContext, connector, other, id, atTarget);
            layoutContext.SetInfo(edge, new MultiPageEdgeInfo(edge, edge, id, layoutContext));
            layoutContext.SetId(edge, edge);
            return edge;
        }

        /// <summary>
        /// Creates one connector for a bundle of original edges that leave the page. The
        /// represented id is the id of the node on the other side; for a non-normal node it is the
        /// id that node stands for.
        /// </summary>
        internal virtual Algorithms.Node CreateConnectorNode(LayoutGraph graph, Algorithms.EdgeList edges, Algorithms.Node representedNode)
        {
            layoutContext.SetGraph(graph);
            MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(representedNode);
            object representedId = info.Type == NodeType.Normal ? info.Id : info.representedNodeId;
            Algorithms.Node node = ElementFactory.CreateConnectorNode(layoutContext, GetEdgeIds(edges), representedId);
            // The connector group id is an EdgeKey of the first bundled edge. The connector built
            // for the same bundle on the other endpoint's page has an equal key, which lets
            // LinkConnectors and MergePages pair the two.
            EdgeKey key = new EdgeKey(this, edges.FirstEdge());
            layoutContext.SetInfo(node, new MultiPageNodeInfo(node, node, key, representedId, layoutContext));
            layoutContext.SetId(node, node);
            return node;
        }

        /// <summary>
        /// Collects the info ids of the given edges in list order, for the element factory.
        /// </summary>
        private Algorithms.YList GetEdgeIds(Algorithms.EdgeList edges)
        {
            Algorithms.YList yList = new Algorithms.YList();
            Algorithms.IEdgeCursor edgeCursor = edges.Edges();
            while (edgeCursor.Ok)
            {
                IEdgeInfo edgeInfo = layoutContext.GetEdgeInfo(edgeCursor.Edge);
                yList.Add(edgeInfo.Id);
                edgeCursor.Next();
            }
            return yList;
        }

        internal virtual void SetReferencingNodeId(INodeInfo info, object referencingNodeId)
        {
            ((MultiPageNodeInfo) info).referencingNodeId = referencingNodeId;
        }

        /// <summary>
        /// Creates a proxy that stands for representedNode on graph. The proxy takes over the
        /// represented node's proxy data, has no referencing node yet, and keeps the default page
        /// rank until SplitCenterPage sets one.
        /// </summary>
        private Algorithms.Node CreateProxyNode(LayoutGraph graph, Algorithms.Node representedNode)
        {
            layoutContext.SetGraph(graph);
            MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(representedNode);
            Algorithms.Node node = ElementFactory.CreateProxyNode(layoutContext, info.representedNodeId);
            object representedId = info.Type == NodeType.Normal ? info.Id : info.representedNodeId;
            MultiPageNodeInfo proxyInfo = new MultiPageNodeInfo(node, node, null, representedId, (sbyte) NodeType.Proxy, info.ProxyData(), layoutContext);
            layoutContext.SetInfo(node, proxyInfo);
            layoutContext.SetId(node, node);
            return node;
        }

        /// <summary>
        /// Turns an existing node into a proxy of reference without creating an element. Unlike
        /// CreateProxyNode, it also stores the represented id as the referencing id.
        /// </summary>
        internal virtual void MarkAsProxy(Algorithms.Node proxy, Algorithms.Node reference)
        {
            MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(reference);
            object representedId = info.Type == NodeType.Normal ? info.Id : info.representedNodeId;
            INodeInfo proxyInfo = new MultiPageNodeInfo(proxy, proxy, representedId, representedId, (sbyte) NodeType.Proxy, info.ProxyData(), layoutContext);
            layoutContext.SetInfo(proxy, proxyInfo);
            layoutContext.SetId(proxy, proxy);
        }

        /// <summary>
        /// Creates a 30 by 30 placeholder group node. Its id is the node itself and its represented
        /// id is the original group's id, which InsertGroupNodes uses to find the next parent.
        /// </summary>
        private Algorithms.Node CreateGroupNode(LayoutGraph graph, Algorithms.Node originalGroup)
        {
            Algorithms.Node node = graph.CreateNode();
            graph.SetSize(node, 30d, 30d);
            object id = layoutContext.GetId(originalGroup);
            layoutContext.SetInfo(node, new MultiPageNodeInfo(node, node, id, layoutContext));
            layoutContext.SetId(node, node);
            return node;
        }

        /// <summary>
        /// Creates an edge of type ProxyReference from a proxy-reference node to other. The factory
        /// receives the referencing proxy's id, while the info's id is the edge itself.
        /// </summary>
        internal virtual Algorithms.Edge CreateProxyRefEdge(LayoutGraph graph, Algorithms.Node proxyRef, Algorithms.Node other, Algorithms.Node referencingProxy)
        {
            layoutContext.SetGraph(graph);
            object id = layoutContext.GetId(referencingProxy);
            Algorithms.Edge edge = ElementFactory.CreateProxyReferenceEdge(layoutContext, proxyRef, other, id);
            layoutContext.SetInfo(edge, new MultiPageEdgeInfo(edge, edge, (sbyte) EdgeType.ProxyReference, layoutContext));
            layoutContext.SetId(edge, edge);
            return edge;
        }

        /// <summary>
        /// Creates an edge between a proxy and another node. Its info copies that of origEdge, so
        /// it keeps that edge's id, type and represented id; the factory also receives the id of
        /// the node the proxy stands for.
        /// </summary>
        private Algorithms.Edge CreateProxyEdge(LayoutGraph graph, Algorithms.Node proxy, Algorithms.Node other, Algorithms.Edge origEdge, Algorithms.Node referencedNode)
        {
            layoutContext.SetGraph(graph);
            IEdgeInfo edgeInfo = layoutContext.GetEdgeInfo(origEdge);
            object id = layoutContext.GetId(referencedNode);
            Algorithms.Edge edge = ElementFactory.CreateProxyEdge(layoutContext, proxy, other, edgeInfo.Id, id);
            layoutContext.SetInfo(edge, new MultiPageEdgeInfo(edge, edgeInfo));
            layoutContext.SetId(edge, edge);
            return edge;
        }

        /// <summary>
        /// Creates the proxy-reference node for referencingProxy, with the proxy's id as its
        /// referencing id.
        /// </summary>
        internal virtual Algorithms.Node CreateProxyRefNode(LayoutGraph graph, Algorithms.Node referencingProxy)
        {
            layoutContext.SetGraph(graph);
            object id = layoutContext.GetId(referencingProxy);
            Algorithms.Node node = ElementFactory.CreateProxyReferenceNode(layoutContext, id);
            layoutContext.SetInfo(node, new MultiPageNodeInfo(node, node, id, (sbyte) NodeType.ProxyReference, layoutContext));
            layoutContext.SetId(node, node);
            ((MultiPageNodeInfo) layoutContext.GetNodeInfo(referencingProxy)).referencingNodeId = node;
            return node;
        }

        /// <summary>
        /// Duplicates each edge label of sourceEdge onto targetEdge with the same oriented box,
        /// model, parameter and preferred placement. Label ids carry over only where the source
        /// label has an info in context.
        /// </summary>
        internal static void CopyEdgeLabels(Algorithms.Edge sourceEdge, Algorithms.Edge targetEdge, LayoutContext context)
        {
            IEdgeLabelLayout[] edgeLabelLayout = ((LayoutGraph) sourceEdge.Graph).GetEdgeLabelLayout(sourceEdge);
            if (edgeLabelLayout != null && edgeLabelLayout.Length != 0)
            {
                for (int i = 0; i < edgeLabelLayout.Length; i++)
                {
                    EdgeLabelLayout label = new EdgeLabelLayout();
                    label.OrientedBox = new Algorithms.Geometry.YOrientedRectangle(edgeLabelLayout[i].OrientedBox);
                    label.ModelParameter = edgeLabelLayout[i].ModelParameter;
                    label.SetLabelModel(edgeLabelLayout[i].LabelModel);
                    label.SetPreferredPlacementDescriptor(edgeLabelLayout[i].PreferredPlacementDescriptor);
                    IEdgeLabelInfo labelInfo = context.GetEdgeLabelInfo(edgeLabelLayout[i]);
                    if (labelInfo != null)
                    {
                        context.SetInfo(label, new EdgeLabelInfo(label, labelInfo));
                    }
                    context.AddEdgeLabel(label, targetEdge);
                }
            }
        }

        /// <summary>
        /// Runs calculateLayout and passes the result to LayoutCallback when one is set; without a
        /// callback the result is discarded.
        /// </summary>
        public override void ApplyLayout(LayoutGraph graph)
        {
            MultiPageLayoutResult result = calculateLayout(graph);
            ILayoutCallback callback = LayoutCallback;
            if (callback != null)
            {
                callback.LayoutDone(result);
            }
        }

        /// <summary>
        /// Replaces the group provider with a map that is true exactly for the nodes
        /// GroupingSupport reports as having children. calculateLayout restores the caller's
        /// provider afterwards.
        /// </summary>
        private void MarkGroupNodes(LayoutGraph graph)
        {
            Algorithms.INodeMap nodeMap = Algorithms.Util.Maps.CreateHashedNodeMap();
            zaldaNia.Layout.Grouping.GroupingSupport groupingSupport = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
            Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                nodeMap.SetBool(node, groupingSupport.HasChildren(node));
                nodeCursor.Next();
            }
            groupingSupport.Dispose();
            graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, nodeMap);
        }

        /// <summary>
        /// Main entry point. It requires the four id providers and returns an empty result for an
        /// empty graph. Otherwise it builds pages in one of two ways, after which FinalizePages
        /// settles their layouts and page numbers.
        /// </summary>
        public virtual MultiPageLayoutResult calculateLayout(LayoutGraph graph)
        {
            if (graph.GetDataProvider(NodeIdDpKey) == null)
            {
                throw new ArgumentException("DataProvider NODE_ID_DPKEY is not registered!");
            }
            if (graph.GetDataProvider(EdgeIdDpKey) == null)
            {
                throw new ArgumentException("DataProvider EDGE_ID_DPKEY is not registered!");
            }
            if (graph.GetDataProvider(NodeLabelIdDpKey) == null)
            {
                throw new ArgumentException("DataProvider NODE_LABEL_ID_DPKEY is not registered!");
            }
            if (graph.GetDataProvider(EdgeLabelIdDpKey) == null)
            {
                throw new ArgumentException("DataProvider EDGE_LABEL_ID_DPKEY is not registered!");
            }
            // An empty graph returns before any per-run state is created.
            if (graph.Empty)
            {
                return new MultiPageLayoutResult();
            }
            // The caller's group provider is kept here so it can be put back after the pages are
            // built.
            Algorithms.IDataProvider dataProvider = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
            if (dataProvider != null)
            {
                MarkGroupNodes(graph);
            }
            Initialize(graph);
            MultiPageSplitter splitter = new MultiPageSplitter(this);
            // The splitter pages graphs it accepts directly; the create, merge and pack steps run
            // only in the general case.
            if (splitter.IsTreeCompatible(originalGraph))
            {
                pages = splitter.ComputePages(originalGraph);
            }
            else
            {
                CreatePages();
                ReducePageCount();
                PackPages();
            }
            FinalizePages();
            MultiPageLayoutResult result =
                new MultiPageLayoutResult(pages, layoutContext);
            // Releases the page list and the context so the instance keeps no references into this
            // run; the result holds its own.
            pages = null;
            layoutContext = null;
            if (dataProvider != null)
            {
                graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, dataProvider);
            }
            return result;
        }

        /// <summary>
        /// Builds the final page list. A changed page is copied, given its grouping and laid out
        /// again, and the copy replaces the page only if it still fits. Every node receives its
        /// page number, and edges at a proxy that are neither connector nor proxy-reference edges
        /// are retyped as Proxy. Finally the grouping maps and caches are released.
        /// </summary>
        private void FinalizePages()
        {
            ObjectArrayList finalPages = new ObjectArrayList();
            for (int i = 0; i < pages.Count; i++)
            {
                LayoutGraph page = (LayoutGraph) pages[i];
                if (changedPages.Contains(page))
                {
                    // CopyPage does not update ids, so the old page stays consistent if the copy
                    // is rejected.
                    LayoutGraph copy = CopyPage(page);
                    TransferGrouping(page, copy);
                    ApplyPageLayout(copy);
                    if (FitsPage(copy))
                    {
                        page = copy;
                        finalPages.Add(page);
                        Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
                        while (nodeCursor.Ok)
                        {
                            MultiPageNodeInfo nodeInfo = (MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor.Node);
                            // nodeInfo.node is the copy, because LayoutCopyFactory created this
                            // info for it, so the ids now resolve to the copy's elements.
                            layoutContext.SetId(nodeInfo.node, nodeInfo.Id);
                            // One page is added per iteration, so i is also the page's index in
                            // finalPages.
                            nodeInfo.pageNo = i;
                            nodeCursor.Next();
                        }
                        Algorithms.IEdgeCursor edgeCursor = page.GetEdgeCursor();
                        while (edgeCursor.Ok)
                        {
                            MultiPageEdgeInfo edgeInfo = (MultiPageEdgeInfo) layoutContext.GetEdgeInfo(edgeCursor.Edge);
                            layoutContext.SetId(edgeInfo.edge, edgeInfo.Id);
                            edgeCursor.Next();
                        }
                    }
                    else
                    {
                        finalPages.Add(page);
                        Algorithms.INodeCursor nodeCursor2 = page.GetNodeCursor();
                        while (nodeCursor2.Ok)
                        {
                            ((MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor2.Node)).pageNo = i;
                            nodeCursor2.Next();
                        }
                    }
                }
                else
                {
                    finalPages.Add(page);
                    Algorithms.INodeCursor nodeCursor3 = page.GetNodeCursor();
                    while (nodeCursor3.Ok)
                    {
                        ((MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor3.Node)).pageNo = i;
                        nodeCursor3.Next();
                    }
                }
                Algorithms.IEdgeCursor edgeCursor2 = page.GetEdgeCursor();
                while (edgeCursor2.Ok)
                {
                    Algorithms.Edge edge = edgeCursor2.Edge;
                    MultiPageEdgeInfo edgeInfo2 = (MultiPageEdgeInfo) layoutContext.GetEdgeInfo(edge);
                    INodeInfo sourceInfo = layoutContext.GetNodeInfo(edge.Source);
                    INodeInfo targetInfo = layoutContext.GetNodeInfo(edge.Target);
                    // An edge ending at a proxy becomes a Proxy edge unless it is already a
                    // connector or proxy-reference edge.
                    if ((sourceInfo.Type == NodeType.Proxy || targetInfo.Type == NodeType.Proxy) && edgeInfo2.Type != EdgeType.Connector && edgeInfo2.Type != EdgeType.ProxyReference)
                    {
                        edgeInfo2.edgeType = (sbyte) EdgeType.Proxy;
                    }
                    edgeCursor2.Next();
                }
            }
            // The rebuilt list replaces pages, and the per-run maps are released because no later
            // step needs them.
            pages = finalPages;
            groupIdsByPage = null;
            changedPages = null;
            boundsCache = null;
            parentIds = null;
            groupInsets = null;
        }

        /// <summary>
        /// Removes group nodes that have no children, bottom up. Each removed group lowers its
        /// parent's child count, and a parent that reaches zero is removed too. If group A's only
        /// child is an empty group B, B is removed first, A's count drops from 1 to 0, and A
        /// follows. Empty or ungrouped pages are left alone.
        /// </summary>
        internal virtual void RemoveEmptyGroupNodes(LayoutGraph subgraph)
        {
            if (!subgraph.Empty && zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(subgraph))
            {
                zaldaNia.Layout.Grouping.GroupingSupport groupingSupport = new zaldaNia.Layout.Grouping.GroupingSupport(subgraph);
                Algorithms.NodeList nodeList = new Algorithms.NodeList();
                Algorithms.INodeMap nodeMap = Algorithms.Util.Maps.CreateHashedNodeMap();
                Algorithms.INodeCursor nodeCursor = subgraph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    Algorithms.Node node = nodeCursor.Node;
                    if (groupingSupport.IsGroupNode(node))
                    {
                        int num = groupingSupport.GetChildren(node).Count;
                        nodeMap.SetInt(node, num);
                        if (num == 0)
                        {
                            nodeList.Add(node);
                        }
                    }
                    nodeCursor.Next();
                }
                // The work list starts with the groups that are empty, and each parent is added
                // once its count reaches zero.
                while (!nodeList.IsEmpty())
                {
                    Algorithms.Node node2 = nodeList.PopNode();
                    Algorithms.Node parent = groupingSupport.GetParent(node2);
                    if (parent != null)
                    {
                        int num2 = nodeMap.GetInt(parent) - 1;
                        nodeMap.SetInt(parent, num2);
                        if (num2 == 0)
                        {
                            nodeList.Add(parent);
                        }
                    }
                    subgraph.RemoveNode(node2);
                }
                groupingSupport.Dispose();
            }
        }

        /// <summary>
        /// Removes connector pairs whose two ends landed on the same page and reconnects their
        /// original edges there. Pages are scanned in order, and each connector is marked with its
        /// page index plus one, so a partner that already carries the current page's mark was met
        /// earlier on this same page.
        /// </summary>
        private void RemoveRedundantConnectors(ObjectArrayList pageList, long duration)
        {
            long start = LangSupport.GetFixedTimeMillis();
            Algorithms.INodeMap nodeMap = Algorithms.Util.Maps.CreateHashedNodeMap();
            for (int i = 0; i < pageList.Count; i++)
            {
                LayoutGraph page = (LayoutGraph) pageList[i];
                bool changed = false;
                // Iterates over a snapshot, because RemoveConnectorPair deletes nodes from the
                // page.
                Algorithms.INodeCursor nodeCursor = new Algorithms.NodeList(page.GetNodeCursor()).Nodes();
                while (nodeCursor.Ok)
                {
                    Algorithms.Node node = nodeCursor.Node;
                    MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node);
                    if (info.Type == NodeType.Connector)
                    {
                        Algorithms.Node pageNode = layoutContext.GetPageNode(info.referencingNodeId);
                        // The mark is the index plus one, so page 0 uses mark 1 rather than 0.
                        if (nodeMap.GetInt(pageNode) == i + 1)
                        {
                            layoutContext.SetGraph(page);
                            if (RemoveConnectorPair(pageNode, node, GetRepresentedEdgeIds(node), layoutContext))
                            {
                                changedPages.TryAdd(page);
                                changed = true;
                            }
                        }
                        nodeMap.SetInt(node, i + 1);
                        // When duration has passed since the call started, the method tidies empty
                        // groups on the current page and then returns.
                        if (!HasTimeLeft(start, duration))
                        {
                            if (changed)
                            {
                                RemoveEmptyGroupNodes(page);
                            }
                            return;
                        }
                    }
                    nodeCursor.Next();
                }
                if (changed)
                {
                    RemoveEmptyGroupNodes(page);
                }
            }
        }

        /// <summary>
        /// Collects the represented edge id of every edge at the node, in cursor order.
        /// </summary>
        private Algorithms.YList GetRepresentedEdgeIds(Algorithms.Node node)
        {
            Algorithms.YList yList = new Algorithms.YList();
            Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                MultiPageEdgeInfo edgeInfo = (MultiPageEdgeInfo) layoutContext.GetEdgeInfo(edgeCursor.Edge);
                yList.Add(edgeInfo.representedEdgeId);
                edgeCursor.Next();
            }
            return yList;
        }

        /// <summary>
        /// Reconnects the pair through ReconnectConnectorPair with id updates. It then routes only
        /// the restored edges, inside a rectangle of the maximum page size centered on the bounds
        /// of everything else. Subclasses may override this; callers treat a true result as a
        /// change to the page.
        /// </summary>
        protected virtual bool RemoveConnectorPair(Algorithms.Node connector1, Algorithms.Node connector2, Algorithms.YList originalEdgeIds, LayoutContext context)
        {
            LayoutGraph graph = context.Graph;
            HashSet restoredEdges = new HashSet(ReconnectConnectorPair(connector1, connector2, graph, true));
            // The bounds leave out the restored edges, so their current geometry does not move the
            // routing area.
            Algorithms.Geometry.Rectangle2D boundingBox = GetFixedBounds(graph, null, new SetBoolProvider(restoredEdges));
            Algorithms.Geometry.YPoint center = new Algorithms.Geometry.YPoint(boundingBox.CenterX, boundingBox.CenterY);
            // Example: with a 1000 by 1000 page and fixed bounds centered at (300, 200), the
            // routing area spans from (-200, -300) to (800, 700).
            Algorithms.Geometry.YRectangle pageRectangle = new Algorithms.Geometry.YRectangle(center.X - maximumPageSize.WidthValue * 0.5d, center.Y - maximumPageSize.HeightValue * 0.5d, maximumPageSize.WidthValue, maximumPageSize.HeightValue);
            Algorithms.IDataProvider selectedEdges = new SetBoolProviderAlt(restoredEdges);
            layoutContext.SetGraph(graph);
            RouteRestoredEdges(graph, selectedEdges, pageRectangle);
            return true;
        }

        /// <summary>
        /// Decides whether a page fits. It counts at most four non-group nodes: two or fewer fit
        /// without measuring, and three fit when one of them is a proxy reference. In every other
        /// case the bounding box, labels included, must lie within MaximumPageSize in both
        /// directions.
        /// </summary>
        internal virtual bool FitsPage(LayoutGraph subgraph)
        {
            int num = 0;
            int num2 = 0;
            Algorithms.Geometry.Rectangle2D rectangle2D;
            for (Algorithms.INodeCursor nodeCursor = subgraph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
            {
                // Counting stops at four, because any larger count leads to the same measured
                // branch.
                if (num > 3)
                {
                    break;
                }
                INodeInfo info = layoutContext.GetNodeInfo(nodeCursor.Node);
                if (info.Type != NodeType.Group)
                {
                    num++;
                    if (info.Type == NodeType.ProxyReference)
                    {
                        num2++;
                    }
                }
            }
            bool result;
            // The cache entry is dropped even when no measurement is made, so GetBounds recomputes
            // the bounds after any layout change.
            boundsCache.RemoveKey(subgraph);
            if (num <= 2)
            {
                result = true;
            }
            else if (num == 3 && num2 > 0)
            {
                result = true;
            }
            else
            {
                // The measured box also becomes the page's cached bounds for the packing steps.
                rectangle2D = LayoutGraphUtilities.GetBoundingBox(subgraph, subgraph.GetNodeCursor(), subgraph.GetEdgeCursor(), true);
                boundsCache[subgraph] = rectangle2D;
                result = (rectangle2D.Width <= maximumPageSize.WidthValue && rectangle2D.Height <= maximumPageSize.HeightValue);
            }
            return result;
        }

        /// <summary>
        /// Runs four packing passes over candidates below 80 percent of the page. The first two
        /// stack pages vertically and then horizontally with a required size ratio of 0.8; the last
        /// two repeat both directions with no ratio limit, so well-matched pairs combine first.
        /// </summary>
        internal virtual void PlaceConnectedComponents(ObjectArrayList components)
        {
            PackComponents(false, 0.8, 0.8, components);
            PackComponents(true, 0.8, 0.8, components);
            PackComponents(false, 0.8, 0.0, components);
            PackComponents(true, 0.8, 0.0, components);
        }

        /// <summary>
        /// Packs connector-linked pages, first stacked vertically and then side by side, with no
        /// size-ratio requirement.
        /// </summary>
        private void PackNeighborPages(bool connectorsOnly, ObjectArrayList pageList)
        {
            PackNeighborPages(false, 0.8, 0.0, connectorsOnly, pageList);
            PackNeighborPages(true, 0.8, 0.0, connectorsOnly, pageList);
        }

        /// <summary>
        /// Greedily combines a candidate page with one of its connected neighbour pages. After each
        /// success the candidate list is rebuilt from pageList, which now holds the combined page,
        /// and the search starts over. It ends when a full pass combines nothing.
        /// </summary>
        private void PackNeighborPages(bool horizontal, double maxRelativeSize, double minSizeRatio, bool connectorsOnly, ObjectArrayList pageList)
        {
            ObjectArrayList candidates = GetSmallPages(horizontal, maxRelativeSize, pageList);
            HashMap clusterIds = new HashMap();
            // Cluster ids are looked up only under strict separation. Otherwise every lookup
            // returns null, and AreIdsCompatible accepts any pair.
            if (strictClusterSeparation)
            {
                IToggleable iterator = candidates.AsObjectCollection();
                while (iterator.IsEnabled())
                {
                    LayoutGraph layoutGraph = (LayoutGraph) iterator.GetValue();
                    clusterIds[layoutGraph] = GetCommonId(layoutGraph);
                }
            }
            HashSet candidateSet = new HashSet(candidates);
            bool flag = true;
            while (flag)
            {
                if (candidates.IsEmpty())
                {
                    break;
                }
                flag = false;
                // The last candidate is never the first partner, but it can still be found as a
                // neighbour.
                for (int i = 0; !flag && i < candidates.Count - 1; i++)
                {
                    LayoutGraph layoutGraph2 = (LayoutGraph) candidates[i];
                    ObjectArrayList neighbors = GetNeighborPages(layoutGraph2, horizontal, candidateSet, connectorsOnly);
                    object clusterId = clusterIds[layoutGraph2];
                    for (int j = 0; !flag && j < neighbors.Count; j++)
                    {
                        LayoutGraph layoutGraph3 = (LayoutGraph) neighbors[j];
                        object clusterId2 = clusterIds[layoutGraph3];
                        if (AreIdsCompatible(clusterId, clusterId2))
                        {
                            LayoutGraph layoutGraph4 = TryPlaceSideBySide(layoutGraph2, layoutGraph3, horizontal, minSizeRatio);
                            if (layoutGraph4 != null)
                            {
                                DisposePage(layoutGraph2, pageList);
                                DisposePage(layoutGraph3, pageList);
                                pageList.Add(layoutGraph4);
                                changedPages.TryAdd(layoutGraph4);
                                flag = true;
                                if (strictClusterSeparation)
                                {
                                    // The combined page inherits whichever cluster id is not null,
                                    // so later compatibility checks still see its cluster.
                                    object clusterId3 = clusterId == null ? clusterId2 : clusterId;
                                    clusterIds[layoutGraph4] = clusterId3;
                                }
                            }
                        }
                    }
                }
                candidates = GetSmallPages(horizontal, maxRelativeSize, pageList);
                candidateSet = new HashSet(candidates);
            }
        }

        /// <summary>
        /// Detaches a page from all shared state. It clears the infos of the page's nodes, edges
        /// and labels, removes the page from pageList when one is given, from the changed set, the
        /// bounds cache and the group map, and then empties the graph. Callers dispose a page only
        /// after its elements have been copied elsewhere.
        /// </summary>
        private void DisposePage(LayoutGraph page, ObjectArrayList pageList)
        {
            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                layoutContext.SetInfo(nodeCursor.Node, null);
                INodeLabelLayout[] nodeLabelLayout = page.GetNodeLabelLayout(node);
                for (int i = 0; i < nodeLabelLayout.Length; i++)
                {
                    layoutContext.SetInfo(nodeLabelLayout[i], null);
                }
                nodeCursor.Next();
            }
            Algorithms.IEdgeCursor edgeCursor = page.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Algorithms.Edge edge = edgeCursor.Edge;
                layoutContext.SetInfo(edge, null);
                IEdgeLabelLayout[] edgeLabelLayout = page.GetEdgeLabelLayout(edge);
                for (int j = 0; j < edgeLabelLayout.Length; j++)
                {
                    layoutContext.SetInfo(edgeLabelLayout[j], null);
                }
                edgeCursor.Next();
            }
            if (pageList != null)
            {
                pageList.Remove(page);
            }
            changedPages.Remove(page);
            boundsCache.RemoveKey(page);
            if (groupIdsByPage != null)
            {
                groupIdsByPage.RemoveKey(page);
            }
            // Clearing comes last, because the loops above need the page's nodes and labels.
            page.Clear();
        }

        /// <summary>
        /// Works like PackNeighborPages, but tries every pair of candidates, connected or not,
        /// taking i before j in sorted order.
        /// </summary>
        private void PackComponents(bool horizontal, double maxRelativeSize, double minSizeRatio, ObjectArrayList pageList)
        {
            ObjectArrayList candidates = GetSmallPages(horizontal, maxRelativeSize, pageList);
            HashMap clusterIds = new HashMap();
            if (strictClusterSeparation)
            {
                IToggleable iterator = candidates.AsObjectCollection();
                while (iterator.IsEnabled())
                {
                    LayoutGraph layoutGraph = (LayoutGraph) iterator.GetValue();
                    clusterIds[layoutGraph] = GetCommonId(layoutGraph);
                }
            }
            bool flag = true;
            while (flag)
            {
                if (candidates.IsEmpty())
                {
                    break;
                }
                flag = false;
                for (int i = 0; !flag && i < candidates.Count - 1; i++)
                {
                    LayoutGraph layoutGraph2 = (LayoutGraph) candidates[i];
                    object clusterId = clusterIds[layoutGraph2];
                    for (int j = i + 1; !flag && j < candidates.Count; j++)
                    {
                        LayoutGraph layoutGraph3 = (LayoutGraph) candidates[j];
                        object clusterId2 = clusterIds[layoutGraph3];
                        if (AreIdsCompatible(clusterId, clusterId2))
                        {
                            LayoutGraph layoutGraph4 = TryPlaceSideBySide(layoutGraph2, layoutGraph3, horizontal, minSizeRatio);
                            if (layoutGraph4 != null)
                            {
                                DisposePage(layoutGraph2, pageList);
                                DisposePage(layoutGraph3, pageList);
                                pageList.Add(layoutGraph4);
                                changedPages.TryAdd(layoutGraph4);
                                flag = true;
                                if (strictClusterSeparation)
                                {
                                    object clusterId3 = clusterId == null ? clusterId2 : clusterId;
                                    clusterIds[layoutGraph4] = clusterId3;
                                }
                            }
                        }
                    }
                }
                candidates = GetSmallPages(horizontal, maxRelativeSize, pageList);
            }
        }

        /// <summary>
        /// Returns a combined page when both pages fit along the packing direction with
        /// ComponentSpacing between them and their extents across it are similar enough; otherwise
        /// returns null. Example, horizontal on a 1000-wide page: widths 400 and 500 plus 50 give
        /// 950, which fits. Heights 300 and 400 give a ratio of 0.75, which is refused at
        /// minSizeRatio 0.8 and accepted at 0.
        /// </summary>
        private LayoutGraph TryPlaceSideBySide(LayoutGraph first, LayoutGraph second, bool horizontal, double minSizeRatio)
        {
            if (horizontal)
            {
                if (GetWidth(first) + GetWidth(second) + ComponentSpacing <= maximumPageSize.WidthValue)
                {
                    // The ratio is always the smaller extent divided by the larger, so it lies
                    // between 0 and 1.
                    double num = GetHeight(first) < GetHeight(second) ? GetHeight(first) / GetHeight(second) : GetHeight(second) / GetHeight(first);
                    if (num >= minSizeRatio)
                    {
                        return PlaceSideBySide(first, second, horizontal);
                    }
                }
            }
            else if (GetHeight(first) + GetHeight(second) + ComponentSpacing <= maximumPageSize.HeightValue)
            {
                double num = GetWidth(first) < GetWidth(second) ? GetWidth(first) / GetWidth(second) : GetWidth(second) / GetWidth(first);
                if (num >= minSizeRatio)
                {
                    return PlaceSideBySide(first, second, horizontal);
                }
            }
            return null;
        }

        /// <summary>
        /// Copies both pages into a new graph. The first page is moved so its bounds start at the
        /// origin, and the second so its bounds start just past the first plus the spacing. Source
        /// pages are left in their moved position; the callers dispose of them.
        /// </summary>
        private LayoutGraph PlaceSideBySide(LayoutGraph first, LayoutGraph second, bool horizontal)
        {
            LayoutGraph combined = new DefaultLayoutGraph();
            GraphCopier copier = new GraphCopier(new LayoutCopyFactory(this, true));
            Algorithms.Geometry.YPoint location = GetLocation(first);
            // Moving only translates a page, so the cached widths and heights read afterwards stay
            // valid.
            LayoutGraphUtilities.MoveSubgraph(first, first.GetNodeCursor(), -location.X, -location.Y);
            copier.CopyNodes(first, combined);
            Algorithms.Geometry.YPoint location2 = GetLocation(second);
            Algorithms.Geometry.YPoint offset;
            IntRectangle bounds;
            if (horizontal)
            {
                // Example: widths 300 and 400 give an x offset of 350 and a combined width of 750.
                // The height is the larger of the two, rounded up.
                offset = new Algorithms.Geometry.YPoint(System.Math.Ceiling(GetWidth(first) + ComponentSpacing), 0.0);
                bounds = new IntRectangle(0, 0, LangSupport.TruncateToInt(System.Math.Ceiling(GetWidth(first) + GetWidth(second) + ComponentSpacing)), LangSupport.TruncateToInt(System.Math.Ceiling(System.Math.Max(GetHeight(first), GetHeight(second)))));
            }
            else
            {
                offset = new Algorithms.Geometry.YPoint(0.0, System.Math.Ceiling(GetHeight(first) + ComponentSpacing));
                bounds = new IntRectangle(0, 0, LangSupport.TruncateToInt(System.Math.Ceiling(System.Math.Max(GetWidth(first), GetWidth(second)))), LangSupport.TruncateToInt(System.Math.Ceiling(GetHeight(first) + GetHeight(second) + ComponentSpacing)));
            }
            LayoutGraphUtilities.MoveSubgraph(second, second.GetNodeCursor(), offset.X - location2.X, offset.Y - location2.Y);
            copier.CopyNodes(second, combined);
            TransferGroupingFromBoth(combined, first, second);
            // The combined bounds are stored directly, so the new page is not measured again
            // before the next packing check.
            boundsCache[combined] = bounds;
            return combined;
        }

        /// <summary>
        /// Returns the page's cached bounds, labels included, and computes and caches them on first
        /// use.
        /// </summary>
        private Algorithms.Geometry.Rectangle2D GetBounds(LayoutGraph page)
        {
            Algorithms.Geometry.Rectangle2D rectangle = (Algorithms.Geometry.Rectangle2D) boundsCache[page];
            if (rectangle == null)
            {
                rectangle = LayoutGraphUtilities.GetBoundingBox(page, page.GetNodeCursor(), page.GetEdgeCursor(), true);
                boundsCache[page] = rectangle;
            }
            return rectangle;
        }

        private Algorithms.Geometry.YPoint GetLocation(LayoutGraph page)
        {
            Algorithms.Geometry.Rectangle2D rectangle = GetBounds(page);
            return new Algorithms.Geometry.YPoint(rectangle.X, rectangle.Y);
        }

        private double GetWidth(LayoutGraph page)
        {
            return GetBounds(page).Width;
        }

        private double GetHeight(LayoutGraph page)
        {
            return GetBounds(page).Height;
        }

        /// <summary>
        /// Selects pages whose extent along the packing direction (width when horizontal, height
        /// otherwise) is below maxRelativeSize of the page. With a 1000-wide page and 0.8, a page
        /// 790 wide qualifies and one 800 wide does not.
        /// </summary>
        private ObjectArrayList GetSmallPages(bool horizontal, double maxRelativeSize, ObjectArrayList pageList)
        {
            ObjectArrayList result = new ObjectArrayList();
            for (int i = 0; i < pageList.Count; i++)
            {
                LayoutGraph layoutGraph = (LayoutGraph) pageList[i];
                if ((horizontal && GetWidth(layoutGraph) / maximumPageSize.WidthValue < maxRelativeSize) || (!horizontal && GetHeight(layoutGraph) / maximumPageSize.HeightValue < maxRelativeSize))
                {
                    result.Add(layoutGraph);
                }
            }
            // Sorts candidates by the other extent, largest first, so pages of similar size sit
            // near each other.
            ListUtilities.SortWithComparer(result, new DescendingPageSizeComparer(this, horizontal));
            return result;
        }

        /// <summary>
        /// Lists the distinct candidate pages reached through each node's referencing node,
        /// excluding page itself, in the same size order as the candidates.
        /// </summary>
        private ObjectArrayList GetNeighborPages(LayoutGraph page, bool horizontal, HashSet candidateSet, bool connectorsOnly)
        {
            HashSet added = new HashSet();
            ObjectArrayList neighbors = new ObjectArrayList();
            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node);
                Algorithms.Node pageNode = layoutContext.GetPageNode(info.referencingNodeId);
                // With connectorsOnly, only connector links count; otherwise proxies and proxy
                // references also lead to neighbours.
                if (pageNode != null && (!connectorsOnly || info.Type == NodeType.Connector))
                {
                    Algorithms.Graph graph = pageNode.Graph;
                    if (graph != (object) page && candidateSet.Contains(graph) && !added.Contains(graph))
                    {
                        neighbors.Add(graph);
                        added.TryAdd(graph);
                    }
                }
                nodeCursor.Next();
            }
            ListUtilities.SortWithComparer(neighbors, new DescendingPageSizeComparerAlt(this, horizontal));
            return neighbors;
        }

        /// <summary>
        /// Builds the first set of pages. Each non-group node of the original graph gets its own
        /// page with connectors for its edges. If that page is too large, the node's neighbours
        /// move onto proxy pages, and both parts are split until they fit. Pages of nodes with
        /// proxy data are collected per proxy-data value and are merged and packed among themselves
        /// at the end, while all other pages go straight into pages.
        /// </summary>
        private void CreatePages()
        {
            Algorithms.YList proxyDataIds = new Algorithms.YList();
            HashMap pagesByProxyData = new HashMap();
            GraphCopier copier = new GraphCopier(new LayoutCopyFactory(this, true));
            ObjectArrayList createdPages = new ObjectArrayList();
            for (Algorithms.INodeCursor nodeCursor = originalGraph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
            {
                Algorithms.Node node = nodeCursor.Node;
                MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node);
                if (info.Type != NodeType.Group)
                {
                    // Builds the node's page in order: a copy of the node, connectors for each
                    // bundle of edges, its groups, then the core layout.
                    LayoutGraph layoutGraph = CopySingleNode(node, copier);
                    CreateConnectors(layoutGraph);
                    InsertGroupNodes(layoutGraph);
                    ApplyPageLayout(layoutGraph);
                    if (FitsPage(layoutGraph))
                    {
                        if (info.proxyData != null)
                        {
                            if (!pagesByProxyData.ContainsKey(info.proxyData))
                            {
                                pagesByProxyData[info.proxyData] = new ObjectArrayList();
                                proxyDataIds.Add(info.proxyData);
                            }
                            ((ObjectArrayList) pagesByProxyData[info.proxyData]).Add(layoutGraph);
                        }
                        else
                        {
                            pages.Add(layoutGraph);
                        }
                        createdPages.Add(layoutGraph);
                    }
                    else
                    {
                        // The original node on this page gets rank 0, so MergePages prefers it
                        // over its proxies, which get higher ranks.
                        Algorithms.Node node2 = layoutContext.GetPageNode(info.Id);
                        ((MultiPageNodeInfo) layoutContext.GetNodeInfo(node2)).pageRank = 0;
                        // Moves every neighbour onto a new page reached through a proxy of this
                        // node; node3 is that proxy's node on the new page.
                        Algorithms.Node node3 = SeparateNode(layoutGraph, node2);
                        ObjectArrayList splitPages = new ObjectArrayList();
                        // Splits the neighbour page until its parts fit, each further part
                        // attached through its own proxy.
                        splitPages.AddAll(SplitNeighborPage((LayoutGraph) node3.Graph, node2, layoutContext.GetId(node3)));
                        // The center page has lost its neighbours, so its groups are rebuilt and
                        // it is laid out again before being split.
                        InsertGroupNodes(layoutGraph);
                        ApplyPageLayout(layoutGraph);
                        splitPages.AddAll(SplitCenterPage(layoutGraph, info.Id));
                        // For a node with proxy data, the page that holds the node itself goes to
                        // that cluster rather than to the general list.
                        if (info.proxyData != null)
                        {
                            LayoutGraph centerPage = (LayoutGraph) layoutContext.GetPageNode(info.Id).Graph;
                            createdPages.Add(centerPage);
                            splitPages.Remove(centerPage);
                            if (!pagesByProxyData.ContainsKey(info.proxyData))
                            {
                                pagesByProxyData[info.proxyData] = new ObjectArrayList();
                                proxyDataIds.Add(info.proxyData);
                            }
                            ((ObjectArrayList) pagesByProxyData[info.proxyData]).Add(centerPage);
                        }
                        if (HasTimeLeft())
                        {
                            // Merges the split parts in pairs where they fit again, with unlimited
                            // time and full layouts, keeping full pages as candidates.
                            MergeConnectedPages(splitPages, long.MaxValue, false, false, 2);
                        }
                        pages.AddAll(splitPages);
                        createdPages.AddAll(splitPages);
                    }
                }
            }
            // Pairs connectors that share a bundle key across all created pages; the later merge
            // steps use these pairings to find neighbour pages.
            LinkConnectors(createdPages);
            IToggleable iterator = proxyDataIds.GetForwardIterator();
            while (iterator.IsEnabled())
            {
                // Each cluster is merged in groups of up to four pages, then in pairs, then in
                // pairs incrementally. It is then packed and cleared of redundant connectors
                // before it joins pages.
                ObjectArrayList clusterPages = (ObjectArrayList) pagesByProxyData[iterator.GetValue()];
                MergeConnectedPages(clusterPages, GetRemainingTime(), false, false, 4);
                MergeConnectedPages(clusterPages, GetRemainingTime(), false, false, 2);
                MergeConnectedPages(clusterPages, GetRemainingTime(), true, false, 2);
                PackNeighborPages(false, clusterPages);
                PlaceConnectedComponents(clusterPages);
                RemoveRedundantConnectors(clusterPages, GetRemainingTime());
                pages.AddAll(clusterPages);
            }
        }

        /// <summary>
        /// Splits nodes into two alternating halves, taking nodes with incoming edges first and the
        /// rest after. The first node goes to the second half: with a and b having incoming edges
        /// and c having none, a and c go to index 1 and b goes to index 0.
        /// </summary>
        private Algorithms.NodeList[] SplitNodes(Algorithms.NodeList nodes)
        {
            Algorithms.NodeList[] array = new Algorithms.NodeList[2];
            array[0] = new Algorithms.NodeList();
            array[1] = new Algorithms.NodeList();
            Algorithms.NodeList nodeList = new Algorithms.NodeList();
            Algorithms.NodeList nodeList2 = new Algorithms.NodeList();

            Algorithms.INodeCursor nodeCursor = nodes.Nodes();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                if (node.InDegree > 0)
                {
                    nodeList.Add(node);
                }
                else
                {
                    nodeList2.Add(node);
                }
                nodeCursor.Next();
            }

            // Starting at 1 sends the first node to array[1], which holds the proxy in both split
            // methods.
            int num = 1;
            Algorithms.INodeCursor nodeCursor2 = nodeList.Nodes();
            while (nodeCursor2.Ok)
            {
                Algorithms.Node node2 = nodeCursor2.Node;
                array[num % 2].Add(node2);
                nodeCursor2.Next();
                num++;
            }
            Algorithms.INodeCursor nodeCursor3 = nodeList2.Nodes();
            while (nodeCursor3.Ok)
            {
                Algorithms.Node node3 = nodeCursor3.Node;
                array[num % 2].Add(node3);
                nodeCursor3.Next();
                num++;
            }
            return array;
        }

        /// <summary>
        /// Moves every node except pageNode onto a new, laid-out page, together with a proxy of
        /// pageNode. Through proxy edges, the proxy takes over every edge of the moved nodes. With
        /// proxy reference nodes on, a reference node with an edge to pageNode stays behind;
        /// otherwise the proxy only records pageNode's id. Returns the proxy's node on the new
        /// page.
        /// </summary>
        private Algorithms.Node SeparateNode(LayoutGraph page, Algorithms.Node pageNode)
        {
            // Group nodes are removed first so they do not move as neighbours; InsertGroupNodes
            // recreates them on the new page.
            RemoveGroupNodes(page);
            Algorithms.NodeList nodeList = new Algorithms.NodeList();
            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            Algorithms.Node node;
            while (nodeCursor.Ok)
            {
                node = nodeCursor.Node;
                if (node != pageNode)
                {
                    nodeList.Add(node);
                }
                nodeCursor.Next();
            }
            // The proxy is created on the current page and travels to the new page with the copy.
            Algorithms.Node node2 = CreateProxyNode(page, pageNode);
            Algorithms.Node node3;
            if (CreateProxyReferenceNodes)
            {
                node3 = CreateProxyRefNode(page, node2);
            }
            else
            {
                node3 = null;
                MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(pageNode);
                ((MultiPageNodeInfo) layoutContext.GetNodeInfo(node2)).referencingNodeId = info.Id;
            }
            Algorithms.INodeCursor nodeCursor2 = nodeList.Nodes();
            Algorithms.Node node4;
            Algorithms.IEdgeCursor edgeCursor;
            Algorithms.Edge edge;
            while (nodeCursor2.Ok)
            {
                node4 = nodeCursor2.Node;
                // Edges are snapshotted, because CreateProxyEdge adds new edges at the same node
                // during the loop.
                edgeCursor = new Algorithms.EdgeList(node4.GetEdgeCursor()).Edges();

                while (edgeCursor.Ok)
                {
                    edge = edgeCursor.Edge;
                    CreateProxyEdge(page, node2, node4, edge, pageNode);
                    edgeCursor.Next();
                }

                nodeCursor2.Next();
            }
            nodeList.Add(node2);
            if (node3 != null)
            {
                CreateProxyRefEdge(page, node3, pageNode, node2);
            }
            // This copy updates ids, so every id in nodeList, the proxy's included, now resolves
            // to the node on the new page.
            LayoutGraph subgraph = CopySubgraph(page, nodeList, true);
            InsertGroupNodes(subgraph);
            ApplyPageLayout(subgraph);

            // The moved nodes leave the center page together with their edges, including the new
            // proxy edges.
            Algorithms.INodeCursor nodeCursor3 = nodeList.Nodes();
            Algorithms.Node node5;
            while (nodeCursor3.Ok)
            {
                node5 = nodeCursor3.Node;
                page.RemoveNode(node5);
                nodeCursor3.Next();
            }
            // Resolves to the copy, because CopySubgraph updated the ids.
            return layoutContext.GetPageNode(node2);
        }

        /// <summary>
        /// Recursively halves a neighbour page that does not fit. SplitNodes divides its
        /// connectors: the first half keeps the proxy pageNode, and the second half is attached
        /// through a new proxy of it. Each half is copied, laid out and split again.
        /// </summary>
        private ObjectArrayList SplitNeighborPage(LayoutGraph page, Algorithms.Node centerNode, object pageNodeId)
        {
            if (FitsPage(page))
            {
                ObjectArrayList result = new ObjectArrayList();
                result.Add(page);
                return result;  
            }

            RemoveGroupNodes(page);
            Algorithms.NodeList nodeList = new Algorithms.NodeList();

            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            MultiPageNodeInfo info;
            while (nodeCursor.Ok)
            {
                info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor.Node);
                // On pages made by SeparateNode and by this method, the only non-group nodes are
                // connectors and the proxy, so collecting connectors and adding pageNode covers
                // every node.
                if (info.Type == NodeType.Connector)
                {
                    nodeList.Add(info.node);
                }
                nodeCursor.Next();
            }
            LayoutGraph layoutGraph = (LayoutGraph) centerNode.Graph;
            Algorithms.Node pageNode = layoutContext.GetPageNode(pageNodeId);
            Algorithms.Node node2 = CreateProxyNode(page, pageNode);
            Algorithms.Node node3;
            if (CreateProxyReferenceNodes)
            {
                // The reference node goes onto the center page next to centerNode, because the new
                // proxy stands for a node on that page.
                node3 = CreateProxyRefNode(layoutGraph, node2);
            }
            else
            {
                node3 = null;
                MultiPageNodeInfo info2 = (MultiPageNodeInfo) layoutContext.GetNodeInfo(centerNode);
                ((MultiPageNodeInfo) layoutContext.GetNodeInfo(node2)).referencingNodeId = info2.Id;
            }
            Algorithms.NodeList[] array = SplitNodes(nodeList);
            array[0].Add(pageNode);
            Algorithms.INodeCursor nodeCursor2 = array[1].Nodes();
            Algorithms.Node node4;
            Algorithms.IEdgeCursor edgeCursor;
            Algorithms.Edge edge;
            while (nodeCursor2.Ok)
            {
                node4 = nodeCursor2.Node;
                edgeCursor = new Algorithms.EdgeList(node4.GetEdgeCursor()).Edges();

                while (edgeCursor.Ok)
                {
                    edge = edgeCursor.Edge;
                    CreateProxyEdge(page, node2, node4, edge, pageNode);
                    edgeCursor.Next();
                }

                nodeCursor2.Next();
            }
            array[1].Add(node2);
            if (node3 != null)
            {
                CreateProxyRefEdge(layoutGraph, node3, centerNode, node2);
            }
            ObjectArrayList result2 = new ObjectArrayList();
            LayoutGraph subgraph = CopySubgraph(page, array[0], true);
            InsertGroupNodes(subgraph);
            ApplyPageLayout(subgraph);
            // The first half is split again under the same proxy id, and the second half under the
            // new proxy node, which is its own id.
            result2.AddAll(SplitNeighborPage(subgraph, centerNode, pageNodeId));
            LayoutGraph subgraph2 = CopySubgraph(page, array[1], true);
            InsertGroupNodes(subgraph2);
            ApplyPageLayout(subgraph2);
            result2.AddAll(SplitNeighborPage(subgraph2, centerNode, node2));
            return result2;
        }

        /// <summary>
        /// Recursively halves a center page that does not fit. SplitNodes divides the connectors
        /// and proxy reference nodes. The first half keeps the original node and, when one is
        /// created, the new reference node; the second half is reached through a new proxy whose
        /// page rank is one higher. Each half is laid out and split again.
        /// </summary>
        private ObjectArrayList SplitCenterPage(LayoutGraph page, object pageNodeId)
        {
            if (FitsPage(page))
            {
                ObjectArrayList result = new ObjectArrayList();
                result.Add(page);
                return result;
            }

            RemoveGroupNodes(page);
            Algorithms.NodeList nodeList = new Algorithms.NodeList();

            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            Algorithms.Node node;
            INodeInfo inodeInfo;
            while (nodeCursor.Ok)
            {
                node = nodeCursor.Node;
                inodeInfo = layoutContext.GetNodeInfo(node);
                // Normal nodes are left out of the list; pageNode, the page's original node, is
                // added to the first half explicitly.
                if (inodeInfo.Type == NodeType.Connector || inodeInfo.Type == NodeType.ProxyReference)
                {
                    nodeList.Add(node);
                }
                nodeCursor.Next();
            }
            Algorithms.Node pageNode = layoutContext.GetPageNode(pageNodeId);
            Algorithms.Node node2 = CreateProxyNode(page, pageNode);
            Algorithms.Node node3;
            if (CreateProxyReferenceNodes)
            {
                node3 = CreateProxyRefNode(page, node2);
            }
            else
            {
                node3 = null;
                ((MultiPageNodeInfo) layoutContext.GetNodeInfo(node2)).referencingNodeId = pageNodeId;
            }
            // Ranks count levels in the proxy chain: 0 for the original node, 1 for its first
            // proxy, and 2 for a proxy made while splitting that proxy's page. MergePages keeps
            // the node with the lowest rank.
            int num = ((MultiPageNodeInfo) layoutContext.GetNodeInfo(pageNode)).pageRank;
            ((MultiPageNodeInfo) layoutContext.GetNodeInfo(node2)).pageRank = num + 1;
            Algorithms.NodeList[] array = SplitNodes(nodeList);
            array[0].Add(pageNode);
            if (node3 != null)
            {
                // The reference node stays with the original node, because it points at the new
                // proxy on the other half.
                array[0].Add(node3);
            }
            Algorithms.INodeCursor nodeCursor2 = array[1].Nodes();
            Algorithms.Node node4;
            Algorithms.IEdgeCursor edgeCursor;
            Algorithms.Edge edge;
            while (nodeCursor2.Ok)
            {
                node4 = nodeCursor2.Node;
                edgeCursor = new Algorithms.EdgeList(node4.GetEdgeCursor()).Edges();
                while (edgeCursor.Ok)
                {
                    edge = edgeCursor.Edge;
                    CreateProxyEdge(page, node2, node4, edge, pageNode);
                    edgeCursor.Next();
                }
                nodeCursor2.Next();
            }
            array[1].Add(node2);
            if (node3 != null)
            {
                CreateProxyRefEdge(page, node3, pageNode, node2);
            }
            ObjectArrayList result2 = new ObjectArrayList();
            LayoutGraph subgraph = CopySubgraph(page, array[0], true);
            InsertGroupNodes(subgraph);
            ApplyPageLayout(subgraph);
            result2.AddAll(SplitCenterPage(subgraph, pageNodeId));
            LayoutGraph subgraph2 = CopySubgraph(page, array[1], true);
            InsertGroupNodes(subgraph2);
            ApplyPageLayout(subgraph2);
            result2.AddAll(SplitCenterPage(subgraph2, node2));
            return result2;
        }

        /// <summary>
        /// Pairs connectors that share a bundle key. The first connector seen is stored; when its
        /// partner turns up, each records the other's id as its referencing id, which GetPageNode
        /// later resolves to the partner's node.
        /// </summary>
        private void LinkConnectors(ObjectArrayList pageList)
        {
            HashMap connectorsByGroup = new HashMap();
            for (int i = 0; i < pageList.Count; i++)
            {
                Algorithms.INodeCursor nodeCursor = ((LayoutGraph) pageList[i]).GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor.Node);
                    if (info.Type == NodeType.Connector)
                    {
                        Algorithms.Node node2 = (Algorithms.Node) connectorsByGroup[info.connectorGroupId];
                        if (node2 != null)
                        {
                            MultiPageNodeInfo info2 = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node2);
                            info2.referencingNodeId = info.Id;
                            info.referencingNodeId = info2.Id;
                        }
                        else
                        {
                            connectorsByGroup[info.connectorGroupId] = info.node;
                        }
                    }
                    nodeCursor.Next();
                }
            }
        }

        /// <summary>
        /// Both sides must be positive. Every fit, packing and routing check reads this size.
        /// </summary>
        public virtual Algorithms.Geometry.YDimension MaximumPageSize
        {
            get
            {
                return maximumPageSize;
            }
            set
            {
                if (value.WidthValue <= 0.0 || value.HeightValue <= 0.0)
                {
                    throw new ArgumentException("Invalid max page size" + value);
                }
                maximumPageSize = value;
            }
        }

        /// <summary>
        /// True if the graph is marked as grouped and at least one node is flagged by its group
        /// provider.
        /// </summary>
        private bool HasGroupNodes(LayoutGraph graph)
        {
            if (!zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(graph))
            {
                return false;
            }
            Algorithms.IDataProvider dataProvider = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
            Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                if (dataProvider.GetBool(node))
                {
                    return true;
                }
                nodeCursor.Next();
            }
            return false;
        }

        /// <summary>
        /// When grouping is not Ignore and group nodes exist, records through GroupingSupport the
        /// parent id of every original node and the insets of every parent. Otherwise the grouping
        /// maps stay null, which turns off all group handling.
        /// </summary>
        private void InitializeGrouping()
        {
            if (groupingMode != (sbyte) zaldaNia.Layout.Multipage.GroupingMode.Ignore && HasGroupNodes(originalGraph))
            {
                parentIds = new HashMap();
                groupInsets = new HashMap();
                groupIdsByPage = new HashMap();
                zaldaNia.Layout.Grouping.GroupingSupport groupingSupport = new zaldaNia.Layout.Grouping.GroupingSupport(originalGraph);

                Algorithms.IDataProvider dataProvider = originalGraph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupNodeInsetsDpKey);
                Algorithms.INodeCursor nodeCursor = originalGraph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    Algorithms.Node node = nodeCursor.Node;
                    object nodeId = layoutContext.GetId(node);
                    Algorithms.Node parent = groupingSupport.GetParent(node);
                    object parentId = parent == null ? null : layoutContext.GetId(parent);
                    parentIds[nodeId] = parentId;
                    if (parentId != null)
                    {
                        groupInsets[parentId] = dataProvider == null ? null : LangSupport.ToInsets(dataProvider.Get(parent));
                    }
                    nodeCursor.Next();
                }
                groupingSupport.Dispose();
            }
            else
            {
                parentIds = null;
                groupInsets = null;
                groupIdsByPage = null;
            }
        }

        /// <summary>
        /// Returns the remaining budget, which is negative once it is exceeded. The unlimited case
        /// returns long.MaxValue directly instead of subtracting the elapsed time.
        /// </summary>
        private long GetRemainingTime()
        {
            if (maximumDuration == long.MaxValue)
            {
                return long.MaxValue;
            }
            return maximumDuration - (LangSupport.GetFixedTimeMillis() - startTime);
        }

        private bool HasTimeLeft()
        {
            return HasTimeLeft(startTime, maximumDuration);
        }

        /// <summary>
        /// Compares strictly, so with a duration of 0 it returns false unless the elapsed time is
        /// negative.
        /// </summary>
        private bool HasTimeLeft(long start, long duration)
        {
            return LangSupport.GetFixedTimeMillis() - start < duration;
        }

        /// <summary>
        /// Sums a page's cross-page links: the degree of each connector and proxy, plus, for each
        /// proxy reference, the degree of the node it points to on another page. PageMerger uses
        /// the sum as the page's connector degree.
        /// </summary>
        internal int CountConnectorDegree(LayoutGraph page)
        {
            int num = 0;
            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node);
                if (info.Type == NodeType.Connector || info.Type == NodeType.Proxy)
                {
                    num += node.Degree;
                }
                else if (info.Type == NodeType.ProxyReference)
                {
                    Algorithms.Node pageNode = layoutContext.GetPageNode(info.referencingNodeId);
                    num += pageNode.Degree;
                }
                nodeCursor.Next();
            }
            return num;
        }

        /// <summary>
        /// Bonus for two pages that share original groups: 25 per shared group id, capped at
        /// maxWeight. With 3 shared groups and a cap of 100 the bonus is 75; with 5 it is 100.
        /// Without grouping it is 0.
        /// </summary>
        internal int GetSharedEdgeWeight(Algorithms.Graph first, Algorithms.Graph second, int maxWeight)
        {
            if (groupIdsByPage == null)
            {
                return 0;
            }

            HashSet groups = (HashSet) groupIdsByPage[first];
            HashSet groups2 = (HashSet) groupIdsByPage[second];

            HashSet smaller = groups.Count < groups2.Count ? groups : groups2;
            HashSet larger = groups.Count < groups2.Count ? groups2 : groups;

            int num = 0;
            IToggleable iterator = smaller.AsObjectCollection();
            while (iterator.IsEnabled())
            {
                if (larger.Contains(iterator.GetValue()))
                {
                    num++;
                }
            }

            return System.Math.Min(maxWeight, num * 25);
        }

        /// <summary>
        /// Scales a connection count by the pages' combined connector degree as ceil(maxWeight * 2
        /// * connections / totalDegree). For 3 connections, a combined degree of 10 and a cap of
        /// 100, the result is 60.
        /// </summary>
        internal static int ComputeEdgeWeight(int connections, int totalDegree, int maxWeight)
        {
            return LangSupport.TruncateToInt(System.Math.Ceiling(maxWeight * 2.0 * connections / totalDegree));
        }

        /// <summary>
        /// Absorbs pages of at most maxNodeCount nodes into a neighbour page. A popped candidate is
        /// tried against each page its connectors lead to. The merged page is laid out
        /// incrementally with the small page's nodes movable and is kept only if it fits without
        /// overlaps; if it is still small, it becomes a candidate again. The method stops when
        /// duration has passed.
        /// </summary>
        private void MergeSmallPages(int maxNodeCount, long duration)
        {
            long start = LangSupport.GetFixedTimeMillis();
            Algorithms.YList candidates = new Algorithms.YList();
            IToggleable iterator = pages.AsObjectCollection();
            while (iterator.IsEnabled())
            {
                LayoutGraph layoutGraph = (LayoutGraph) iterator.GetValue();
                if (layoutGraph.NodeCount <= maxNodeCount)
                {
                    candidates.Add(layoutGraph);
                }
            }
            HashSet candidateSet = new HashSet(candidates);
            while (!candidates.IsEmpty())
            {
                if (!HasTimeLeft(start, duration))
                {
                    return;
                }
                LayoutGraph layoutGraph2 = (LayoutGraph) candidates.Pop();
                object id = strictClusterSeparation ? GetCommonId(layoutGraph2) : null;
                // candidateSet skips popped pages that an earlier merge already disposed as
                // neighbours.
                if (candidateSet.Contains(layoutGraph2))
                {
                    Algorithms.YList neighbors = new Algorithms.YList();
                    HashSet pageNodes = new HashSet();

                    Algorithms.INodeCursor nodeCursor = layoutGraph2.GetNodeCursor();
                    while (nodeCursor.Ok)
                    {
                        MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor.Node);
                        if (info.Type == NodeType.Connector)
                        {
                            Algorithms.Node pageNode = layoutContext.GetPageNode(info.referencingNodeId);
                            neighbors.Add(pageNode.Graph);
                        }
                        pageNodes.TryAdd(info.node);
                        nodeCursor.Next();
                    }

                    IToggleable neighborIterator = neighbors.GetForwardIterator();
                    while (neighborIterator.IsEnabled())
                    {
                        LayoutGraph layoutGraph3 = (LayoutGraph) neighborIterator.GetValue();
                        object id2 = strictClusterSeparation ? GetCommonId(layoutGraph3) : null;
                        if (AreIdsCompatible(id, id2) && !SharesGroups(layoutGraph3, layoutGraph2))
                        {
                            Algorithms.NodeList nodeList = new Algorithms.NodeList();
                            Algorithms.EdgeList edgeList = new Algorithms.EdgeList();
                            // The copy factory adds the copies of pageNodes to that same set, so
                            // afterwards the set also identifies the small page's nodes inside the
                            // merged page.
                            LayoutGraph layoutGraph4 = MergeTwoPages(layoutGraph3, layoutGraph2, pageNodes, edgeList, nodeList);
                            layoutContext.SetGraph(layoutGraph4);
                            RouteInterPageEdges(edgeList, layoutGraph4, pageNodes);
                            // Layout order: restored edges between fixed nodes are routed first,
                            // then the incremental layout places the small page's nodes.
                            ApplyIncrementalLayout(layoutGraph4, new IncrementalNodesProvider(pageNodes), layoutContext);
                            // Nodes from the small page must stay 5 units clear of every other
                            // node.
                            if (FitsPage(layoutGraph4) && !HasOverlaps(layoutGraph4, pageNodes, 5.0))
                            {
                                DisposePage(layoutGraph3, pages);
                                candidateSet.Remove(layoutGraph3);
                                DisposePage(layoutGraph2, pages);
                                candidateSet.Remove(layoutGraph2);
                                pages.Add(layoutGraph4);
                                changedPages.TryAdd(layoutGraph4);
                                // Only a merged page that is still small returns to the candidate
                                // list.
                                if (layoutGraph4.NodeCount <= maxNodeCount)
                                {
                                    candidates.Add(layoutGraph4);
                                    candidateSet.TryAdd(layoutGraph4);
                                }
                                // Ids point at the merged page only after the merge is accepted,
                                // so a rejected merge leaves both old pages intact.
                                UpdateIds(layoutGraph4);
                                // Nodes that MergePages found on pages outside the merge, such as
                                // references to removed proxies, are deleted now that the merge
                                // stands.
                                Algorithms.INodeCursor nodeCursor2 = nodeList.Nodes();
                                while (nodeCursor2.Ok)
                                {
                                    Algorithms.Node node = nodeCursor2.Node;
                                    node.Graph.RemoveNode(node);
                                    nodeCursor2.Next();
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Routes the given restored edges whose two ends both lie outside the incremental set,
        /// within the graph's current bounding box. Edges that touch incremental nodes are left to
        /// the partial layout that follows.
        /// </summary>
        private void RouteInterPageEdges(Algorithms.EdgeList edges, LayoutGraph graph, HashSet incrementalNodes)
        {
            bool flag = false;
            Algorithms.IEdgeMap edgeMap = Algorithms.Util.Maps.CreateHashedEdgeMap();
            Algorithms.IEdgeCursor edgeCursor = edges.Edges();
            while (edgeCursor.Ok)
            {
                Algorithms.Edge edge = edgeCursor.Edge;
                if (!incrementalNodes.Contains(edge.Source) && !incrementalNodes.Contains(edge.Target))
                {
                    flag = true;
                    edgeMap.SetBool(edge, true);
                }
                edgeCursor.Next();
            }
            if (flag)
            {
                Algorithms.Geometry.Rectangle2D rectangle2D = graph.GetBoundingBoxInternal();
                Algorithms.Geometry.YRectangle box = new Algorithms.Geometry.YRectangle(rectangle2D.X, rectangle2D.Y, rectangle2D.Width, rectangle2D.Height);
                RouteRestoredEdges(graph, edgeMap, box);
            }
        }

        /// <summary>
        /// Hook for the incremental step of MergeSmallPages. By default it runs a partial layout
        /// with no edges marked affected.
        /// </summary>
        protected virtual void ApplyIncrementalLayout(LayoutGraph graph, Algorithms.IDataProvider incrementalNodesDP, LayoutContext context)
        {
            ApplyPartialLayout(graph, incrementalNodesDP, null);
        }

        /// <summary>
        /// Points every id on the page at the node or edge that now holds it, so GetPageNode and
        /// the other id lookups find this page's elements.
        /// </summary>
        internal virtual void UpdateIds(LayoutGraph graph)
        {
            Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                MultiPageNodeInfo nodeInfo = (MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor.Node);
                layoutContext.SetId(nodeInfo.node, nodeInfo.id);
                nodeCursor.Next();
            }
            Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                MultiPageEdgeInfo edgeInfo = (MultiPageEdgeInfo) layoutContext.GetEdgeInfo(edgeCursor.Edge);
                layoutContext.SetId(edgeInfo.edge, edgeInfo.Id);
                edgeCursor.Next();
            }
        }

        /// <summary>
        /// Returns the bounds, labels included, of everything that is not marked: unmarked nodes,
        /// and unmarked edges whose ends are both unmarked. A null provider marks nothing.
        /// </summary>
        private Algorithms.Geometry.Rectangle2D GetFixedBounds(LayoutGraph graph, Algorithms.IDataProvider affectedNodes, Algorithms.IDataProvider affectedEdges)
        {
            Algorithms.NodeList nodeList = new Algorithms.NodeList();
            Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            Algorithms.Node node;
            while (nodeCursor.Ok)
            {
                node = nodeCursor.Node;
                if (affectedNodes == null || !affectedNodes.GetBool(node))
                {
                    nodeList.Add(node);
                }
                nodeCursor.Next();
            }
            Algorithms.EdgeList edgeList = new Algorithms.EdgeList();
            Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Algorithms.Edge edge = edgeCursor.Edge;
                if (affectedEdges == null || !affectedEdges.GetBool(edge))
                {
                    if (affectedNodes == null || (!affectedNodes.GetBool(edge.Source) && !affectedNodes.GetBool(edge.Target)))
                    {
                        edgeList.Add(edge);
                    }
                }
                edgeCursor.Next();
            }
            return LayoutGraphUtilities.GetBoundingBox(graph, nodeList.Nodes(), edgeList.Edges(), true);
        }

        /// <summary>
        /// Runs a PartialLayout on graph with the given affected nodes and edges. A temporary node
        /// sized like a page and centered on the fixed part becomes, through the wrapping
        /// providers, a group and the parent of every node that has no parent. Afterwards the
        /// caller's grouping providers are put back, or removed if there were none, and the
        /// temporary node is deleted.
        /// </summary>
        private void ApplyPartialLayout(LayoutGraph graph, Algorithms.IDataProvider affectedNodes, Algorithms.IDataProvider affectedEdges)
        {
            Algorithms.Geometry.Rectangle2D rectangle = GetFixedBounds(graph, affectedNodes, affectedEdges);
            Algorithms.Geometry.YPoint center = new Algorithms.Geometry.YPoint(rectangle.CenterX, rectangle.CenterY);
            // The center comes from the fixed elements only, so the enclosing node sits where the
            // unaffected part already lies.
            Algorithms.Node node = graph.CreateNode();
            graph.SetSize(node, maximumPageSize);
            graph.SetCenter(node, center);
            Algorithms.IDataProvider dataProvider = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
            Algorithms.IDataProvider dataProvider2 = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
            Algorithms.IDataProvider dataProvider3 = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey);
            // Wraps the existing providers, so real groups and parents still apply beneath the
            // temporary node.
            graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, new GroupNodeProvider(node, dataProvider2));
            graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey, new NodeIdProvider(node, dataProvider3));
            graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, new ParentIdProvider(node, dataProvider));
            zaldaNia.Layout.Partial.PartialLayout partialLayout = new zaldaNia.Layout.Partial.PartialLayout(null) { MinimumNodeDistance = 10, ConsiderNodeAlignment = true, ComponentAssignmentStrategy = zaldaNia.Layout.Partial.ComponentAssignmentStrategy.Connected, EdgeRoutingStrategy = zaldaNia.Layout.Partial.EdgeRoutingStrategy.Automatic };
            sbyte orientation;
            // The orientation is taken from the core layout when it is a MultiStageLayout;
            // otherwise -1 is cast to LayoutOrientation.
            if (!(CoreLayout is MultiStageLayout))
            {
                orientation = -1;
            }
            else
            {
                orientation = (sbyte) ((MultiStageLayout) CoreLayout).LayoutOrientation;
            }
            partialLayout.LayoutOrientation = (zaldaNia.Layout.LayoutOrientation) orientation;
            if (affectedNodes != null)
            {
                graph.AddDataProvider(zaldaNia.Layout.Partial.PartialLayout.AffectedNodesDpKey, affectedNodes);
            }
            else
            {
                graph.AddDataProvider(zaldaNia.Layout.Partial.PartialLayout.AffectedNodesDpKey, Algorithms.Util.DataProviders.CreateConstantDataProvider(false));
            }
            if (affectedEdges != null)
            {
                graph.AddDataProvider(zaldaNia.Layout.Partial.PartialLayout.AffectedEdgesDpKey, affectedEdges);
            }
            else
            {
                graph.AddDataProvider(zaldaNia.Layout.Partial.PartialLayout.AffectedEdgesDpKey, Algorithms.Util.DataProviders.CreateConstantDataProvider(false));
            }
            partialLayout.ApplyLayout(graph);
            // Each wrapped provider is restored, so the graph leaves with the same grouping
            // providers it came with.
            if (dataProvider2 != null)
            {
                graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, dataProvider2);
            }
            else
            {
                graph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
            }
            if (dataProvider3 != null)
            {
                graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey, dataProvider3);
            }
            else
            {
                graph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey);
            }
            if (dataProvider != null)
            {
                graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, dataProvider);
            }
            else
            {
                graph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
            }
            graph.RemoveDataProvider(zaldaNia.Layout.Partial.PartialLayout.AffectedNodesDpKey);
            graph.RemoveDataProvider(zaldaNia.Layout.Partial.PartialLayout.AffectedEdgesDpKey);
            graph.RemoveNode(node);
        }

        /// <summary>
        /// Checks whether the filtered edges mostly follow a style: style 1 accepts axis-parallel
        /// segments only, and any other value also accepts 45-degree segments. True if every edge
        /// qualifies, or if qualifying edges outnumber two-point edges and exceed half of all
        /// edges. Example: 10 edges, 6 qualifying and 4 with two points gives 6 &gt; 4 and 6 &gt;
        /// 5, so true. With no edges, 0 == 0 makes it true.
        /// </summary>
        private static bool HasRoutingStyle(LayoutGraph graph, Algorithms.IDataProvider edgeFilter, sbyte style)
        {
            int num = 0;
            int num2 = 0;
            int num3 = 0;
            Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Algorithms.Edge edge = edgeCursor.Edge;
                if (edgeFilter == null || edgeFilter.GetBool(edge))
                {
                    num++;
                    Algorithms.Geometry.YPointPath path = graph.GetPath(edge);
                    if (path.Length() == 2)
                    {
                        num3++;
                    }
                    bool flag = true;
                    Algorithms.Geometry.ILineSegmentCursor lineSegmentCursor = path.LineSegments();
                    while (lineSegmentCursor.Ok)
                    {
                        Algorithms.Geometry.LineSegment lineSegment = lineSegmentCursor.LineSegment;
                        double deltaX = System.Math.Abs(lineSegment.DeltaX);
                        double deltaY = System.Math.Abs(lineSegment.DeltaY);
                        // A segment fails when both extents exceed the tolerance, unless the style
                        // is not 1 and the two extents are nearly equal.
                        if (deltaX > SegmentTolerance && deltaY > SegmentTolerance && (style == 1 || !(System.Math.Abs(deltaX - deltaY) <= SegmentTolerance)))
                        {
                            flag = false;
                            break;
                        }
                        lineSegmentCursor.Next();
                    }
                    if (flag)
                    {
                        num2++;
                    }
                }
                edgeCursor.Next();
            }
            // A straight two-point edge can also qualify when it is axis-parallel, so it may count
            // in both totals.
            return num2 == num || (num2 > num3 && num2 > 0.5 * num);
        }

        /// <summary>
        /// Routes the selected edges in the style of the other edges. With axis-parallel routes, an
        /// EdgeRouter runs without polyline segments; with the 45-degree style, it runs with them.
        /// Otherwise the selected edges just get straight paths. During routing, four temporary
        /// nodes 30 units thick frame boundingRectangle and are removed afterwards.
        /// </summary>
        protected virtual void RouteRestoredEdges(LayoutGraph graph, Algorithms.IDataProvider selectedEdgesDP, Algorithms.Geometry.YRectangle boundingRectangle)
        {
            Algorithms.IDataProvider idataProvider = Algorithms.Util.DataProviders.CreateNegatedDataProvider(selectedEdgesDP);
            bool flag = HasRoutingStyle(graph, idataProvider, 1);
            if (flag || HasRoutingStyle(graph, idataProvider, 0))
            {
                zaldaNia.Layout.Router.Polyline.EdgeRouter edgeRouter = new zaldaNia.Layout.Router.Polyline.EdgeRouter(null);
                edgeRouter.ConsiderNodeLabels = true;
                edgeRouter.Scope = zaldaNia.Layout.Router.Scope.RouteAffectedEdges;
                object tmp = "selectedEdges";
                edgeRouter.AffectedEdgesDpKey = tmp;
                edgeRouter.PolylineRouting = !flag;
                // The frame nodes sit just outside the rectangle on each side; the top one spans
                // its width from 30 units above down to its top edge.
                Algorithms.Node node = graph.CreateNode();
                graph.SetSize(node, boundingRectangle.WidthValue, 30.0);
                graph.SetLocation(node, boundingRectangle.X, boundingRectangle.Y - 30.0);
                Algorithms.Node node2 = graph.CreateNode();
                graph.SetSize(node2, boundingRectangle.WidthValue, 30.0);
                graph.SetLocation(node2, boundingRectangle.X, boundingRectangle.Y + boundingRectangle.Height);
                Algorithms.Node node3 = graph.CreateNode();
                graph.SetSize(node3, 30.0, boundingRectangle.HeightValue);
                graph.SetLocation(node3, boundingRectangle.X - 30.0, boundingRectangle.Y);
                Algorithms.Node node4 = graph.CreateNode();
                graph.SetSize(node4, 30.0, boundingRectangle.HeightValue);
                graph.SetLocation(node4, boundingRectangle.X + boundingRectangle.Width, boundingRectangle.Y);
                graph.AddDataProvider(tmp, selectedEdgesDP);
                edgeRouter.ApplyLayout(graph);
                graph.RemoveDataProvider(tmp);
                graph.RemoveNode(node);
                graph.RemoveNode(node2);
                graph.RemoveNode(node3);
                graph.RemoveNode(node4);
                return;
            }
            // Without a recognized style, each selected edge's path is reset by
            // LayoutGraphUtilities.ResetPath.
            Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Algorithms.Edge edge = edgeCursor.Edge;
                if (selectedEdgesDP.GetBool(edge))
                {
                    LayoutGraphUtilities.ResetPath(graph, edge, true);
                }
                edgeCursor.Next();
            }
        }

        /// <summary>
        /// True if any node in nodesToCheck comes within distance of another node. Example: a 20 by
        /// 10 node at (0, 0) with distance 5 is tested as the box from (-5, -5), 30 by 20.
        /// </summary>
        private bool HasOverlaps(LayoutGraph graph, HashSet nodesToCheck, double distance)
        {
            Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                if (nodesToCheck.Contains(node))
                {
                    Algorithms.Geometry.YRectangle boundingBox = graph.GetBoundingBox(node);
                    Algorithms.Geometry.YRectangle rect = new Algorithms.Geometry.YRectangle(boundingBox.OriginX - distance, boundingBox.OriginY - distance, boundingBox.WidthValue + 2.0 * distance, boundingBox.HeightValue + 2.0 * distance);
                    Algorithms.INodeCursor nodeCursor2 = graph.GetNodeCursor();
                    while (nodeCursor2.Ok)
                    {
                        Algorithms.Node node2 = nodeCursor2.Node;
                        if (node2 != node && Algorithms.Geometry.YRectangle.Intersects(graph.GetBoundingBox(node2), rect))
                        {
                            return true;
                        }
                        nodeCursor2.Next();
                    }
                }
                nodeCursor.Next();
            }
            return false;
        }

        /// <summary>
        /// Without strict separation every pair is compatible. Otherwise a null id matches
        /// anything, and two ids match only if they are equal.
        /// </summary>
        internal bool AreIdsCompatible(object id1, object id2)
        {
            return !strictClusterSeparation || id1 == null || id2 == null || id1.Equals(id2);
        }

        /// <summary>
        /// Returns the proxy data of the first normal or proxy node that has one, or null. It
        /// serves as the page's cluster id.
        /// </summary>
        internal object GetCommonId(LayoutGraph page)
        {
            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            MultiPageNodeInfo info;
            while (nodeCursor.Ok)
            {
                info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor.Node);
                if ((info.Type == NodeType.Normal || info.Type == NodeType.Proxy) && info.ProxyData() != null)
                {
                     return info.ProxyData();
                } 
                nodeCursor.Next();
            }
            return null;
        }

        /// <summary>
        /// True if the two pages contain a common original group id; false whenever grouping is
        /// off.
        /// </summary>
        private bool SharesGroups(LayoutGraph first, LayoutGraph second)
        {
            if (groupIdsByPage == null)
            {
                return false;
            }
            HashSet groups = (HashSet) groupIdsByPage[first];
            HashSet groups2 = (HashSet) groupIdsByPage[second];

            IToggleable iterator = groups.AsObjectCollection();
            while (iterator.IsEnabled())
            {
                if (groups2.Contains(iterator.GetValue()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Lays out one page with the core layout, wrapped by the labeling stage while
        /// LabelingEnabled is set.
        /// </summary>
        internal virtual void ApplyPageLayout(LayoutGraph graph)
        {
            if (labelingEnabled)
            {
                Labeling.CoreLayout = CoreLayout;
                Labeling.ApplyLayout(graph);
            }
            else
            {
                CoreLayout.ApplyLayout(graph);
            }
        }

        /// <summary>
        /// Merges groups of connected pages. A PageMerger picks groups of up to pageLimit pages (2
        /// when incremental) by connection strength. Each group is merged and laid out, either
        /// fully or incrementally around the larger page, and is accepted only if it fits and, in
        /// the incremental case, has no overlaps. Accepted pages replace their sources; pageList is
        /// rebuilt from the survivors at the end.
        /// </summary>
        private void MergeConnectedPages(ObjectArrayList pageList, long duration, bool incremental, bool removeFullPages, int pageLimit)
        {
            long start = LangSupport.GetFixedTimeMillis();
            Algorithms.YList yList = new Algorithms.YList(pageList);
            HashMap cells = new HashMap();
            Algorithms.ListCell listCell;
            LayoutGraph page;
           
            // Each page's list cell is remembered so merged pages can be removed from the list by
            // their cell.
            for (listCell = yList.FirstCell; listCell != null; listCell = listCell.Succ())
            {
                page = (LayoutGraph) listCell.Info;
                cells[page] = listCell;
            }
            pageList.Clear();
            // In incremental mode the merger is limited to pairs, because the code reads exactly
            // two pages from each component.
            PageMerger merger = new PageMerger(this, yList, removeFullPages, incremental ? 2 : pageLimit);
            while (HasTimeLeft(start, duration))
            {
                ConnectorGroup component = merger.ExtractComponent();
                if (component == null)
                {
                    break;
                }
                ObjectArrayList componentPages = component.GetGraphs();
                Algorithms.NodeList nodeList = new Algorithms.NodeList();
                LayoutGraph merged;
                HashSet incrementalNodes;
                
                if (incremental)
                {
                    LayoutGraph layoutGraph = (LayoutGraph) componentPages[0];
                    LayoutGraph layoutGraph2 = (LayoutGraph) componentPages[1];
                    if (SharesGroups(layoutGraph, layoutGraph2))
                    {
                        continue;
                    }
                    // The smaller page's nodes are incremental, and the larger page stays fixed.
                    incrementalNodes = new HashSet(new Algorithms.NodeList(((layoutGraph.N < layoutGraph2.N) ? layoutGraph : layoutGraph2).GetNodeCursor()));
                    Algorithms.EdgeList edgeList = new Algorithms.EdgeList();
                    merged = MergePages(componentPages, incrementalNodes, edgeList, nodeList);
                    RouteInterPageEdges(edgeList, merged, incrementalNodes);
                    ApplyPartialLayout(merged, new PartialSetProvider(incrementalNodes), null);
                }
                else
                {
                    incrementalNodes = null;
                    merged = MergePages(componentPages, null, null, nodeList);
                    ApplyPageLayout(merged);
                }

                if (FitsPage(merged))
                {
                    if (!incremental || !HasOverlaps(merged, incrementalNodes, 5.0))
                    {
                        merger.MergeComponent(component, merged);
                        UpdateIds(merged);
                        // Nodes that MergePages recorded on pages outside the group, such as
                        // references to removed proxies, are deleted only after acceptance.
                        Algorithms.INodeCursor nodeCursor = nodeList.Nodes();
                        Algorithms.Node node;
                        while (nodeCursor.Ok)
                        {
                            node = nodeCursor.Node;
                            node.Graph.RemoveNode(node);
                            nodeCursor.Next();
                        }
                        IToggleable iterator = componentPages.AsObjectCollection();
                        while (iterator.IsEnabled())
                        {
                            LayoutGraph mergedPage = (LayoutGraph) iterator.GetValue();
                            Algorithms.ListCell cell = (Algorithms.ListCell) cells[mergedPage];
                            yList.RemoveCell(cell);
                            DisposePage(mergedPage, null);
                        }
                        // The merged page goes to the end of the list and gets a cell, so a later
                        // merge can remove it in turn.
                        Algorithms.ListCell newCell = yList.AddLast(merged);
                        cells[merged] = newCell;
                        continue;
                    }
                }
                // After a rejection, the pages' heap keys follow their reduced degrees, and nearly
                // full pages leave the merger when removeFullPages is set.
                merger.UpdateWeights(component);
            }
            IToggleable remaining = yList.GetForwardIterator();
            while (remaining.IsEnabled())
            {
                LayoutGraph remainingPage = (LayoutGraph) remaining.GetValue();
                pageList.Add(remainingPage);
            }
        }

        /// <summary>
        /// A page counts as nearly full above 70 percent of the page area or above 90 percent of
        /// either side. On a 1000 by 1000 page, both 850 by 850 (72 percent of the area) and 950 by
        /// 100 (95 percent of the width) count as full.
        /// </summary>
        internal bool IsNearlyFull(LayoutGraph page)
        {
            double num = GetWidth(page);
            double num2 = GetHeight(page);
            double num3 = num2 * num;
            double num4 = maximumPageSize.WidthValue * maximumPageSize.HeightValue;
            return num3 / num4 > 0.7 || num / maximumPageSize.WidthValue > 0.9 || num2 / maximumPageSize.HeightValue > 0.9;
        }

        /// <summary>
        /// Copies the given nodes into a new page; updateIds makes the copies the holders of their
        /// ids.
        /// </summary>
        private LayoutGraph CopySubgraph(LayoutGraph graph, Algorithms.NodeList nodes, bool updateIds)
        {
            GraphCopier copier = new GraphCopier(new LayoutCopyFactory(this, updateIds));
            return (LayoutGraph) copier.CopyGraph(graph, nodes.Nodes());
        }

        /// <summary>
        /// Full copy without id updates, so the source page keeps its ids until FinalizePages
        /// accepts the copy.
        /// </summary>
        private LayoutGraph CopyPage(LayoutGraph page)
        {
            GraphCopier copier = new GraphCopier(new LayoutCopyFactory(this, false));
            return (LayoutGraph) copier.Copy(page);
        }

        /// <summary>
        /// New page holding only a copy of node; CreatePages passes a copier that updates ids.
        /// </summary>
        private LayoutGraph CopySingleNode(Algorithms.Node node, GraphCopier copier)
        {
            return (LayoutGraph) copier.CopyGraph(node.Graph, new Algorithms.NodeList(node).Nodes());
        }

        /// <summary>
        /// Returns all nodes while grouping is off, and otherwise every node that GroupingSupport
        /// does not classify as a group; MergePages rebuilds the groups afterwards.
        /// </summary>
        private Algorithms.INodeCursor GetNonGroupNodes(LayoutGraph page)
        {
            if (parentIds == null)
            {
                return page.GetNodeCursor();
            }
            Algorithms.NodeList nodeList = new Algorithms.NodeList();
            zaldaNia.Layout.Grouping.GroupingSupport groupingSupport = new zaldaNia.Layout.Grouping.GroupingSupport(page);
            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                if (!groupingSupport.IsGroupNode(node))
                {
                    nodeList.Add(node);
                }
                nodeCursor.Next();
            }
            groupingSupport.Dispose();
            return nodeList.Nodes();
        }

        private LayoutGraph MergeTwoPages(LayoutGraph first, LayoutGraph second, HashSet trackedNodes, Algorithms.EdgeList restoredEdges, Algorithms.NodeList removedNodes)
        {
            ObjectArrayList pagesToMerge = new ObjectArrayList();
            pagesToMerge.Add(first);
            pagesToMerge.Add(second);
            return MergePages(pagesToMerge, trackedNodes, restoredEdges, removedNodes);
        }

        /// <summary>
        /// Joins the nodes behind two partner connectors directly. For each edge at connector2 it
        /// creates a Normal edge between the connectors' neighbours in the same direction, uses the
        /// represented edge id as its id and copies the labels of connector2's edge onto it. Both
        /// connectors are removed at the end, and the new edges are returned.
        /// </summary>
        private Algorithms.EdgeList ReconnectConnectorPair(Algorithms.Node connector1, Algorithms.Node connector2, LayoutGraph graph, bool updateIds)
        {
            // CreateConnectors attaches each connector to the single page node it was built for,
            // so the first neighbour is that node.
            Algorithms.Node node = connector1.GetNeighborCursor().Node;
            Algorithms.Node node2 = connector2.GetNeighborCursor().Node;
            HashMap edgesById = new HashMap();
            Algorithms.IEdgeCursor edgeCursor = connector1.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                MultiPageEdgeInfo edgeInfo = (MultiPageEdgeInfo) layoutContext.GetEdgeInfo(edgeCursor.Edge);
                edgesById[edgeInfo.representedEdgeId] = edgeInfo.edge;
                edgeCursor.Next();
            }
            Algorithms.EdgeList edgeList = new Algorithms.EdgeList();
            Algorithms.IEdgeCursor edgeCursor2 = connector2.GetEdgeCursor();
            while (edgeCursor2.Ok)
            {
                Algorithms.Edge edge = edgeCursor2.Edge;
                // An edge into connector2 comes from node2's side, so the new edge runs from node2
                // to node; otherwise it runs from node to node2.
                Algorithms.Edge edge2 = (edge.Target == connector2) ? graph.CreateEdge(node2, node) : graph.CreateEdge(node, node2);
                object representedEdgeId = ((MultiPageEdgeInfo) layoutContext.GetEdgeInfo(edge)).representedEdgeId;
                layoutContext.SetInfo(edge2, new MultiPageEdgeInfo(edge2, representedEdgeId, (sbyte) EdgeType.Normal, layoutContext));
                if (updateIds)
                {
                    layoutContext.SetId(edge2, representedEdgeId);
                }
                edgeList.Add(edge2);
                Algorithms.EdgeList edgeList2 = new Algorithms.EdgeList(edge);
                Algorithms.Edge newEdge = (Algorithms.Edge) edgesById[representedEdgeId];
                if (edge.Target == connector2)
                {
                    edgeList2.AddLast(newEdge);
                }
                else
                {
                    edgeList2.AddFirst(newEdge);
                }
                layoutContext.SetGraph(graph);
                CopyEdgeLabels(edge, edge2, layoutContext);
                edgeCursor2.Next();
            }
            graph.RemoveNode(connector1);
            graph.RemoveNode(connector2);
            return edgeList;
        }

        /// <summary>
        /// Merges pages into one graph. Non-group nodes of all pages are copied without id updates.
        /// Partner connectors are reconnected, and normal and proxy nodes that stand for the same
        /// original node collapse onto the one with the lowest page rank. Moved or restored edges
        /// are added to restoredEdges. Proxy reference nodes of removed proxies are deleted, or
        /// recorded in removedNodes when they live on another page. Group nodes are rebuilt last,
        /// and an empty list returns null.
        /// </summary>
        private LayoutGraph MergePages(ObjectArrayList pageList, HashSet trackedNodes, Algorithms.EdgeList restoredEdges, Algorithms.NodeList removedNodes)
        {
            if (pageList.IsEmpty())
            {
                return null;
            }
            // When trackedNodes is given, it gains the copies of its nodes, so callers can find
            // them in the merged page.
            GraphCopier copier = new GraphCopier(new LayoutCopyFactory(this, false, trackedNodes));
            LayoutGraph layoutGraph = (LayoutGraph) pageList[0];
            LayoutGraph merged = (LayoutGraph) copier.CopyGraph(layoutGraph, GetNonGroupNodes(layoutGraph));
            for (int i = 1; i < pageList.Count; i++)
            {
                layoutGraph = (LayoutGraph) pageList[i];
                copier.CopyNodesTo(layoutGraph, GetNonGroupNodes(layoutGraph), merged);
            }
            HashMap connectorsByGroup = new HashMap();
            Algorithms.Node[] nodeArray = merged.GetNodeArray();
            Algorithms.YList pageList2 = new Algorithms.YList();
            HashMap pageListMap = new HashMap();
            HashMap proxiesMap = new HashMap();
            for (int i = 0; i < nodeArray.Length; i++)
            {
                Algorithms.Node node = nodeArray[i];
                MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node);
                // Maps every id to its node in the merged graph, so reference nodes that arrived
                // with the merge can be found.
                proxiesMap[info.Id] = node;
                if (info.Type != NodeType.Proxy && info.Type != NodeType.Normal)
                {
                    // A connector's partner is found by bundle key. The first connector of a pair
                    // waits in the map until the second arrives.
                    if (info.Type == NodeType.Connector)
                    {
                        object groupId = info.connectorGroupId;
                        Algorithms.Node node2 = (Algorithms.Node) connectorsByGroup[groupId];
                        if (node2 != null)
                        {
                            Algorithms.EdgeList edgeList = ReconnectConnectorPair(node2, node, merged, false);
                            if (restoredEdges != null && edgeList != null)
                            {
                                restoredEdges.AddAll(edgeList);
                            }
                        }
                        else
                        {
                            connectorsByGroup[groupId] = node;
                        }
                    }
                }
                else if (pageListMap.ContainsKey(info.representedNodeId))
                {
                    ((Algorithms.NodeList) pageListMap[info.representedNodeId]).Add(node);
                }
                else
                {
                    pageListMap[info.representedNodeId] = new Algorithms.NodeList(node);
                    pageList2.Add(info.representedNodeId);
                }
            }
            IToggleable iterator = pageList2.GetForwardIterator();
            while (iterator.IsEnabled())
            {
                Algorithms.NodeList nodeList = (Algorithms.NodeList) pageListMap[iterator.GetValue()];
                // Only ids with at least two nodes in the merged graph collapse. Example: the
                // original node at rank 0 and a proxy at rank 1 keep the original.
                if (nodeList.Count >= 2)
                {
                    MultiPageNodeInfo minLevelProxyInfo = (MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeList.FirstNode());
                    Algorithms.INodeCursor nodeCursor = nodeList.Nodes();
                    while (nodeCursor.Ok)
                    {
                        Algorithms.Node node3 = nodeCursor.Node;
                        MultiPageNodeInfo info3 = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node3);
                        if (info3.pageRank < minLevelProxyInfo.pageRank)
                        {
                            minLevelProxyInfo = info3;
                        }
                        nodeCursor.Next();
                    }
                    Algorithms.Node node4 = minLevelProxyInfo.node;
                    Algorithms.INodeCursor nodeCursor2 = nodeList.Nodes();
                    while (nodeCursor2.Ok)
                    {
                        Algorithms.Node node5 = nodeCursor2.Node;
                        if (node5 != node4)
                        {
                            // Incoming and outgoing edges are snapshotted because ChangeEdge moves
                            // them onto the kept node; edges that already touch it stay as they
                            // are.
                            Algorithms.IEdgeCursor edgeCursor = new Algorithms.EdgeList(node5.GetInEdgeCursor(null)).Edges();
                            while (edgeCursor.Ok)
                            {
                                Algorithms.Edge edge = edgeCursor.Edge;
                                if (edge.Source != node4)
                                {
                                    merged.ChangeEdge(edge, edge.Source, node4);
                                    if (restoredEdges != null)
                                    {
                                        restoredEdges.Add(edge);
                                    }
                                }
                                edgeCursor.Next();
                            }
                            Algorithms.IEdgeCursor edgeCursor2 = new Algorithms.EdgeList(node5.GetOutEdgeCursor(null)).Edges();
                            while (edgeCursor2.Ok)
                            {
                                Algorithms.Edge edge2 = edgeCursor2.Edge;
                                if (edge2.Target != node4)
                                {
                                    merged.ChangeEdge(edge2, node4, edge2.Target);
                                    if (restoredEdges != null)
                                    {
                                        restoredEdges.Add(edge2);
                                    }
                                }
                                edgeCursor2.Next();
                            }
                            merged.RemoveNode(node5);
                            MultiPageNodeInfo info4 = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node5);
                            // Without proxy reference nodes, a proxy's referencing id is the
                            // original node's id, and that node must not be removed.
                            if (CreateProxyReferenceNodes || info4.Type != NodeType.Proxy)
                            {
                                Algorithms.Node node6 = (Algorithms.Node) proxiesMap[info4.referencingNodeId];
                                if (node6 != null)
                                {
                                    merged.RemoveNode(node6);
                                }
                                else
                                {
                                    // The reference node lives on a page outside the merge; the
                                    // caller removes it after accepting the result.
                                    removedNodes.Add(layoutContext.GetPageNode(info4.referencingNodeId));
                                }
                            }
                        }
                        nodeCursor2.Next();
                    }
                }
            }
            // Group nodes were excluded from the copy, so the hierarchy is rebuilt for the merged
            // page.
            InsertGroupNodes(merged);
            return merged;
        }

        /// <summary>
        /// Hides every node whose info type is Group; does nothing while grouping is off.
        /// </summary>
        internal virtual void HideGroupNodes(LayoutGraph graph, Algorithms.Util.LayoutGraphHider hider)
        {
            if (parentIds == null)
            {
                return;
            }
            Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                if (((MultiPageNodeInfo) layoutContext.GetNodeInfo(node)).Type == NodeType.Group)
                {
                    hider.Hide(node);
                }
                nodeCursor.Next();
            }
        }

        /// <summary>
        /// Rebuilds a page's group hierarchy from parentIds, creating one placeholder per group id
        /// and registering fresh grouping providers. New group nodes are added to the work list, so
        /// their own parents are created too: a node in group G inside group H yields placeholders
        /// for both G and H. The page's group ids are recorded in groupIdsByPage.
        /// </summary>
        internal virtual void InsertGroupNodes(LayoutGraph subgraph)
        {
            if (parentIds == null)
            {
                return;
            }
            Algorithms.INodeMap nodeMap = Algorithms.Util.Maps.CreateHashedNodeMap();
            subgraph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, nodeMap);
            Algorithms.INodeMap nodeMap2 = Algorithms.Util.Maps.CreateHashedNodeMap();
            subgraph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, nodeMap2);
            Algorithms.INodeMap nodeMap3 = Algorithms.Util.Maps.CreateHashedNodeMap();
            subgraph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupNodeInsetsDpKey, nodeMap3);
            // Node ids are the nodes themselves, which matches the parent map, because that map
            // stores nodes.
            subgraph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey, new IdentityProvider());

            HashMap groupNodes = new HashMap();
            HashSet groupIds = new HashSet();
            groupIdsByPage[subgraph] = groupIds;
            Algorithms.NodeList nodeList = new Algorithms.NodeList(subgraph.GetNodeCursor());
            while (!nodeList.IsEmpty())
            {
                Algorithms.Node node = nodeList.PopNode();
                MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node);
                // In OriginalNodesOnly mode, connectors, proxies and reference nodes stay outside
                // the groups.
                if (groupingMode == (sbyte) zaldaNia.Layout.Multipage.GroupingMode.AllNodes || info.Type == NodeType.Normal || info.Type == NodeType.Group)
                {
                    object groupId = parentIds[info.representedNodeId];
                    if (groupId != null)
                    {
                        Algorithms.Node node2 = (Algorithms.Node) groupNodes[groupId];
                        if (node2 == null)
                        {
                            node2 = CreateGroupNode(subgraph, layoutContext.GetOriginalNode(groupId));
                            groupIds.TryAdd(groupId);
                            groupNodes[groupId] = node2;
                            // Insets come from the original group and are null when the input had
                            // no insets provider.
                            nodeMap3.Set(node2, groupInsets[groupId]);
                            nodeMap.SetBool(node2, true);
                        }
                        nodeMap2.Set(node, node2);
                        nodeList.Add(node2);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the insets recorded for an original group id, or null without grouping.
        /// </summary>
        internal virtual Algorithms.Geometry.Insets GetInsets(object groupID)
        {
            if (groupInsets == null)
            {
                return null;
            }
            return LangSupport.ToInsets(groupInsets[groupID]);
        }

        private void TransferGroupingFromBoth(LayoutGraph target, LayoutGraph first, LayoutGraph second)
        {
            TransferGrouping(first, target);
            TransferGrouping(second, target);
        }

        /// <summary>
        /// Copies the grouping data of source onto target by matching nodes through their info id:
        /// group flags, insets and parent links. If target is already grouped, its providers are
        /// reused; otherwise new ones are created. Does nothing when grouping is off or source is
        /// not grouped.
        /// </summary>
        private void TransferGrouping(LayoutGraph source, LayoutGraph target)
        {
            if (parentIds == null)
            {
                return;
            }
            if (zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(source))
            {
                Algorithms.INodeMap nodeMap;
                Algorithms.INodeMap nodeMap2;
                Algorithms.INodeMap nodeMap3;
                if (zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(target))
                {
                    nodeMap = (Algorithms.INodeMap) target.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
                    nodeMap2 = (Algorithms.INodeMap) target.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
                    nodeMap3 = (Algorithms.INodeMap) target.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupNodeInsetsDpKey);
                }
                else
                {
                    nodeMap = Algorithms.Util.Maps.CreateHashedNodeMap();
                    target.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, nodeMap);
                    nodeMap2 = Algorithms.Util.Maps.CreateHashedNodeMap();
                    target.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, nodeMap2);
                    nodeMap3 = Algorithms.Util.Maps.CreateHashedNodeMap();
                    target.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupNodeInsetsDpKey, nodeMap3);
                    target.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey, new IdentityProviderAlt());
                }
                HashSet groupIds = (HashSet) groupIdsByPage[source];
                // A target that already has a group set gets the source's group ids added to it.
                if (groupIdsByPage.ContainsKey(target))
                {
                    ((HashSet) groupIdsByPage[target]).AddAll(groupIds);
                }
                else
                {
                    groupIdsByPage[target] = groupIds;
                }
                // Target nodes are indexed by id so that each source node and its parent can be
                // matched to their copies.
                HashMap targetNodesById = new HashMap();
                Algorithms.INodeCursor nodeCursor = target.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor.Node);
                    targetNodesById[info.Id] = info.node;
                    nodeCursor.Next();
                }
                Algorithms.IDataProvider dataProvider = source.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
                Algorithms.IDataProvider dataProvider2 = source.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
                Algorithms.IDataProvider dataProvider3 = source.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupNodeInsetsDpKey);
                Algorithms.INodeCursor nodeCursor2 = source.GetNodeCursor();
                while (nodeCursor2.Ok)
                {
                    Algorithms.Node node = nodeCursor2.Node;
                    INodeInfo nodeInfo = layoutContext.GetNodeInfo(node);
                    Algorithms.Node key = (Algorithms.Node) targetNodesById[nodeInfo.Id];
                    bool isGroup = dataProvider.GetBool(node);
                    nodeMap.SetBool(key, isGroup);
                    if (isGroup && dataProvider3 != null)
                    {
                        nodeMap3.Set(key, dataProvider3.Get(node));
                    }
                    Algorithms.Node node2 = (Algorithms.Node) dataProvider2.Get(node);
                    if (node2 != null)
                    {
                        INodeInfo parentInfo = layoutContext.GetNodeInfo(node2);
                        Algorithms.Node key2 = (Algorithms.Node) targetNodesById[parentInfo.Id];
                        nodeMap2.Set(key, key2);
                    }
                    nodeCursor2.Next();
                }
            }
        }

        /// <summary>
        /// Deletes a page's group nodes together with its grouping providers, which
        /// InsertGroupNodes can rebuild later. Does nothing while grouping is off.
        /// </summary>
        internal virtual void RemoveGroupNodes(LayoutGraph subgraph)
        {
            if (parentIds == null)
            {
                return;
            }
            zaldaNia.Layout.Grouping.GroupingSupport groupingSupport = new zaldaNia.Layout.Grouping.GroupingSupport(subgraph);
            Algorithms.INodeCursor nodeCursor = subgraph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                if (groupingSupport.IsGroupNode(node))
                {
                    subgraph.RemoveNode(node);
                }
                nodeCursor.Next();
            }
            groupingSupport.Dispose();
            subgraph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
            subgraph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupNodeInsetsDpKey);
            subgraph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
            subgraph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey);
        }

        /// <summary>
        /// For each page node, bundles by EdgeKey the original edges whose other end is not on the
        /// page, and adds one connector per bundle with one connector edge per bundled edge.
        /// Example: edges a to b and b to a share one connector when bit 2 of the bundle mask is
        /// clear, and get two connectors when it is set.
        /// </summary>
        private void CreateConnectors(LayoutGraph page)
        {
            HashSet pageIds = new HashSet();
            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                object id = layoutContext.GetId(node);
                if (id != null)
                {
                    pageIds.TryAdd(id);
                }
                nodeCursor.Next();
            }
            Algorithms.INodeCursor nodeCursor2 = page.GetNodeCursor();
            while (nodeCursor2.Ok)
            {
                MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(nodeCursor2.Node);
                Algorithms.Node originalNode = layoutContext.GetOriginalNode(info.Id);
                if (originalNode != null)
                {
                    Algorithms.YList keys = new Algorithms.YList();
                    HashMap edgesByKey = new HashMap();
                    Algorithms.IEdgeCursor edgeCursor = originalNode.GetEdgeCursor();
                    while (edgeCursor.Ok)
                    {
                        Algorithms.Edge edge = edgeCursor.Edge;
                        object oppositeId = layoutContext.GetId(edge.Opposite(originalNode));
                        // An edge whose other end is on the same page needs no connector.
                        if (!pageIds.Contains(oppositeId))
                        {
                            EdgeKey key = new EdgeKey(this, edge);
                            if (!edgesByKey.ContainsKey(key))
                            {
                                keys.Add(key);
                                edgesByKey[key] = new Algorithms.EdgeList();
                            }
                            ((Algorithms.EdgeList) edgesByKey[key]).Add(edge);
                        }
                        edgeCursor.Next();
                    }
                    IToggleable iterator = keys.GetForwardIterator();
                    while (iterator.IsEnabled())
                    {
                        Algorithms.EdgeList edgeList = (Algorithms.EdgeList) edgesByKey[iterator.GetValue()];
                        Algorithms.Edge edge2 = edgeList.FirstEdge();
                        // The represented node is the end of the bundle's first edge that is not
                        // the page's node.
                        Algorithms.Node representedNode = (edge2.Target == originalNode) ? edge2.Source : edge2.Target;
                        Algorithms.Node connector = CreateConnectorNode(page, edgeList, representedNode);
                        Algorithms.IEdgeCursor edgeCursor1 = edgeList.Edges();
                        while (edgeCursor1.Ok)
                        {
                            Algorithms.Edge edge3 = edgeCursor1.Edge;
                            CreateConnectorEdge(page, connector, info.node, edge3, edge3.Target == originalNode);
                            edgeCursor1.Next();
                        }
                    }
                }
                nodeCursor2.Next();
            }
        }

        /// <summary>
        /// For each other page, counts the links from this page toward it, weighted as in
        /// CountConnectorDegree. Nodes whose referencing id resolves to no node are skipped.
        /// </summary>
        internal HashMap CountPageConnections(Algorithms.Graph page)
        {
            HashMap counts = new HashMap();
            Algorithms.INodeCursor nodeCursor = page.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Algorithms.Node node = nodeCursor.Node;
                MultiPageNodeInfo info = (MultiPageNodeInfo) layoutContext.GetNodeInfo(node);
                Algorithms.Node pageNode = layoutContext.GetPageNode(info.referencingNodeId);
                if (pageNode != null)
                {
                    Algorithms.Graph graph = pageNode.Graph;
                    int num = counts.ContainsKey(graph) ? ((int) counts[graph]) : 0;
                    if (info.Type == NodeType.Connector || info.Type == NodeType.Proxy)
                    {
                        num += node.Degree;
                    }
                    else if (info.Type == NodeType.ProxyReference)
                    {
                        num += pageNode.Degree;
                    }
                    counts[graph] = num;
                }
                nodeCursor.Next();
            }
            return counts;
        }

        /// <summary>
        /// After an element is copied, carries the values set locally on the source's copied
        /// providers over to the same keys on the target. Other providers and excluded keys are
        /// skipped, and the method relies on BeforeCopy having installed a CopiedDataProvider under
        /// each key on the target graph.
        /// </summary>
        internal static void CopyDataProviders(object source, object target)
        {
            object[] dataProviderKeys = GetGraph(source).DataProviderKeys;
            for (int i = 0; i < dataProviderKeys.Length; i++)
            {
                object key = dataProviderKeys[i];
                if (!excludedDataProviderKeys.Contains(key))
                {
                    Algorithms.IDataProvider dataProvider = GetGraph(source).GetDataProvider(key);
                    if (dataProvider is CopiedDataProvider)
                    {
                        object value = ((CopiedDataProvider) dataProvider).GetLocalValue(source);
                        if (value != null)
                        {
                            ((CopiedDataProvider) GetGraph(target).GetDataProvider(key)).Set(target, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the graph of a node or edge, and null for anything else.
        /// </summary>
        private static Algorithms.Graph GetGraph(object element)
        {
            if (element is Algorithms.Node)
            {
                return ((Algorithms.Node) element).Graph;
            }
            if (element is Algorithms.Edge)
            {
                return ((Algorithms.Edge) element).Graph;
            }
            return null;
        }

        internal virtual LayoutGraphCopier CreateGraphCopyFactory(bool updateNodeID)
        {
            return new LayoutCopyFactory(this, updateNodeID);
        }

        /// <summary>
        /// Data provider installed on page graphs for each provider of the source graph. Values
        /// written on a page are kept locally. Reads fall back to the wrapped provider at the
        /// original element that the page element's id refers to. When it wraps another copied
        /// provider, it takes that provider's wrapped provider, so reads go to the bottom
        /// non-copied provider.
        /// </summary>
        internal class CopiedDataProvider : Algorithms.IDataProvider, Algorithms.IDataAcceptor
        {
            private Algorithms.IDataMap localValues;
            private readonly Algorithms.IDataProvider originalProvider;
            private readonly MultiPageLayout layout;
            private readonly LayoutContext layoutContext;

            internal CopiedDataProvider(MultiPageLayout layout, Algorithms.IDataProvider provider) 
            {
                this.layout = layout;
                layoutContext = layout.layoutContext;
                if (provider is CopiedDataProvider)
                {
                    originalProvider = ((CopiedDataProvider) provider).originalProvider;
                    return;
                }
                originalProvider = provider;
                localValues = null;
            }

            internal virtual object GetLocalValue(object dataHolder)
            {
                if (localValues == null)
                {
                    return null;
                }
                return localValues.Get(dataHolder);
            }

            public virtual void SetBool(object dataHolder, bool value)
            {
                if (localValues == null)
                {
                    localValues = Algorithms.Util.Maps.CreateHashedDataMap();
                }
                localValues.SetBool(dataHolder, value);
            }

            public virtual void SetInt(object dataHolder, int value)
            {
                if (localValues == null)
                {
                    localValues = Algorithms.Util.Maps.CreateHashedDataMap();
                }
                localValues.SetInt(dataHolder, value);
            }

            public virtual void SetDouble(object dataHolder, double value)
            {
                if (localValues == null)
                {
                    localValues = Algorithms.Util.Maps.CreateHashedDataMap();
                }
                localValues.SetDouble(dataHolder, value);
            }

            public virtual void Set(object dataHolder, object value)
            {
                if (localValues == null)
                {
                    localValues = Algorithms.Util.Maps.CreateHashedDataMap();
                }
                localValues.Set(dataHolder, value);
            }

            /// <summary>
            /// Prefers a local value; otherwise reads the wrapped provider at the original element.
            /// </summary>
            public virtual object Get(object dataHolder)
            {
                if (HasLocalValue(dataHolder))
                {
                    return localValues.Get(dataHolder);
                }
                return originalProvider.Get(GetOriginalDataHolder(dataHolder));
            }

            /// <summary>
            /// A local entry whose value is null counts as absent.
            /// </summary>
            private bool HasLocalValue(object dataHolder)
            {
                return localValues != null && localValues.Get(dataHolder) != null;
            }

            /// <summary>
            /// Looks the id up as an edge first, then as a node.
            /// </summary>
            protected virtual object GetOriginalObject(object id)
            {
                object original = layoutContext.GetOriginalEdge(id);
                if (original == null)
                {
                    original = layoutContext.GetOriginalNode(id);
                }
                return original;
            }

            protected virtual object GetIdOf(object dataHolder)
            {
                if (dataHolder is Algorithms.Node)
                {
                    return layoutContext.GetId((Algorithms.Node) dataHolder);
                }
                if (dataHolder is Algorithms.Edge)
                {
                    IEdgeInfo edgeInfo = layoutContext.GetEdgeInfo((Algorithms.Edge) dataHolder);
                    if (edgeInfo != null)
                    {
                        return edgeInfo.Id;
                    }
                    return null;
                }
                return null;
            }

            public virtual int GetInt(object dataHolder)
            {
                if (HasLocalValue(dataHolder))
                {
                    return localValues.GetInt(dataHolder);
                }
                return originalProvider.GetInt(GetOriginalDataHolder(dataHolder));
            }

            public virtual double GetDouble(object dataHolder)
            {
                if (HasLocalValue(dataHolder))
                {
                    return localValues.GetDouble(dataHolder);
                }
                return originalProvider.GetDouble(GetOriginalDataHolder(dataHolder));
            }

            public virtual bool GetBool(object dataHolder)
            {
                if (HasLocalValue(dataHolder))
                {
                    return localValues.GetBool(dataHolder);
                }
                return originalProvider.GetBool(GetOriginalDataHolder(dataHolder));
            }

            /// <summary>
            /// Maps a page element to its original: a graph maps to the original graph, and nodes
            /// and edges map through their id, following GetSameDataAs when the context redirects
            /// that id.
            /// </summary>
            private object GetOriginalDataHolder(object dataHolder)
            {
                if (dataHolder is Algorithms.Graph)
                {
                    return layout.originalGraph;
                }
                object id = GetIdOf(dataHolder);
                if (layoutContext.GetSameDataAs(id) != null)
                {
                    id = layoutContext.GetSameDataAs(id);
                }
                return GetOriginalObject(id);
            }
        }

        /// <summary>
        /// Hash key that decides which edges share a connector under the owning layout's bundle
        /// mask.
        /// </summary>
        private class EdgeKey 
        {
            private object edgeTypeValue;
            private Algorithms.Edge edge;
            private readonly MultiPageLayout layout;

            public EdgeKey(MultiPageLayout layout, Algorithms.Edge edge)
            {
                this.layout = layout;
                this.edge = edge;
                Algorithms.IDataProvider dataProvider = edge.Graph.GetDataProvider(MultiPageLayout.EdgeTypeDpKey);
                edgeTypeValue = ((dataProvider != null) ? dataProvider.Get(edge) : null);
            }

            public override bool Equals(object other)
            {
                if (this == other)
                {
                    return true;
                }
                if (other != null && GetType() == other.GetType())
                {
                    EdgeKey key = (EdgeKey) other;
                    Algorithms.Node source = key.edge.Source;
                    Algorithms.Node target = key.edge.Target;
                    // Bit 2 makes the endpoint comparison depend on direction; without it, a to b
                    // also equals b to a.
                    if ((layout.edgeBundleModeMask & 2) != 0)
                    {
                        if (source != edge.Source || target != edge.Target)
                        {
                            return false;
                        }
                    }
                    else if (source != edge.Source || target != edge.Target)
                    {
                        if (source != edge.Target || target != edge.Source)
                        {
                            return false;
                        }
                    }
                    // Bit 4 also requires equal edge type values, where null equals only null.
                    if ((layout.edgeBundleModeMask & 4) != 0)
                    {
                        if ((edgeTypeValue != null) ? (!edgeTypeValue.Equals(key.edgeTypeValue)) : (key.edgeTypeValue != null))
                        {
                            return false;
                        }
                    }
                    // Bit 1 requires the edges themselves to be equal, so no two distinct edges
                    // bundle.
                    if ((layout.edgeBundleModeMask & 1) != 0)
                    {
                        if ((edge != null) ? (!edge.Equals(key.edge)) : (key.edge != null))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Hashes the same parts that Equals compares. Without bit 2, the endpoint with the
            /// smaller index goes first, so both directions hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                int num;
                if ((layout.edgeBundleModeMask & 2) != 0)
                {
                    num = edge.Source.GetHashCode();
                    num = 31*num + edge.Target.GetHashCode();
                }
                else
                {
                    bool flag;
                    num = ((flag = edge.Source.Index < edge.Target.Index))
                        ? edge.Source.GetHashCode()
                        : edge.Target.GetHashCode();
                    num = 31*num + (flag ? edge.Target.GetHashCode() : edge.Source.GetHashCode());
                }
                num = 31*num + ((edgeTypeValue == null || (layout.edgeBundleModeMask & 4) == 0) ? 0 : edgeTypeValue.GetHashCode());
                num = 31*num + ((edge == null || (layout.edgeBundleModeMask & 1) == 0) ? 0 : edge.GetHashCode());
                return num;
            }
        }

        /// <summary>
        /// Reports true exactly for the elements in the set.
        /// </summary>
        private sealed class SetBoolProvider : Algorithms.Util.DataProviderAdapter
        {
            private readonly HashSet elements;

            public SetBoolProvider(HashSet elements)
            {
                this.elements = elements;
            }

            public override bool GetBool(object dataHolder)
            {
                return elements.Contains(dataHolder);
            }
        }

        private sealed class SetBoolProviderAlt : Algorithms.Util.DataProviderAdapter
        {
            private readonly HashSet elements;

            public SetBoolProviderAlt(HashSet elements)
            {
                this.elements = elements;
            }

            public override bool GetBool(object dataHolder)
            {
                return elements.Contains(dataHolder);
            }
        }

        /// <summary>
        /// Orders pages by height when horizontal and by width otherwise, larger first.
        /// </summary>
        private sealed class DescendingPageSizeComparer : IComparer<object>
        {
            private readonly bool horizontal;
            private readonly MultiPageLayout layout;

            public DescendingPageSizeComparer(MultiPageLayout layout, bool horizontal)
            {
                this.layout = layout;
                this.horizontal = horizontal;
            }

            public int Compare(object edge1, object edge2)
            {
                LayoutGraph layoutGraph = (LayoutGraph) edge1;
                LayoutGraph layoutGraph2 = (LayoutGraph) edge2;
                if (horizontal)
                {
                    return
                        Algorithms.Util.Comparers.Compare(layout.GetHeight(layoutGraph2),
                                               layout.GetHeight(layoutGraph));
                }
                return
                    Algorithms.Util.Comparers.Compare(layout.GetWidth(layoutGraph2),
                                           layout.GetWidth(layoutGraph));
            }
        }

        private sealed class DescendingPageSizeComparerAlt : IComparer<object>
        {
            private readonly bool horizontal;
            private readonly MultiPageLayout layout;

            public DescendingPageSizeComparerAlt(MultiPageLayout layout, bool horizontal)
            {
                this.layout = layout;
                this.horizontal = horizontal;
            }

            public int Compare(object edge1, object edge2)
            {
                LayoutGraph layoutGraph = (LayoutGraph) edge1;
                LayoutGraph layoutGraph2 = (LayoutGraph) edge2;
                if (horizontal)
                {
                    return
                        Algorithms.Util.Comparers.Compare(layout.GetHeight(layoutGraph2),
                                               layout.GetHeight(layoutGraph));
                }
                return
                    Algorithms.Util.Comparers.Compare(layout.GetWidth(layoutGraph2),
                                           layout.GetWidth(layoutGraph));
            }
        }
         
        /// <summary>
        /// Label info that keeps only the id of the label it was copied from.
        /// </summary>
        internal class EdgeLabelInfo : IEdgeLabelInfo
        {
            private IEdgeLabelLayout label;
            private object id;

            internal EdgeLabelInfo(IEdgeLabelLayout label, object id)
            {
                this.label = label;
                this.id = id;
            }

            internal EdgeLabelInfo(IEdgeLabelLayout label, IEdgeLabelInfo labelInfo)
            {
                id = labelInfo.Id;
                this.label = label;
            }

            public virtual object Id
            {
                get { return id; }
            }
        }

        /// <summary>
        /// Node-label counterpart of EdgeLabelInfo, keeping the source label's id.
        /// </summary>
        internal class NodeLabelInfo : INodeLabelInfo
        {
            private readonly INodeLabelLayout label;
            private readonly object id;

            internal NodeLabelInfo(INodeLabelLayout label, object id)
            {
                this.label = label;
                this.id = id;
            }

            internal NodeLabelInfo(INodeLabelLayout label, INodeLabelInfo labelInfo)
                : this(label, labelInfo.Id) 
            {
            }

            public virtual object Id
            {
                get { return id; }
            }
        }

        /// <summary>
        /// Edge info on a page: the page edge, its id, the id of the original edge it stands for,
        /// and its type.
        /// </summary>
        internal class MultiPageEdgeInfo : IEdgeInfo
        {
            internal Algorithms.Edge edge;
            private object id;
            internal object representedEdgeId;
            internal sbyte edgeType;
            private LayoutContext context;

            /// <summary>
            /// General form; the represented edge id stays null.
            /// </summary>
            internal MultiPageEdgeInfo(Algorithms.Edge edge, object id, sbyte edgeType, LayoutContext context)
            {
                representedEdgeId = null;
                this.edge = edge;
                this.id = id;
                this.edgeType = edgeType;
                this.context = context;
            }

            /// <summary>
            /// Connector form; the type is always Connector.
            /// </summary>
            internal MultiPageEdgeInfo(Algorithms.Edge edge, object id, object representedEdgeId, LayoutContext context)
            {
                this.representedEdgeId = null;
                this.edge = edge;
                this.id = id;
                this.representedEdgeId = representedEdgeId;
                this.context = context;
                edgeType = (sbyte) EdgeType.Connector;
            }

            /// <summary>
            /// Copy form for a new page edge, taking over the id, type and represented id of
            /// another MultiPageEdgeInfo.
            /// </summary>
            internal MultiPageEdgeInfo(Algorithms.Edge edge, IEdgeInfo edgeInfo)
            {
                representedEdgeId = null;
                MultiPageEdgeInfo other = (MultiPageEdgeInfo) edgeInfo;
                this.edge = edge;
                id = other.id;
                edgeType = other.edgeType;
                context = other.context;
                representedEdgeId = other.representedEdgeId;
            }

            public virtual EdgeType Type
            {
                get { return (EdgeType) edgeType; }
            }

            public virtual object Id
            {
                get { return id; }
            }

            /// <summary>
            /// Resolves the original edge for the represented id through the context.
            /// </summary>
            public virtual Algorithms.Edge RepresentedEdge
            {
                get { return context.GetOriginalEdge(representedEdgeId); }
            }
        }

        /// <summary>
        /// Node info on a page: the page node, its id and type, the id it stands for, the id of its
        /// partner on another page, the connector bundle key, the proxy data, the page number and
        /// the page rank.
        /// </summary>
        internal class MultiPageNodeInfo : INodeInfo
        {
            private sbyte nodeType;
            internal Algorithms.Node node;
            internal object referencingNodeId;
            internal object id;
            internal object representedNodeId;
            internal object connectorGroupId;
            internal object proxyData;
            private LayoutContext context;
            /// <summary>
            /// Stays -1 until FinalizePages assigns the final page index.
            /// </summary>
            internal int pageNo = -1;
            /// <summary>
            /// Position in a proxy chain: CreatePages sets 0 on an original node it splits, and
            /// SplitCenterPage sets one more for each proxy level. Nodes never ranked keep
            /// int.MaxValue.
            /// </summary>
            internal int pageRank = int.MaxValue;

            /// <summary>
            /// General form with an explicit type and referencing id.
            /// </summary>
            internal MultiPageNodeInfo(Algorithms.Node node, object id, object referencingNodeId, sbyte nodeType,
                               LayoutContext context)
            {
                this.referencingNodeId = null;
                representedNodeId = null;
                connectorGroupId = null;
                proxyData = null;
                this.node = node;
                this.id = id;
                this.referencingNodeId = referencingNodeId;
                this.nodeType = nodeType;
                this.context = context;
            }

            /// <summary>
            /// Proxy form, with a represented id and proxy data.
            /// </summary>
            internal MultiPageNodeInfo(Algorithms.Node node, object id, object referencingNodeId, object representedNodeId, sbyte nodeType,
                               object proxyData, LayoutContext context)
            {
                this.referencingNodeId = null;
                this.representedNodeId = null;
                connectorGroupId = null;
                this.proxyData = null;
                this.node = node;
                this.id = id;
                this.proxyData = proxyData;
                this.referencingNodeId = referencingNodeId;
                this.representedNodeId = representedNodeId;
                this.nodeType = nodeType;
                this.context = context;
            }

            /// <summary>
            /// Connector form; the type is always Connector.
            /// </summary>
            internal MultiPageNodeInfo(Algorithms.Node node, object id, object connectorGroupId, object representedNodeId,
                               LayoutContext context)
            {
                referencingNodeId = null;
                this.representedNodeId = null;
                this.connectorGroupId = null;
                proxyData = null;
                this.node = node;
                this.id = id;
                this.connectorGroupId = connectorGroupId;
                this.representedNodeId = representedNodeId;
                nodeType = (sbyte) NodeType.Connector;
                this.context = context;
            }

            /// <summary>
            /// Form for original nodes: the represented id equals the id, and the type is Group or
            /// Normal.
            /// </summary>
            internal MultiPageNodeInfo(Algorithms.Node node, object id, bool isGroup, object proxyData,
                               LayoutContext context)
            {
                referencingNodeId = null;
                representedNodeId = null;
                connectorGroupId = null;
                this.proxyData = null;
                this.node = node;
                this.id = id;
                representedNodeId = id;
                this.proxyData = proxyData;
                this.context = context;
                if (isGroup)
                {
                    nodeType = (sbyte) NodeType.Group;
                    return;
                }
                nodeType = (sbyte) NodeType.Normal;
            }

            /// <summary>
            /// Placeholder group form, used by CreateGroupNode.
            /// </summary>
            internal MultiPageNodeInfo(Algorithms.Node node, object id, object representedNodeId, LayoutContext context)
            {
                referencingNodeId = null;
                this.representedNodeId = null;
                connectorGroupId = null;
                proxyData = null;
                this.node = node;
                this.id = id;
                this.representedNodeId = representedNodeId;
                nodeType = (sbyte) NodeType.Group;
                this.context = context;
            }

            /// <summary>
            /// Copy form: every field except the node comes from another MultiPageNodeInfo.
            /// </summary>
            internal MultiPageNodeInfo(Algorithms.Node node, INodeInfo nodeInfo)
            {
                referencingNodeId = null;
                representedNodeId = null;
                connectorGroupId = null;
                proxyData = null;
                MultiPageNodeInfo other = (MultiPageNodeInfo) nodeInfo;
                this.node = node;
                id = other.id;
                proxyData = other.proxyData;
                nodeType = other.nodeType;
                connectorGroupId = other.connectorGroupId;
                referencingNodeId = other.referencingNodeId;
                pageNo = other.pageNo;
                pageRank = other.pageRank;
                representedNodeId = other.representedNodeId;
                context = other.context;
            }

            public virtual object ProxyData()
            {
                return proxyData;
            }

            public virtual Algorithms.Node RepresentedNode
            {
                get { return context.GetOriginalNode(representedNodeId); }
            }

            public virtual int PageNo
            {
                get { return pageNo; }
            }

            public virtual NodeType Type
            {
                get { return (NodeType) nodeType; }
            }

            public virtual object Id
            {
                get { return id; }
            }

            /// <summary>
            /// Resolves, through the context, the node that currently holds the referencing id.
            /// </summary>
            public virtual Algorithms.Node ReferencingNode
            {
                get { return context.GetPageNode(referencingNodeId); }
            }
        }        

        /// <summary>
        /// Marks the nodes in the set as incremental for ApplyIncrementalLayout.
        /// </summary>
        private sealed class IncrementalNodesProvider : Algorithms.Util.DataProviderAdapter
        {
            private readonly HashSet nodes;

            public IncrementalNodesProvider(HashSet nodes)
            {
                this.nodes = nodes;
            }

            public override bool GetBool(object dataHolder)
            {
                return nodes.Contains(dataHolder);
            }
        }

        /// <summary>
        /// Group flag for ApplyPartialLayout: the temporary node is a group, and other nodes follow
        /// the wrapped provider, or are false without one.
        /// </summary>
        private sealed class GroupNodeProvider : Algorithms.Util.DataProviderAdapter
        {
            private readonly Algorithms.Node pageNode;
            private readonly Algorithms.IDataProvider fallback;

            public GroupNodeProvider(Algorithms.Node pageNode, Algorithms.IDataProvider fallback)
            {
                this.pageNode = pageNode;
                this.fallback = fallback;
            }

            public override bool GetBool(object dataHolder)
            {
                if (dataHolder == pageNode)
                {
                    return true;
                }
                return fallback != null && fallback.GetBool(dataHolder);
            }
        }

        /// <summary>
        /// Node id for ApplyPartialLayout: the wrapped value when a provider exists, the node
        /// itself otherwise.
        /// </summary>
        private sealed class NodeIdProvider : Algorithms.Util.DataProviderAdapter
        {
            private readonly Algorithms.Node pageNode;
            private readonly Algorithms.IDataProvider fallback;

            public NodeIdProvider(Algorithms.Node pageNode, Algorithms.IDataProvider fallback)
            {
                this.pageNode = pageNode;
                this.fallback = fallback;
            }

            public override object Get(object dataHolder)
            {
                if (dataHolder == pageNode)
                {
                    return pageNode;
                }
                if (fallback != null)
                {
                    return fallback.Get(dataHolder);
                }
                return dataHolder;
            }
        }

        /// <summary>
        /// Parent for ApplyPartialLayout: none for the temporary node, the wrapped parent where one
        /// exists, and the temporary node for everything else.
        /// </summary>
        private sealed class ParentIdProvider : Algorithms.Util.DataProviderAdapter
        {
            private readonly Algorithms.Node pageNode;
            private readonly Algorithms.IDataProvider fallback;

            public ParentIdProvider(Algorithms.Node pageNode, Algorithms.IDataProvider fallback)
            {
                this.pageNode = pageNode;
                this.fallback = fallback;
            }

            public override object Get(object dataHolder)
            {
                if (dataHolder == pageNode)
                {
                    return null;
                }
                if (fallback != null)
                {
                    object parent = fallback.Get(dataHolder);
                    if (parent != null)
                    {
                        return parent;
                    }
                    return pageNode;
                }
                return pageNode;
            }
        }

        /// <summary>
        /// A set of page-graph nodes, each standing for a page, that PageMerger proposes to merge.
        /// </summary>
        private class ConnectorGroup
        {
            private readonly Algorithms.NodeList nodes;
            private readonly Algorithms.IDataProvider pageProvider;
            private readonly HashSet nodeSet;
            private readonly MultiPageLayout layout;

            internal ConnectorGroup(MultiPageLayout layout, Algorithms.Edge edge, Algorithms.IDataProvider pageProvider)
            {
                this.layout = layout;
                this.pageProvider = pageProvider;
                nodes = new Algorithms.NodeList(edge.Source);
                nodes.Add(edge.Target);
                nodeSet = new HashSet(nodes);
            }

            internal ConnectorGroup(MultiPageLayout layout, Algorithms.NodeList nodes, HashSet nodeSet, Algorithms.IDataProvider pageProvider)
            {
                this.layout = layout;
                this.pageProvider = pageProvider;
                this.nodes = nodes;
                this.nodeSet = nodeSet;
            }

            internal bool ContainsNode(Algorithms.Node node)
            {
                return nodeSet.Contains(node);
            }

            internal ObjectArrayList GetGraphs()
            {
                ObjectArrayList graphs = new ObjectArrayList();
                Algorithms.INodeCursor nodeCursor = nodes.Nodes();
                while (nodeCursor.Ok)
                {
                    graphs.Add(pageProvider.Get(nodeCursor.Node));
                    nodeCursor.Next();
                }
                return graphs;
            }

            internal Algorithms.NodeList GetNodes()
            {
                return nodes;
            }

            private Algorithms.EdgeList GetInnerEdges()
            {
                Algorithms.EdgeList edgeList = new Algorithms.EdgeList();
                Algorithms.INodeCursor nodeCursor = nodes.Nodes();
                while (nodeCursor.Ok)
                {
                    Algorithms.IEdgeCursor edgeCursor = nodeCursor.Node.GetOutEdgeCursor(null);
                    while (edgeCursor.Ok)
                    {
                        Algorithms.Edge edge = edgeCursor.Edge;
                        if (nodeSet.Contains(edge.Target))
                        {
                            edgeList.Add(edge);
                        }
                        edgeCursor.Next();
                    }
                    nodeCursor.Next();
                }
                return edgeList;
            }

            /// <summary>
            /// Connector degree of the merged page: the members' degrees minus twice the
            /// connections between them, because those links vanish on both sides. Pages of degree
            /// 5 and 4 with 3 connections give 9 - 6 = 3.
            /// </summary>
            internal int ComputeWeight(Algorithms.INodeMap degreeMap, Algorithms.IEdgeMap connectionMap)
            {
                int num = 0;
                Algorithms.INodeCursor nodeCursor = nodes.Nodes();
                while (nodeCursor.Ok)
                {
                    num += degreeMap.GetInt(nodeCursor.Node);
                    nodeCursor.Next();
                }
                Algorithms.IEdgeCursor edgeCursor = GetInnerEdges().Edges();
                while (edgeCursor.Ok)
                {
                    num -= 2*connectionMap.GetInt(edgeCursor.Edge);
                    edgeCursor.Next();
                }
                return num;
            }
        }
        
        /// <summary>
        /// Chooses which pages to merge. Each page becomes a node of a page graph, and an edge
        /// links two compatible pages that have connections or shared groups, keyed by
        /// MaximumEdgeWeight minus their weight. In degree-based mode, components grow from the
        /// page of lowest degree along its strongest edges; otherwise the strongest single edge is
        /// taken.
        /// </summary>
        private class PageMerger
        {
            private readonly IntDataHeap edgeHeap;
            private readonly Algorithms.Graph pageGraph;
            private readonly bool removeFullPages;
            private readonly int pageLimit;
            private Algorithms.INodeMap pageOfNode;
            private Algorithms.INodeMap connectorDegree;
            private Algorithms.INodeMap clusterIds;
            private IntDataHeap nodeHeap;
            private Algorithms.Node currentNode;
            private Algorithms.IEdgeMap connectionCount;
            private readonly MultiPageLayout layout;

            internal PageMerger(MultiPageLayout layout, Algorithms.YList pageList, bool removeFullPages, int pageLimit)
            {
                this.layout = layout;
                Algorithms.IEdgeMap heapMap = Algorithms.Util.Maps.CreateHashedEdgeMap();
                // The edge heap is sized for the number of page pairs.
                edgeHeap = new IntDataHeap(pageList.Count*pageList.Count, heapMap, heapMap);
                this.removeFullPages = removeFullPages;
                pageGraph = BuildPageGraph(pageList);
                this.pageLimit = pageLimit;
                // The degree heap exists only in degree-based mode, and its smallest entry becomes
                // the first starting page.
                if (layout.degreeBasedMerging)
                {
                    Algorithms.INodeMap nodeHeapMap = Algorithms.Util.Maps.CreateHashedNodeMap();
                    nodeHeap = new IntDataHeap(pageGraph.N, nodeHeapMap, nodeHeapMap);
                    Algorithms.INodeCursor nodeCursor = pageGraph.GetNodeCursor();
                    while (nodeCursor.Ok)
                    {
                        Algorithms.Node node = nodeCursor.Node;
                        nodeHeap.Insert(node, node.Degree);
                        nodeCursor.Next();
                    }
                    currentNode = (Algorithms.Node) nodeHeap.Dequeue();
                }
            }

            public virtual int GetPageLimit()
            {
                return pageLimit;
            }

            /// <summary>
            /// Builds one node per page with its connector degree and, under strict separation, its
            /// cluster id, then one edge per compatible pair with connections or shared groups.
            /// Example: 3 connections, degrees 6 and 4 and 2 shared groups give 60 + 50 = 110 and a
            /// key of 90.
            /// </summary>
            private Algorithms.Graph BuildPageGraph(Algorithms.YList pageList)
            {
                Algorithms.Graph graph = new Algorithms.Graph();
                pageOfNode = Algorithms.Util.Maps.CreateHashedNodeMap();
                connectorDegree = Algorithms.Util.Maps.CreateHashedNodeMap();
                clusterIds = Algorithms.Util.Maps.CreateHashedNodeMap();
                Algorithms.ICursor cursor = pageList.Cursor();
                while (cursor.Ok)
                {
                    LayoutGraph layoutGraph = (LayoutGraph) cursor.Current;
                    Algorithms.Node node = graph.CreateNode();
                    pageOfNode.Set(node, layoutGraph);
                    connectorDegree.SetInt(node, layout.CountConnectorDegree(layoutGraph));
                    if (layout.strictClusterSeparation)
                    {
                        clusterIds.Set(node, layout.GetCommonId(layoutGraph));
                    }
                    cursor.Next();
                }
                Algorithms.Node[] nodeArray = graph.GetNodeArray();
                connectionCount = Algorithms.Util.Maps.CreateHashedEdgeMap();
                for (int i = 0; i < nodeArray.Length - 1; i++)
                {
                    Algorithms.Graph page = (Algorithms.Graph) pageOfNode.Get(nodeArray[i]);
                    object clusterId = clusterIds.Get(nodeArray[i]);
                    HashMap connections = layout.CountPageConnections(page);
                    for (int j = i + 1; j < nodeArray.Length; j++)
                    {
                        Algorithms.Graph page2 = (Algorithms.Graph) pageOfNode.Get(nodeArray[j]);
                        object clusterId2 = clusterIds.Get(nodeArray[j]);
                        if (layout.AreIdsCompatible(clusterId, clusterId2))
                        {
                            int num = connections.ContainsKey(page2)
                                          ? LangSupport.ConvertToInt32((IConvertible) connections[page2])
                                          : 0;
                            // The shared-group bonus is capped at 100, the same cap as the
                            // connection weight.
                            int num2 = layout.GetSharedEdgeWeight(page, page2, 100);
                            if (num > 0 || num2 > 0)
                            {
                                Algorithms.Edge edge = graph.CreateEdge(nodeArray[i], nodeArray[j]);
                                connectionCount.SetInt(edge, num);
                                int num3 = connectorDegree.GetInt(edge.Source) + connectorDegree.GetInt(edge.Target);
                                int weight = MultiPageLayout.ComputeEdgeWeight(num, num3, 100) + num2;
                                SetEdgeWeight(edge, MaximumEdgeWeight - weight);
                            }
                        }
                    }
                }
                return graph;
            }

            /// <summary>
            /// Refreshes the pages of a rejected component. Nearly full pages leave the graph when
            /// removeFullPages is set; the others get their current degree as heap key.
            /// </summary>
            public virtual void UpdateWeights(ConnectorGroup component)
            {
                Algorithms.INodeCursor nodeCursor = component.GetNodes().Nodes();
                while (nodeCursor.Ok)
                {
                    Algorithms.Node node = nodeCursor.Node;
                    LayoutGraph page = (LayoutGraph) pageOfNode.Get(node);
                    if (removeFullPages && layout.IsNearlyFull(page))
                    {
                        RemovePage(node);
                    }
                    else if (nodeHeap.Contains(node))
                    {
                        nodeHeap.ChangeKey(node, node.Degree);
                    }
                    nodeCursor.Next();
                }
            }

            public virtual void SetEdgeWeight(Algorithms.Edge edge, int weight)
            {
                if (edgeHeap.Contains(edge))
                {
                    edgeHeap.ChangeKey(edge, weight);
                    return;
                }
                edgeHeap.Insert(edge, weight);
            }

            /// <summary>
            /// Returns the next group to try, or null once the page graph has no edges. In
            /// degree-based mode the edges used to build the group are removed from graph and heap,
            /// so the same pairing is not proposed again.
            /// </summary>
            public virtual ConnectorGroup ExtractComponent()
            {
                if (pageGraph.EdgeCount == 0)
                {
                    return null;
                }
                if (!layout.degreeBasedMerging)
                {
                    Algorithms.Edge edge = (Algorithms.Edge) edgeHeap.Dequeue();
                    return new ConnectorGroup(layout, edge, pageOfNode);
                }
                // Skips pages that were merged away or have no links left, removing the isolated
                // ones from graph and heap.
                while (!pageGraph.Contains(currentNode) || currentNode.Degree == 0)
                {
                    if (nodeHeap.Contains(currentNode))
                    {
                        pageGraph.RemoveNode(currentNode);
                        nodeHeap.Remove(currentNode);
                    }
                    currentNode = (Algorithms.Node) nodeHeap.Dequeue();
                }
                Algorithms.NodeList nodeList = new Algorithms.NodeList();
                HashSet nodeSet = new HashSet();
                nodeList.Add(currentNode);
                nodeSet.TryAdd(currentNode);
                int num = 1;
                Algorithms.NodeList nodeList2 = new Algorithms.NodeList();
                // Adds neighbours of currentNode in order of edge key until pageLimit pages are
                // collected. If currentNode runs out, growth continues from a page added in this
                // round, and it stops when none is left.
                while (num < pageLimit)
                {
                    Algorithms.IEdgeCursor edgeCursor = GetSortedEdges(currentNode).Edges();
                    while (edgeCursor.Ok)
                    {
                        if (num >= pageLimit)
                        {
                            break;
                        }
                        Algorithms.Edge edge2 = edgeCursor.Edge;
                        // Adds whichever end of the edge is not yet in the group; an edge inside
                        // the group is passed over.
                        if (!nodeSet.Contains(edge2.Source))
                        {
                            num++;
                            nodeList.Add(edge2.Source);
                            nodeSet.TryAdd(edge2.Source);
                            nodeList2.Add(edge2.Source);
                            edgeHeap.Remove(edge2);
                            pageGraph.RemoveEdge(edge2);
                        }
                        else if (!nodeSet.Contains(edge2.Target))
                        {
                            num++;
                            nodeList.Add(edge2.Target);
                            nodeSet.TryAdd(edge2.Target);
                            nodeList2.Add(edge2.Target);
                            edgeHeap.Remove(edge2);
                            pageGraph.RemoveEdge(edge2);
                        }
                        edgeCursor.Next();
                    }
                    if (num < pageLimit)
                    {
                        if (nodeList2.IsEmpty())
                        {
                            break;
                        }
                        currentNode = nodeList2.PopNode();
                    }
                }
                return new ConnectorGroup(layout, nodeList, nodeSet, pageOfNode);
            }

            private Algorithms.EdgeList GetSortedEdges(Algorithms.Node node)
            {
                Algorithms.EdgeList edgeList = new Algorithms.EdgeList(node.GetEdgeCursor());
                edgeList.Sort(new EdgeWeightComparer(this));
                return edgeList;
            }

            /// <summary>
            /// Adds a node for the merged page, whose connector degree comes from ComputeWeight,
            /// and moves or combines the members' external edges onto it, weighting each against
            /// the combined degree. Member nodes are then removed.
            /// </summary>
            public virtual Algorithms.Node MergeComponent(ConnectorGroup component, LayoutGraph mergedPage)
            {
                Algorithms.Node node = pageGraph.CreateNode();
                pageOfNode.Set(node, mergedPage);
                if (layout.strictClusterSeparation)
                {
                    clusterIds.Set(node, layout.GetCommonId(mergedPage));
                }
                int num = component.ComputeWeight(connectorDegree, connectionCount);
                connectorDegree.SetInt(node, num);
                object clusterId = clusterIds.Get(node);
                Algorithms.INodeCursor nodeCursor = component.GetNodes().Nodes();
                while (nodeCursor.Ok)
                {
                    Algorithms.Node node2 = nodeCursor.Node;
                    // The edges are snapshotted, because ChangeEdge moves edges off node2 during
                    // the loop.
                    Algorithms.EdgeList edgeList = new Algorithms.EdgeList(node2.GetEdgeCursor());
                    Algorithms.IEdgeCursor edgeCursor = edgeList.Edges();
                    while (edgeCursor.Ok)
                    {
                        Algorithms.Edge edge = edgeCursor.Edge;
                        Algorithms.Node node3 = edge.Opposite(node2);
                        object clusterId2 = clusterIds.Get(node3);
                        if (!component.ContainsNode(node3) && layout.AreIdsCompatible(clusterId, clusterId2))
                        {
                            Algorithms.Graph graph = (Algorithms.Graph) pageOfNode.Get(node3);
                            Algorithms.Edge edge2 = node.GetEdge(node3);
                            int num2 = connectorDegree.GetInt(node3) + num;
                            // The merged node already links to node3 through an edge moved
                            // earlier, so the connection counts add up. Example: 2 and 1
                            // connections against a combined degree of 7 give ceil(100 * 2 * 3 /
                            // 7) = 86.
                            if (edge2 != null)
                            {
                                int connections = connectionCount.GetInt(edge) + connectionCount.GetInt(edge2);
                                connectionCount.SetInt(edge2, connections);
                                int weight = MultiPageLayout.ComputeEdgeWeight(connections, num2, 100) +
                                            layout.GetSharedEdgeWeight(mergedPage, graph, 100);
                                SetEdgeWeight(edge2, MaximumEdgeWeight - weight);
                            }
                            else
                            {
                                int weight2 = MultiPageLayout.ComputeEdgeWeight(connectionCount.GetInt(edge), num2, 100) +
                                            layout.GetSharedEdgeWeight(mergedPage, graph, 100);
                                SetEdgeWeight(edge, MaximumEdgeWeight - weight2);
                                // Reattaches the edge from node2 to the merged node, so RemovePage
                                // below no longer sees it.
                                pageGraph.ChangeEdge(edge, node3, node);
                            }
                        }
                        edgeCursor.Next();
                    }
                    RemovePage(node2);
                    nodeCursor.Next();
                }
                // The merged page becomes the start of the next extraction.
                currentNode = node;
                return node;
            }

            /// <summary>
            /// Removes a page node's edges from the edge heap and the node from the degree heap,
            /// then removes it from the page graph.
            /// </summary>
            private void RemovePage(Algorithms.Node node)
            {
                Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    edgeHeap.Remove(edgeCursor.Edge);
                    edgeCursor.Next();
                }
                if (layout.degreeBasedMerging && nodeHeap.Contains(node))
                {
                    nodeHeap.Remove(node);
                }
                pageGraph.RemoveNode(node);
            }

            /// <summary>
            /// Reads keys from the heap at compare time, so a sort reflects weights just changed by
            /// SetEdgeWeight.
            /// </summary>
            private sealed class EdgeWeightComparer : IComparer<object>
            {
                private readonly PageMerger merger;

                public EdgeWeightComparer(PageMerger merger)
                {
                    this.merger = merger;
                }

                public int Compare(object edge1, object edge2)
                {
                    int key = merger.edgeHeap.GetKey(edge1);
                    // Edges sort by ascending heap key, so the strongest connection comes first.
                    return Algorithms.Util.Comparers.CompareInts(key, merger.edgeHeap.GetKey(edge2));
                }
            }
        }

        /// <summary>
        /// Marks the nodes in the set as affected for ApplyPartialLayout.
        /// </summary>
        private sealed class PartialSetProvider : Algorithms.Util.DataProviderAdapter
        {
            private readonly HashSet nodes;

            public PartialSetProvider(HashSet nodes)
            {
                this.nodes = nodes;
            }

            public override bool GetBool(object dataHolder)
            {
                return nodes.Contains(dataHolder);
            }
        }

        /// <summary>
        /// Returns each node as its own id.
        /// </summary>
        private sealed class IdentityProvider : Algorithms.Util.DataProviderAdapter
        {
            public override object Get(object dataHolder)
            {
                return dataHolder;
            }
        }

        private sealed class IdentityProviderAlt : Algorithms.Util.DataProviderAdapter
        {
            public override object Get(object dataHolder)
            {
                return dataHolder;
            }
        }

        /// <summary>
        /// Graph copier that keeps the page bookkeeping consistent. Each copy gets a copied info,
        /// plus its id when updateIds is set. Tracked nodes gain their copies, labels keep their
        /// ids, and data-provider values follow the element.
        /// </summary>
        private class LayoutCopyFactory : LayoutGraphCopier
        {
            private bool updateIds;
            private HashSet trackedNodes;
            private readonly MultiPageLayout layout;

            public LayoutCopyFactory(MultiPageLayout layout, bool updateIds) : this(layout, updateIds, null)
            {
            }

            public LayoutCopyFactory(MultiPageLayout layout, bool updateIds, HashSet trackedNodes)
            {
                this.layout = layout;
                this.updateIds = updateIds;
                this.trackedNodes = trackedNodes;
            }

            public override Algorithms.Node CopyNode(Algorithms.Graph targetGraph, Algorithms.Node node)
            {
                Algorithms.Node copy = base.CopyNode(targetGraph, node);
                // The set grows during copying, so callers find both the originals and their
                // copies in it.
                if (trackedNodes != null && trackedNodes.Contains(node))
                {
                    trackedNodes.TryAdd(copy);
                }
                INodeInfo nodeInfo = layout.layoutContext.GetNodeInfo(node);
                layout.layoutContext.SetInfo(copy, new MultiPageNodeInfo(copy, nodeInfo));
                if (updateIds)
                {
                    layout.layoutContext.SetId(copy, nodeInfo.Id);
                }
                MultiPageLayout.CopyDataProviders(node, copy);
                return copy;
            }

            protected override INodeLabelLayout CopyNodeLabelLayout(INodeLabelLayout label)
            {
                INodeLabelLayout copy = base.CopyNodeLabelLayout(label);
                INodeLabelInfo labelInfo = layout.layoutContext.GetNodeLabelInfo(label);
                layout.layoutContext.SetInfo(copy, new NodeLabelInfo(copy, labelInfo));
                return copy;
            }

            protected override IEdgeLabelLayout CopyEdgeLabelLayout(IEdgeLabelLayout label)
            {
                IEdgeLabelLayout copy = base.CopyEdgeLabelLayout(label);
                IEdgeLabelInfo labelInfo = layout.layoutContext.GetEdgeLabelInfo(label);
                layout.layoutContext.SetInfo(copy, new EdgeLabelInfo(copy, labelInfo));
                return copy;
            }

            public override Algorithms.Edge CopyEdge(Algorithms.Graph targetGraph, Algorithms.Node source, Algorithms.Node target, Algorithms.Edge edge)
            {
                Algorithms.Edge copy = base.CopyEdge(targetGraph, source, target, edge);
                IEdgeInfo edgeInfo = layout.layoutContext.GetEdgeInfo(edge);
                layout.layoutContext.SetInfo(copy, new MultiPageEdgeInfo(copy, edgeInfo));
                if (updateIds)
                {
                    layout.layoutContext.SetId(copy, edgeInfo.Id);
                }
                MultiPageLayout.CopyDataProviders(edge, copy);
                return copy;
            }

            /// <summary>
            /// Before copying, installs a CopiedDataProvider on the target for every key of the
            /// source that is not excluded; CopyNode and CopyEdge then carry local values across
            /// element by element.
            /// </summary>
            public override void BeforeCopy(Algorithms.Graph sourceGraph, Algorithms.Graph targetGraph)
            {
                base.BeforeCopy(sourceGraph, targetGraph);
                object[] dataProviderKeys = sourceGraph.DataProviderKeys;
                for (int i = 0; i < dataProviderKeys.Length; i++)
                {
                    object key = dataProviderKeys[i];
                    if (!MultiPageLayout.excludedDataProviderKeys.Contains(key))
                    {
                        Algorithms.IDataProvider dataProvider = sourceGraph.GetDataProvider(key);
                        targetGraph.AddDataProvider(key, new MultiPageLayout.CopiedDataProvider(layout, dataProvider));
                    }
                }
            }
        }
    }

}
