/*
 * Splits a graph into page-sized graphs and packs them together. Each input node not typed XHR.L
 * starts on its own page, with bundle nodes standing for its edges to nodes elsewhere. Pages that
 * do not fit are split again and again through proxy and reference nodes, and pages are then
 * combined, stacked or placed side by side while time remains. All per-element bookkeeping lives
 * in layoutContext: node and edge infos (QHR, ZHR) carry the original id, a partner id linking a
 * connector to its counterpart, a node type and a split depth. LJ runs Initialize, CreatePages,
 * ImprovePages, CompactPages and FinishPages in that order, and the nested PageGroupFinder chooses
 * which pages CombinePages tries together.
 */
namespace A
{
	using System;
	using System.Collections;
	
	public class UNR : ZE
	{
	    /// <summary>
	    /// Gap in layout units kept between two pages that Merge stacks or places side by side, and
	    /// counted in the TryMerge size check.
	    /// </summary>
	    private const double PageSpacing = 50.0;
	    /// <summary>
	    /// A segment whose absolute x and y extents both exceed this value counts as neither
	    /// horizontal nor vertical in IsMostlyStyled.
	    /// </summary>
	    private const double SegmentTolerance = 0.51;
	    /// <summary>
	    /// Style codes passed to IsMostlyStyled. The orthogonal code rejects any sloped segment;
	    /// the octilinear code also accepts segments whose x and y extents differ by at most
	    /// SegmentTolerance.
	    /// </summary>
	    private const sbyte OctilinearStyle = 0;
	    private const sbyte OrthogonalStyle = 1;
	    /// <summary>
	    /// Weights used by PageGroupFinder. ConnectionWeight scales the connection score and
	    /// ClusterWeight caps the shared-cluster score. An edge's queue priority is MaxWeight minus
	    /// their sum, so strongly tied pages get low priorities.
	    /// </summary>
	    private const int ConnectionWeight = 100;
	    private const int ClusterWeight = 100;
	    private const int MaxWeight = 200;
	    /// <summary>
	    /// Data keys that PageCopier.O does not wrap onto copied pages, and whose values R(object,
	    /// object) does not carry from an element to its copy.
	    /// </summary>
	    private readonly static COL nonCopiedDataKeys;
	    /// <summary>
	    /// Page size, where R is the width and L the height, as GetWidth and GetHeight are compared
	    /// against them; the constructor sets 1000 by 1000.
	    /// </summary>
	    private WP pageSize;
	    /// <summary>
	    /// Time budget in DOL.U units. long.MaxValue means unlimited, and RemainingTime then
	    /// returns long.MaxValue instead of subtracting.
	    /// </summary>
	    private long maxDuration;
	    /// <summary>
	    /// Zero turns cluster handling off in PrepareClusters. With 2, AddClusterNodes gives nodes
	    /// of every type a cluster parent; other nonzero values limit that to nodes typed
	    /// default(XHR) or XHR.L.
	    /// </summary>
	    private sbyte clusterMode;
	
	    /// <summary>
	    /// Read only in CreatePages, where true adds a second, pairwise CombinePages pass over the
	    /// parts of a split page.
	    /// </summary>
	    private bool combineInBothDirections;
	
	    /// <summary>
	    /// Bit set read by BundleKey: bit 2 makes bundles direction sensitive, bit 4 separates
	    /// edges of different type, and bit 1 keeps every edge in a bundle of its own.
	    /// </summary>
	    private int edgeBundlingMask;
	    private bool useSeparateLayouter;
	    
	    /// <summary>
	    /// Used by LayoutPage in place of the core layouter only while useSeparateLayouter is true.
	    /// </summary>
	    private RCR separateLayouter;
	    /// <summary>
	    /// Chooses how PageGroupFinder forms groups. True grows groups from the page node with the
	    /// lowest queued degree; false takes the two endpoints of the edge with the lowest
	    /// priority.
	    /// </summary>
	    private bool usePriorityQueue;
	
	    private PER elementFactory;
	    private SHR layoutCallback;
	    /// <summary>
	    /// State of one LJ run. startTime is the base of every HasTime check, pageGraphs holds the
	    /// current pages, and modifiedGraphs holds pages changed since their last full layout,
	    /// which FinishPages lays out again.
	    /// </summary>
	    private long startTime;
	    private KRA pageGraphs;
	    private JCR inputGraph;
	    private MHR layoutContext;
	    /// <summary>
	    /// Maps each page to the set of cluster ids it holds. It is null while cluster handling is
	    /// off, which makes ShareClusters and R(graph, graph, int) report nothing shared.
	    /// </summary>
	    private OOL graphClusters;
	    private COL modifiedGraphs;
	    
	    
	    /// <summary>
	    /// Page bounds cached by GetBounds. Code that changes a page must drop or replace its
	    /// entry, as FitsOnPage, Merge and DisposePage do.
	    /// </summary>
	    private OOL boundsCache;
	    /// <summary>
	    /// clusterParents maps a node id to the id of its group node, or to null; clusterValues
	    /// maps a group id to the value read from HKL.U. Both are null while cluster handling is
	    /// off, and AddClusterNodes, CopyClusterInfo, RemoveClusterNodes and GetNonGroupNodes test
	    /// clusterParents for that.
	    /// </summary>
	    private OOL clusterParents;
	    private OOL clusterValues;
	    /// <summary>
	    /// Public data keys for node cluster ids, node ids, edge ids, edge label ids, node label
	    /// ids and edge types. LJ and SJ require the four id keys to be registered on the input
	    /// graph.
	    /// </summary>
	    public static readonly object OM;
	    public static readonly object KM;
	    public static readonly object CM;
	    public static readonly object GM;
	    public static readonly object FM;
	    public static readonly object DM;
	    
	    /// <summary>
	    /// Assigns the key strings and fills nonCopiedDataKeys with five HKL keys and all six keys
	    /// above, so none of them reaches copied pages through PageCopier.
	    /// </summary>
	    static UNR()
	    {
	        OM = "y.layout.multipage.MultiPageLayouter.NODE_CLUSTER_ID_DPKEY";
	        KM = "y.layout.multipage.MultiPageLayouter.NODE_ID_DPKEY";
	        CM = "y.layout.multipage.MultiPageLayouter.EDGE_ID_DPKEY";
	        GM = "y.layout.multipage.MultiPageLayouter.EDGE_LABEL_ID_DPKEY";
	        FM = "y.layout.multipage.MultiPageLayouter.NODE_LABEL_ID_DPKEY";
	        DM = "y.layout.multipage.MultiPageLayouter.EDGE_TYPE_DPKEY";
	        nonCopiedDataKeys = new COL();
	        nonCopiedDataKeys.K(HKL.S);
	        nonCopiedDataKeys.K(HKL.L);
	        nonCopiedDataKeys.K(HKL.R);
	        nonCopiedDataKeys.K(HKL.U);
	        nonCopiedDataKeys.K(HKL.W);
	        nonCopiedDataKeys.K(OM);
	        nonCopiedDataKeys.K(KM);
	        nonCopiedDataKeys.K(CM);
	        nonCopiedDataKeys.K(GM);
	        nonCopiedDataKeys.K(FM);
	        nonCopiedDataKeys.K(DM);
	    }
	    
	    /// <summary>
	    /// Defaults: a TN separate layouter with ZT false, 1000 by 1000 pages, no time limit,
	    /// cluster mode 2 and priority-queue grouping.
	    /// </summary>
	    public UNR(PLR R) : base(R)
	    {
	        separateLayouter = new TN();
	        ((TN) separateLayouter).ZT = false;
	        pageSize = new WP(1000.0, 1000.0);
	        maxDuration = long.MaxValue;
	        clusterMode = 2;
	        usePriorityQueue = true;
	    }
	    
	    /// <summary>
	    /// Chooses between the separate layouter KV and the core layouter IT in LayoutPage.
	    /// </summary>
	    public virtual bool EV
	    {
	        get
	        {
	            return useSeparateLayouter;
	        }
	        set
	        {
	            useSeparateLayouter = value;
	        }
	    }
	    
	    /// <summary>
	    /// Default factory creator, called by KSR the first time the factory is read.
	    /// </summary>
	    protected virtual PER OSR()
	    {
	        return new BER();
	    }
	    
	    /// <summary>
	    /// Creates the factory on first read through OSR, so a subclass can override OSR and a
	    /// caller can still replace it. The Create... helpers get every new bundle, proxy,
	    /// reference and connector element from it.
	    /// </summary>
	    public virtual PER KSR
	    {
	        get
	        {
	            if (elementFactory == null)
	            {
	                elementFactory = OSR();
	            }
	            return elementFactory;
	        }
	        set
	        {
	            elementFactory = value;
	        }
	    }
	    
	    public virtual SHR CSR
	    {
	        get
	        {
	            return layoutCallback;
	        }
	        set
	        {
	            layoutCallback = value;
	        }
	    }
	    
	    /// <summary>
	    /// The setter casts the value to sbyte before storing it in edgeBundlingMask.
	    /// </summary>
	    public virtual NER GSR
	    {
	        get
	        {
	            return (NER) edgeBundlingMask;
	        }
	        set
	        {
	            edgeBundlingMask = (sbyte) value;
	        }
	    }
	    
	    /// <summary>
	    /// Stored as sbyte; zero turns cluster handling off, as PrepareClusters shows.
	    /// </summary>
	    public virtual HER FSR
	    {
	        get
	        {
	            return (HER) clusterMode;
	        }
	        set
	        {
	            clusterMode = (sbyte) value;
	        }
	    }
	    
	    public virtual long DSR
	    {
	        get
	        {
	            return maxDuration;
	        }
	        set
	        {
	            maxDuration = value;
	        }
	    }
	    
	    public virtual RCR KV
	    {
	        get
	        {
	            return separateLayouter;
	        }
	        set
	        {
	            separateLayouter = value;
	        }
	    }
	    
	
	    /// <summary>
	    /// Resets per-run state. It must run before CreatePages, because the Create... helpers, the
	    /// copiers and PrepareClusters all use the new layoutContext.
	    /// </summary>
	    private void Initialize(JCR graph)
	    {
	        startTime = DOL.U();
	        inputGraph = graph;
	        layoutContext = new MHR(graph, this);
	        modifiedGraphs = new COL();
	        pageGraphs = new KRA();
	        boundsCache = new OOL();
	        OnStart(startTime);
	        PrepareClusters();
	    }
	    
	    /// <summary>
	    /// Spends up to 70% of the remaining time grouping all pages two at a time with a full
	    /// layout, dropping full pages from further grouping. It then spends up to half of what is
	    /// left folding pages of at most 6 nodes into neighbors. Example: with 10000 left the first
	    /// pass gets 7000; if it uses 4000, the second gets 3000.
	    /// </summary>
	    private void ImprovePages()
	    {
	        if (HasTime())
	        {
	            CombinePages(pageGraphs, DOL.S(RemainingTime() * 0.7), false, true, 2);
	        }
	        if (HasTime())
	        {
	            MergeSparsePages(6, DOL.S(RemainingTime() * 0.5));
	        }
	    }
	    
	    /// <summary>
	    /// Each step is skipped once the overall time is used up, and RerouteConnectors gets only
	    /// what is still left.
	    /// </summary>
	    private void CompactPages()
	    {
	        if (HasTime())
	        {
	            MergeNeighborPages(true, pageGraphs);
	        }
	        if (HasTime())
	        {
	            MergeSmallPages(pageGraphs);
	        }
	        if (HasTime())
	        {
	            RerouteConnectors(pageGraphs, RemainingTime());
	        }
	    }
	    
	    /// <summary>
	    /// Creates one bundle edge for an original edge. The new edge keeps the original edge id,
	    /// is registered as its own id, and towardsNode tells the factory whether the original edge
	    /// pointed at the page node.
	    /// </summary>
	    private OXR CreateBundleEdge(JCR graph, VAR source, VAR target, OXR edge, bool towardsNode)
	    {
	        layoutContext.WR(graph);
	        object edgeId = layoutContext.G(edge).M;
	        OXR bundleEdge = KSR.V(layoutContext, source, target, edgeId, towardsNode);
	        layoutContext.KR(bundleEdge, new UNR.ZHR(bundleEdge, bundleEdge, edgeId, layoutContext));
	        layoutContext.MR(bundleEdge, bundleEdge);
	        return bundleEdge;
	    }
	    
	    private VAR CreateBundleNode(JCR graph, YXR edges, VAR node)
	    {
	        layoutContext.WR(graph);
	        object nodeId = layoutContext.JR(node);
	        VAR bundleNode = KSR.W(layoutContext, GetEdgeIds(edges), nodeId);
	        UNR.BundleKey key = new UNR.BundleKey(this, edges.QA());
	        layoutContext.KR(bundleNode, new UNR.QHR(bundleNode, bundleNode, key, nodeId, layoutContext));
	        layoutContext.MR(bundleNode, bundleNode);
	        return bundleNode;
	    }
	    
	    /// <summary>
	    /// Ids of the edges in a bundle, in list order, handed to the factory for the bundle node.
	    /// </summary>
	    private FXR GetEdgeIds(YXR edges)
	    {
	        FXR ids = new FXR();
	        PXR cursor = edges.ZA();
	        while (cursor.Q)
	        {
	            RHR info = layoutContext.G(cursor.UR);
	            ids.K(info.M);
	            cursor.P();
	        }
	        return ids;
	    }
	    
	    /// <summary>
	    /// Creates a proxy of type 2. Its represented id is the node's own M when the node is not
	    /// of type default(XHR), otherwise its original id F. The proxy starts with no partner;
	    /// CreateProxyReferenceNode sets one.
	    /// </summary>
	    private VAR CreateProxyNode(JCR graph, VAR node)
	    {
	        layoutContext.WR(graph);
	        UNR.QHR info = (UNR.QHR) layoutContext.K(node);
	        VAR proxy = KSR.I(layoutContext, info.M);
	        object originalId;
	        if (info.G != default(XHR))
	        {
	            originalId = info.M;
	        }
	        else
	        {
	            originalId = info.F;
	        }
	        UNR.QHR proxyInfo = new UNR.QHR(proxy, proxy, null, originalId, (sbyte) 2, layoutContext);
	        layoutContext.KR(proxy, proxyInfo);
	        layoutContext.MR(proxy, proxy);
	        return proxy;
	    }
	    
	    /// <summary>
	    /// Creates a 30 by 30 node for a group directly on the graph, not through the factory. It
	    /// represents the group's id, so AddClusterNodes can look up that group's own parent.
	    /// </summary>
	    private VAR CreateClusterNode(JCR graph, VAR node)
	    {
	        VAR clusterNode = graph.KR();
	        graph.WS(clusterNode, 30.0, 30.0);
	        object nodeId = layoutContext.JR(node);
	        layoutContext.KR(clusterNode, new UNR.QHR(clusterNode, clusterNode, nodeId, layoutContext));
	        layoutContext.MR(clusterNode, clusterNode);
	        return clusterNode;
	    }
	    
	    /// <summary>
	    /// Links source to target with an edge info of type 2 that has no linked id.
	    /// </summary>
	    private OXR CreateProxyReferenceEdge(JCR graph, VAR source, VAR target, VAR node)
	    {
	        layoutContext.WR(graph);
	        object nodeId = layoutContext.JR(node);
	        OXR edge = KSR.J(layoutContext, source, target, nodeId);
	        layoutContext.KR(edge, new UNR.ZHR(edge, edge, (sbyte) 2, layoutContext));
	        layoutContext.MR(edge, edge);
	        return edge;
	    }
	    
	    /// <summary>
	    /// Creates the replacement for edge between source and target; the ZHR copy constructor
	    /// carries over the edge's id, type and linked id.
	    /// </summary>
	    private OXR CreateConnectorEdge(JCR graph, VAR source, VAR target, OXR edge, VAR node)
	    {
	        layoutContext.WR(graph);
	        RHR info = layoutContext.G(edge);
	        object nodeId = layoutContext.JR(node);
	        OXR connectorEdge = KSR.T(layoutContext, source, target, info.M, nodeId);
	        layoutContext.KR(connectorEdge, new UNR.ZHR(connectorEdge, info));
	        layoutContext.MR(connectorEdge, connectorEdge);
	        return connectorEdge;
	    }
	    
	    /// <summary>
	    /// Creates a node of type 3 whose partner id is node's id, then sets node's partner to the
	    /// new node, so the two point at each other.
	    /// </summary>
	    private VAR CreateProxyReferenceNode(JCR graph, VAR node)
	    {
	        layoutContext.WR(graph);
	        object nodeId = layoutContext.JR(node);
	        VAR reference = KSR.M(layoutContext, nodeId);
	        layoutContext.KR(reference, new UNR.QHR(reference, reference, nodeId, (sbyte) 3, layoutContext));
	        layoutContext.MR(reference, reference);
	        UNR.QHR info = (UNR.QHR) layoutContext.K(node);
	        info.S = reference;
	        return reference;
	    }
	    
	
	    /// <summary>
	    /// Copies each label of edge R onto edge L, taking over the four label fields. Each copy
	    /// gets a FHR with the source label's id when the source label has an info. Returns at once
	    /// when R has no labels.
	    /// </summary>
	    internal static void R(OXR R, OXR L, MHR S)
	    {
	        YGR[] labels = ((JCR) R.D).FL(R);
	        if (labels == null)
	        {
	            return;
	        }
	        if (labels.Length == 0)
	        {
	            return;
	        }
	        int i = 0;
	        while (i < labels.Length)
	        {
	            PGR copy = new PGR();
	            copy.M = labels[i].M;
	            copy.I = labels[i].I;
	            copy.O = labels[i].V;
	            copy.T = labels[i].T;
	            AHR info = S.D(labels[i]);
	            if (info != null)
	            {
	                S.KR(copy, new UNR.FHR(copy, info));
	            }
	            S.H(copy, L);
	            i++;
	        }
	    }
	    
	    /// <summary>
	    /// Runs LJ and passes the result to the callback when one is set.
	    /// </summary>
	    override public void AJ(JCR R)
	    {
	        VHR result = LJ(R);
	        SHR callback = CSR;
	        if (callback != null)
	        {
	            callback.R(result);
	        }
	    }
	    
	    /// <summary>
	    /// Throws ArgumentException when one of the four id keys is missing, and returns an empty
	    /// VHR when R.SA holds. While it runs, a group provider under HKL.S is replaced by flags
	    /// from EKL.F for every node and put back after the result is built. The page steps must
	    /// keep their order, since each works on the pages the one before left.
	    /// </summary>
	    public virtual VHR LJ(JCR R)
	    {
	        if (R.IR(KM) == null)
	        {
	            throw new System.ArgumentException("DataProvider NODE_ID_DPKEY is not registered!");
	        }
	        if (R.IR(CM) == null)
	        {
	            throw new System.ArgumentException("DataProvider EDGE_ID_DPKEY is not registered!");
	        }
	        if (R.IR(FM) == null)
	        {
	            throw new System.ArgumentException("DataProvider NODE_LABEL_ID_DPKEY is not registered!");
	        }
	        if (R.IR(GM) == null)
	        {
	            throw new System.ArgumentException("DataProvider EDGE_LABEL_ID_DPKEY is not registered!");
	        }
	        if (R.SA)
	        {
	            return new VHR();
	        }
	        BXR groupProvider = R.IR(HKL.S);
	        if (groupProvider != null)
	        {
	            KRR groupFlags = UZL.S();
	            EKL hierarchy = new EKL(R);
	            IRR nodes = R.CA();
	            while (nodes.Q)
	            {
	                VAR node = nodes.IR;
	                groupFlags.Z(node, hierarchy.F(node));
	                nodes.P();
	            }
	            hierarchy.H();
	            R.WL(HKL.S, groupFlags);
	        }
	        Initialize(R);
	        CreatePages();
	        ImprovePages();
	        CompactPages();
	        FinishPages();
	        // Clearing these fields releases the pages and context from this instance; the next LJ
	        // call rebuilds them in Initialize.
	        VHR result = new VHR(pageGraphs, (LHR) layoutContext);
	        pageGraphs = null;
	        layoutContext = null;
	        if (groupProvider != null)
	        {
	            R.WL(HKL.S, groupProvider);
	        }
	        return result;
	    }
	    
	
	    /// <summary>
	    /// Produces the final page list, and each node's page index W is its page's position in it.
	    /// Pages that were not modified are kept as they are. A modified page is copied without ids
	    /// and laid out again, and the copy is kept only if it still fits; ids are then pointed at
	    /// the copies. The cluster and bounds state is dropped at the end, so no page helper may
	    /// run afterwards.
	    /// </summary>
	    private void FinishPages()
	    {
	        KRA finished = new KRA();
	        for (int i = 0; i < pageGraphs.Count; ++i)
	        {
	            JCR page = (JCR) pageGraphs.UA(i);
	            if (!modifiedGraphs.Contains(page))
	            {
	                finished.K(page);
	                IRR nodes = page.CA();
	                while (nodes.Q)
	                {
	                    UNR.QHR info = (UNR.QHR) layoutContext.K(nodes.IR);
	                    info.W = i;
	                    nodes.P();
	                }
	            }
	            else
	            {
	                // CopyGraph registers no ids, so the copy is registered below only once it is
	                // accepted; a rejected copy leaves the ids on the original page.
	                JCR copy = CopyGraph(page);
	                CopyClusterInfo(page, copy);
	                LayoutPage(copy);
	                if (FitsOnPage(copy))
	                {
	                    finished.K(copy);
	                    IRR copyNodes = copy.CA();
	                    while (copyNodes.Q)
	                    {
	                        UNR.QHR info = (UNR.QHR) layoutContext.K(copyNodes.IR);
	                        // Registers the copy under its original id F, so later lookups by id
	                        // find the node on the finished page.
	                        layoutContext.MR(info.L, info.F);
	                        info.W = i;
	                        copyNodes.P();
	                    }
	                    PXR copyEdges = copy.GA();
	                    while (copyEdges.Q)
	                    {
	                        UNR.ZHR edgeInfo = (UNR.ZHR) layoutContext.G(copyEdges.UR);
	                        layoutContext.MR(edgeInfo.R, edgeInfo.M);
	                        copyEdges.P();
	                    }
	                }
	                else
	                {
	                    finished.K(page);
	                    IRR pageNodes = page.CA();
	                    while (pageNodes.Q)
	                    {
	                        UNR.QHR info = (UNR.QHR) layoutContext.K(pageNodes.IR);
	                        info.W = i;
	                        pageNodes.P();
	                    }
	                }
	            }
	        }
	        pageGraphs = finished;
	        graphClusters = null;
	        modifiedGraphs = null;
	        boundsCache = null;
	        clusterParents = null;
	        clusterValues = null;
	    }
	    
	    /// <summary>
	    /// Removes group nodes that have no children; it does nothing when EKL.RR reports no
	    /// grouping on the graph. It runs after ZSR has deleted connector nodes from a page.
	    /// </summary>
	    private void RemoveEmptyGroupNodes(JCR graph)
	    {
	        if (EKL.RR(graph))
	        {
	            EKL hierarchy = new EKL(graph);
	            IRR nodes = graph.CA();
	            while (nodes.Q)
	            {
	                VAR node = nodes.IR;
	                if (hierarchy.G(node) && hierarchy.O(node).P)
	                {
	                    graph.FR(node);
	                }
	                nodes.P();
	            }
	            hierarchy.H();
	        }
	    }
	    
	    /// <summary>
	    /// Within the given time, finds XHR.W nodes whose partners are on the same page and lets
	    /// ZSR replace each such pair with direct edges. marks stores page index plus one for every
	    /// connector visited, so the default 0 means not visited. On page 0 a visited connector
	    /// gets mark 1, and its partner, met later on the same page, sees that mark. The node list
	    /// is copied first because ZSR deletes nodes.
	    /// </summary>
	    private void RerouteConnectors(KRA pages, long duration)
	    {
	        long start = DOL.U();
	        KRR marks = UZL.S();
	        for (int i = 0; i < pages.Count; i++)
	        {
	            JCR page = (JCR) pages.UA(i);
	            bool changed = false;
	            IRR nodes = new TAR(page.CA()).EA();
	            while (nodes.Q)
	            {
	                VAR node = nodes.IR;
	                UNR.QHR info = (UNR.QHR) layoutContext.K(node);
	                if (info.G == XHR.W)
	                {
	                    VAR partner = layoutContext.IR(info.S);
	                    if (marks.F(partner) == i + 1)
	                    {
	                        layoutContext.WR(page);
	                        bool routed = ZSR(partner, node, GetLinkedEdgeIds(node), layoutContext);
	                        if (routed)
	                        {
	                            modifiedGraphs.K(page);
	                            changed = true;
	                        }
	                    }
	                    marks.P(node, i + 1);
	                    // Time is checked after each connector; a changed page still loses its
	                    // empty group nodes before the method returns.
	                    if (!HasTime(start, duration))
	                    {
	                        if (changed)
	                        {
	                            RemoveEmptyGroupNodes(page);
	                        }
	                        return;
	                    }
	                }
	                nodes.P();
	            }
	            if (changed)
	            {
	                RemoveEmptyGroupNodes(page);
	            }
	        }
	    }
	    
	    private FXR GetLinkedEdgeIds(VAR node)
	    {
	        FXR ids = new FXR();
	        PXR edges = node.DR();
	        while (edges.Q)
	        {
	            UNR.ZHR info = (UNR.ZHR) layoutContext.G(edges.UR);
	            ids.K(info.S);
	            edges.P();
	        }
	        return ids;
	    }
	    
	    /// <summary>
	    /// Replaces the connector pair R and L with direct edges taken from U's graph. It centers a
	    /// page-sized area on the bounds of everything except the new edges and lets PSR route the
	    /// new edges inside it. It reports true in every case.
	    /// </summary>
	    protected virtual bool ZSR(VAR R, VAR L, FXR S, MHR U)
	    {
	        JCR graph = U.SR;
	        YXR edges = ReplaceConnectorPair(R, L, graph, true);
	        COL edgeSet = new COL((DRA) edges);
	        ZP bounds = CalculateBounds(graph, null, new UNR.ExcludedEdgesProvider(edgeSet));
	        IP center = new IP(bounds.WR, bounds.MR);
	        // Example: bounds centered at (400, 300) with 1000 by 1000 pages give an area starting
	        // at (-100, -200), sized 1000 by 1000.
	        OP area = new OP(center.R - pageSize.R * 0.5, center.L - pageSize.L * 0.5, pageSize.R, pageSize.L);
	        BXR selection = new UNR.SelectedEdgesProvider(edgeSet);
	        layoutContext.WR(graph);
	        PSR(graph, selection, area);
	        return true;
	    }
	    
	    /// <summary>
	    /// Counts nodes not typed XHR.L and stops once more than 3 are seen. Up to 2 such nodes, or
	    /// exactly 3 with at least one typed XHR.U, fit without measuring. Otherwise bounds
	    /// including edges are measured and cached, and the page fits when its width and height are
	    /// within the page size; 1200 by 400 does not fit 1000 by 1000. The old cache entry is
	    /// dropped first, so a page that was laid out again is not judged by stale bounds.
	    /// </summary>
	    private bool FitsOnPage(JCR graph)
	    {
	        int nodeCount = 0;
	        int proxyCount = 0;
	        IRR nodes = graph.CA();
	        while (nodes.Q && nodeCount <= 3)
	        {
	            UHR info = layoutContext.K(nodes.IR);
	            if (info.G != XHR.L)
	            {
	                nodeCount++;
	                if (info.G == XHR.U)
	                {
	                    proxyCount++;
	                }
	            }
	            nodes.P();
	        }
	        boundsCache.F(graph);
	        if (nodeCount <= 2)
	        {
	            return true;
	        }
	        if (nodeCount == 3 && proxyCount > 0)
	        {
	            return true;
	        }
	        ZP bounds = RZR.UR(graph, graph.CA(), graph.GA(), true);
	        boundsCache.G(graph, bounds);
	        if (bounds.H <= pageSize.R)
	        {
	            return bounds.XR <= pageSize.L;
	        }
	        return false;
	    }
	    
	    /// <summary>
	    /// Runs four passes: stacking, then side by side, first only when the smaller of the other
	    /// dimension is at least 80% of the larger, then at any ratio. Only pages below 80% of the
	    /// page size in the merge direction take part.
	    /// </summary>
	    private void MergeSmallPages(KRA pages)
	    {
	        MergePages(false, 0.8, 0.8, pages);
	        MergePages(true, 0.8, 0.8, pages);
	        MergePages(false, 0.8, 0.0, pages);
	        MergePages(true, 0.8, 0.0, pages);
	    }
	    
	    /// <summary>
	    /// Like the relaxed passes of MergeSmallPages, but each page is only tried against pages
	    /// reached through its partner links, or only through XHR.W nodes when onlyConnected is
	    /// true.
	    /// </summary>
	    private void MergeNeighborPages(bool onlyConnected, KRA pages)
	    {
	        MergeNeighbors(false, 0.8, 0.0, onlyConnected, pages);
	        MergeNeighbors(true, 0.8, 0.0, onlyConnected, pages);
	    }
	    
	    /// <summary>
	    /// Each successful merge restarts the scan with a new candidate list, since the merged page
	    /// and the disposed pages change which pages are small. The loop ends when a full scan
	    /// merges nothing.
	    /// </summary>
	    private void MergeNeighbors(bool horizontal, double maxRatio, double minRatio, bool onlyConnected, KRA pages)
	    {
	        KRA candidates = SelectSmallPages(horizontal, maxRatio, pages);
	        COL candidateSet = new COL((DRA) candidates);
	        bool changed = true;
	        while (changed && !candidates.P)
	        {
	            changed = false;
	            for (int i = 0; !changed && i < candidates.Count - 1; ++i)
	            {
	                JCR page = (JCR) candidates.UA(i);
	                KRA neighbors = GetNeighborPages(page, horizontal, candidateSet, onlyConnected);
	                for (int j = 0; !changed && j < neighbors.Count; j++)
	                {
	                    JCR neighbor = (JCR) neighbors.UA(j);
	                    JCR merged = TryMerge(page, neighbor, horizontal, minRatio);
	                    if (merged != null)
	                    {
	                        DisposePage(page, pages);
	                        DisposePage(neighbor, pages);
	                        pages.K(merged);
	                        modifiedGraphs.K(merged);
	                        changed = true;
	                    }
	                }
	            }
	            candidates = SelectSmallPages(horizontal, maxRatio, pages);
	            candidateSet = new COL((DRA) candidates);
	        }
	    }
	    
	    /// <summary>
	    /// Clears the context infos of the page's nodes, node labels, edges and edge labels. It
	    /// then removes the page from pages when given, from modifiedGraphs, the bounds cache and
	    /// graphClusters, and calls UA on it. Callers must read everything they need from the page
	    /// first.
	    /// </summary>
	    private void DisposePage(JCR page, KRA pages)
	    {
	        IRR nodes = page.CA();
	        while (nodes.Q)
	        {
	            VAR node = nodes.IR;
	            layoutContext.KR(nodes.IR, (UHR) null);
	            IGR[] nodeLabels = page.GL(node);
	            for (int i = 0; i < nodeLabels.Length; i++)
	            {
	                layoutContext.KR(nodeLabels[i], (WHR) null);
	            }
	            nodes.P();
	        }
	        PXR edges = page.GA();
	        while (edges.Q)
	        {
	            OXR edge = edges.UR;
	            layoutContext.KR(edge, (RHR) null);
	            YGR[] edgeLabels = page.FL(edge);
	            for (int i = 0; i < edgeLabels.Length; i++)
	            {
	                layoutContext.KR(edgeLabels[i], (AHR) null);
	            }
	            edges.P();
	        }
	        if (pages != null)
	        {
	            pages.Remove(page);
	        }
	        modifiedGraphs.Remove(page);
	        boundsCache.F(page);
	        if (graphClusters != null)
	        {
	            graphClusters.F(page);
	        }
	        page.UA();
	    }
	    
	    /// <summary>
	    /// Tries each pair of small pages in candidate order. After every merge it starts over with
	    /// a fresh candidate list, because both merged pages have been disposed.
	    /// </summary>
	    private void MergePages(bool horizontal, double maxRatio, double minRatio, KRA pages)
	    {
	        KRA candidates = SelectSmallPages(horizontal, maxRatio, pages);
	        bool changed = true;
	        while (changed && !candidates.P)
	        {
	            changed = false;
	            for (int i = 0; !changed && i < candidates.Count - 1; ++i)
	            {
	                JCR page = (JCR) candidates.UA(i);
	                for (int j = i + 1; !changed && j < candidates.Count; j++)
	                {
	                    JCR other = (JCR) candidates.UA(j);
	                    JCR merged = TryMerge(page, other, horizontal, minRatio);
	                    if (merged != null)
	                    {
	                        DisposePage(page, pages);
	                        DisposePage(other, pages);
	                        pages.K(merged);
	                        modifiedGraphs.K(merged);
	                        changed = true;
	                    }
	                }
	            }
	            candidates = SelectSmallPages(horizontal, maxRatio, pages);
	        }
	    }
	    
	    /// <summary>
	    /// Returns the merged page or null. Stacking needs h1 + h2 + 50 within the page height,
	    /// side by side needs w1 + w2 + 50 within the page width, and the smaller-to-larger ratio
	    /// of the other dimension must reach minRatio. Example: heights 400 and 500 give 950, which
	    /// fits 1000; widths 600 and 800 give 0.75, rejected at minRatio 0.8 and accepted at 0.
	    /// </summary>
	    private JCR TryMerge(JCR first, JCR second, bool horizontal, double minRatio)
	    {
	        if (!horizontal)
	        {
	            double height = GetHeight(first) + GetHeight(second) + PageSpacing;
	            if (height <= pageSize.L)
	            {
	                double ratio;
	                if (GetWidth(first) < GetWidth(second))
	                {
	                    ratio = GetWidth(first) / GetWidth(second);
	                }
	                else
	                {
	                    ratio = GetWidth(second) / GetWidth(first);
	                }
	                if (ratio >= minRatio)
	                {
	                    return Merge(first, second, horizontal);
	                }
	            }
	        }
	        else
	        {
	            double width = GetWidth(first) + GetWidth(second) + PageSpacing;
	            if (width <= pageSize.R)
	            {
	                double ratio;
	                if (GetHeight(first) < GetHeight(second))
	                {
	                    ratio = GetHeight(first) / GetHeight(second);
	                }
	                else
	                {
	                    ratio = GetHeight(second) / GetHeight(first);
	                }
	                if (ratio >= minRatio)
	                {
	                    return Merge(first, second, horizontal);
	                }
	            }
	        }
	        return null;
	    }
	    
	    
	    /// <summary>
	    /// Builds a new page holding both pages. First is moved so its bounds start at the origin
	    /// and is copied; second is moved to begin PageSpacing past first and is copied. The moves
	    /// change the coordinates of the source pages, which callers dispose afterwards. The bounds
	    /// are rounded up and cached, so the merged page is not measured again. Example: stacking a
	    /// first page 400.3 high puts second at y 451.
	    /// </summary>
	    private JCR Merge(JCR first, JCR second, bool horizontal)
	    {
	        JCR merged = new TCR();
	        IXR copier = new IXR(new UNR.PageCopier(this, true));
	        IP firstOrigin = GetLocation(first);
	        RZR.SR(first, first.CA(), -firstOrigin.R, -firstOrigin.L);
	        copier.V(first, merged);
	        IP secondOrigin = GetLocation(second);
	        IP offset;
	        QP bounds;
	        if (!horizontal)
	        {
	            offset = new IP(0.0, System.Math.Ceiling(GetHeight(first) + PageSpacing));
	            bounds = new QP(0, 0, DOL.R(System.Math.Ceiling(System.Math.Max(GetWidth(first), GetWidth(second)))), DOL.R(System.Math.Ceiling(GetHeight(first) + GetHeight(second) + PageSpacing)));
	        }
	        else
	        {
	            offset = new IP(System.Math.Ceiling(GetWidth(first) + PageSpacing), 0.0);
	            bounds = new QP(0, 0, DOL.R(System.Math.Ceiling(GetWidth(first) + GetWidth(second) + PageSpacing)), DOL.R(System.Math.Ceiling(System.Math.Max(GetHeight(first), GetHeight(second)))));
	        }
	        RZR.SR(second, second.CA(), offset.R - secondOrigin.R, offset.L - secondOrigin.L);
	        copier.V(second, merged);
	        CopyClusterInfo(merged, first, second);
	        boundsCache.G(merged, bounds);
	        return merged;
	    }
	
	
	
	    /// <summary>
	    /// Reads bounds from the cache, or measures nodes and edges and stores the result.
	    /// </summary>
	    private ZP GetBounds(JCR graph)
	    {
	        ZP bounds = (ZP) boundsCache.K(graph);
	        if (bounds == null)
	        {
	            bounds = RZR.UR(graph, graph.CA(), graph.GA(), true);
	            boundsCache.G(graph, bounds);
	        }
	        return bounds;
	    }
	    
	    /// <summary>
	    /// Top-left corner of the cached bounds; Merge uses it to move a page to the origin.
	    /// </summary>
	    private IP GetLocation(JCR graph)
	    {
	        ZP bounds = GetBounds(graph);
	        return new IP(bounds.Q, bounds.P);
	    }
	    
	
	    private double GetWidth(JCR graph)
	    {
	        return GetBounds(graph).H;
	    }
	    
	    private double GetHeight(JCR graph)
	    {
	        return GetBounds(graph).XR;
	    }
	    
	    /// <summary>
	    /// Keeps pages whose extent in the merge direction is below maxRatio of the page size, and
	    /// sorts them with SizeComparer. With 1000 wide pages and 0.8, a page 790 wide is a
	    /// candidate for side-by-side merging and one 800 wide is not.
	    /// </summary>
	    private KRA SelectSmallPages(bool horizontal, double maxRatio, KRA pages)
	    {
	        KRA result = new KRA();
	        for (int i = 0; i < pages.Count; ++i)
	        {
	            JCR page = (JCR) pages.UA(i);
	            if (horizontal)
	            {
	                if (GetWidth(page) / pageSize.R < maxRatio)
	                {
	                    result.K(page);
	                }
	            }
	            else
	            {
	                if (GetHeight(page) / pageSize.L < maxRatio)
	                {
	                    result.K(page);
	                }
	            }
	        }
	        WOL.R((DXR) result, new UNR.SizeComparer(this, horizontal));
	        return result;
	    }
	    
	    /// <summary>
	    /// Collects, without duplicates, the candidate pages other than page that hold the partner
	    /// of one of page's nodes; with onlyConnectors only XHR.W nodes count. The result is sorted
	    /// the same way as in SelectSmallPages.
	    /// </summary>
	    private KRA GetNeighborPages(JCR page, bool horizontal, COL candidates, bool onlyConnectors)
	    {
	        COL seen = new COL();
	        KRA result = new KRA();
	        IRR nodes = page.CA();
	        while (nodes.Q)
	        {
	            VAR node = nodes.IR;
	            UNR.QHR info = (UNR.QHR) layoutContext.K(node);
	            VAR partner = layoutContext.IR(info.S);
	            if (partner != null)
	            {
	                if (!onlyConnectors || info.G == XHR.W)
	                {
	                    zaldaNia.jalsaTro.Algorithms.Graph partnerGraph = partner.D;
	                    if (partnerGraph != page)
	                    {
	                        if (candidates.Contains(partnerGraph))
	                        {
	                            if (!seen.Contains(partnerGraph))
	                            {
	                                result.K(partnerGraph);
	                                seen.K(partnerGraph);
	                            }
	                        }
	                    }
	                }
	            }
	            nodes.P();
	        }
	        WOL.R((DXR) result, new UNR.NeighborSizeComparer(this, horizontal));
	        return result;
	    }
	    
	
	    /// <summary>
	    /// Builds the first pages. Each input node not typed XHR.L gets a page copied from it,
	    /// bundle nodes for its outside edges, cluster nodes and a layout. A page that fits goes to
	    /// pageGraphs, or into a per-cluster list when its node has a cluster key J. A page that
	    /// does not fit is split into parts, which are combined and added directly. LinkProxies
	    /// then pairs connectors across all pages, and each cluster list gets its own combine,
	    /// merge and reroute passes before it joins pageGraphs.
	    /// </summary>
	    private void CreatePages()
	    {
	        FXR clusterIds = new FXR();
	        OOL clusterPages = new OOL();
	        IXR copier = new IXR(new UNR.PageCopier(this, true));
	        KRA pages = new KRA();
	        IRR nodes = inputGraph.CA();
	        while (nodes.Q)
	        {
	            VAR node = nodes.IR;
	            UNR.QHR info = (UNR.QHR) layoutContext.K(node);
	            if (info.G != XHR.L)
	            {
	                JCR component = CopyComponent(node, copier);
	                BundleEdges(component);
	                AddClusterNodes(component);
	                LayoutPage(component);
	                if (FitsOnPage(component))
	                {
	                    if (info.J == null)
	                    {
	                        pageGraphs.K(component);
	                    }
	                    else
	                    {
	                        if (!clusterPages.O(info.J))
	                        {
	                            clusterPages.G(info.J, new KRA());
	                            clusterIds.K(info.J);
	                        }
	                        ((KRA) clusterPages.K(info.J)).K(component);
	                    }
	                    pages.K(component);
	                }
	                else
	                {
	                    VAR original = layoutContext.IR(info.F);
	                    UNR.QHR originalInfo = (UNR.QHR) layoutContext.K(original);
	                    // The split node gets depth 0; proxies made from it in SplitRecursively
	                    // get larger depths, so Combine keeps it over them.
	                    originalInfo.V = 0;
	                    // Moves every other node into a new page reached through a proxy, and
	                    // SplitByProxy splits that page further. The node's own page keeps the
	                    // node and its reference, is laid out again and is split by
	                    // SplitRecursively.
	                    VAR start = SplitAtNode(component, original);
	                    KRA parts = new KRA();
	                    parts.G(SplitByProxy((JCR) start.D, original, layoutContext.JR(start)));
	                    AddClusterNodes(component);
	                    LayoutPage(component);
	                    parts.G(SplitRecursively(component, info.F));
	                    // For a node with a cluster key, the page still holding the original node
	                    // goes into the cluster list instead of parts, and pages records it for
	                    // LinkProxies.
	                    if (info.J != null)
	                    {
	                        JCR originalPage = (JCR) layoutContext.IR(info.F).D;
	                        pages.K(originalPage);
	                        parts.Remove(originalPage);
	                        if (!clusterPages.O(info.J))
	                        {
	                            clusterPages.G(info.J, new KRA());
	                            clusterIds.K(info.J);
	                        }
	                        ((KRA) clusterPages.K(info.J)).K(originalPage);
	                    }
	                    // Parts are combined two at a time with a full layout, and again pairwise
	                    // with incremental layout when combineInBothDirections is set.
	                    if (HasTime())
	                    {
	                        CombinePages(parts, long.MaxValue, false, false, 2);
	                    }
	                    if (combineInBothDirections)
	                    {
	                        if (HasTime())
	                        {
	                            CombinePages(parts, long.MaxValue, true, false, 2);
	                        }
	                    }
	                    pageGraphs.G(parts);
	                    pages.G(parts);
	                }
	            }
	            nodes.P();
	        }
	        // Must run after all pages exist, because a connector's counterpart can sit on a page
	        // created later.
	        LinkProxies(pages);
	        QE ids = clusterIds.YR();
	        while (ids.J)
	        {
	            // Cluster pages are combined in fours, then in twos, then pairwise, then merged
	            // with neighbors, merged by size and rerouted, each step with the time left.
	            KRA clusterList = (KRA) clusterPages.K(ids.T());
	            CombinePages(clusterList, RemainingTime(), false, false, 4);
	            CombinePages(clusterList, RemainingTime(), false, false, 2);
	            CombinePages(clusterList, RemainingTime(), true, false, 2);
	            
	            MergeNeighborPages(false, clusterList);
	            
	            MergeSmallPages(clusterList);
	            
	            RerouteConnectors(clusterList, RemainingTime());
	            
	            pageGraphs.G(clusterList);
	        }
	    }
	    
	    /// <summary>
	    /// Splits nodes into two lists in alternating order, nodes with JR above 0 first, so
	    /// connected nodes are spread evenly. The counter starts at 1, so the first node goes to
	    /// the second list: connected a, b, c and unconnected d give {b, d} and {a, c}.
	    /// </summary>
	    private TAR[] SplitAlternating(TAR nodes)
	    {
	        TAR[] halves = new TAR[2];
	        halves[0] = new TAR();
	        halves[1] = new TAR();
	        TAR connected = new TAR();
	        TAR unconnected = new TAR();
	        IRR cursor = nodes.EA();
	        while (cursor.Q)
	        {
	            VAR node = cursor.IR;
	            if (node.JR > 0)
	            {
	                connected.K(node);
	            }
	            else
	            {
	                unconnected.K(node);
	            }
	            cursor.P();
	        }
	        int index = 1;
	        IRR connectedCursor = connected.EA();
	        while (connectedCursor.Q)
	        {
	            halves[index % 2].K(connectedCursor.IR);
	            connectedCursor.P();
	            index++;
	        }
	        IRR unconnectedCursor = unconnected.EA();
	        while (unconnectedCursor.Q)
	        {
	            halves[index % 2].K(unconnectedCursor.IR);
	            unconnectedCursor.P();
	            index++;
	        }
	        return halves;
	    }
	    
	    /// <summary>
	    /// Moves all nodes except node to a new page. A proxy of node is created with a reference
	    /// node in graph, and every edge at another node gets a connector edge from the proxy. The
	    /// other nodes and the proxy are copied with ids, laid out and removed from graph, which
	    /// keeps node, the reference and the reference edge. Returns the node registered under the
	    /// proxy's id, its copy on the new page after the copy with ids.
	    /// </summary>
	    private VAR SplitAtNode(JCR graph, VAR node)
	    {
	        // Cluster nodes are removed first so they are not copied; AddClusterNodes rebuilds
	        // them for the new page.
	        RemoveClusterNodes(graph);
	        TAR others = new TAR();
	        IRR nodes = graph.CA();
	        while (nodes.Q)
	        {
	            VAR other = nodes.IR;
	            if (other != node)
	            {
	                others.K(other);
	            }
	            nodes.P();
	        }
	        VAR proxy = CreateProxyNode(graph, node);
	        VAR reference = CreateProxyReferenceNode(graph, proxy);
	        IRR cursor = others.EA();
	        while (cursor.Q)
	        {
	            VAR other = cursor.IR;
	            // The incident edges are read into a list first, because new edges are added to
	            // the same node while iterating.
	            PXR edges = new YXR(other.DR()).ZA();
	            while (edges.Q)
	            {
	                OXR edge = edges.UR;
	                CreateConnectorEdge(graph, proxy, other, edge, node);
	                edges.P();
	            }
	            cursor.P();
	        }
	        others.K(proxy);
	        CreateProxyReferenceEdge(graph, reference, node, proxy);
	        JCR part = CopySubgraph(graph, others, true);
	        AddClusterNodes(part);
	        LayoutPage(part);
	        IRR moved = others.EA();
	        while (moved.Q)
	        {
	            graph.FR(moved.IR);
	            moved.P();
	        }
	        return layoutContext.IR(proxy);
	    }
	    
	    private static void OnStart(long time)
	    {
	    }
	
	    /// <summary>
	    /// Halves graph until each part fits. The XHR.W nodes are split alternately; the first half
	    /// stays with the node registered under proxyId. The second half is attached to a new proxy
	    /// of that node, whose reference goes into node's graph with an edge to node. Both halves
	    /// are copied with ids, laid out and split again, the second with the new proxy as its
	    /// target. A page that fits comes back as a one-element list.
	    /// </summary>
	    private KRA SplitByProxy(JCR graph, VAR node, object proxyId)
	    {
	        if (!FitsOnPage(graph))
	        {
	            RemoveClusterNodes(graph);
	            TAR connectors = new TAR();
	            IRR nodes = graph.CA();
	            while (nodes.Q)
	            {
	                UNR.QHR info = (UNR.QHR) layoutContext.K(nodes.IR);
	                if (info.G == XHR.W)
	                {
	                    connectors.K(info.L);
	                }
	                nodes.P();
	            }
	            JCR sourceGraph = (JCR) node.D;
	            VAR target = layoutContext.IR(proxyId);
	            VAR proxy = CreateProxyNode(graph, target);
	            VAR reference = CreateProxyReferenceNode(sourceGraph, proxy);
	            TAR[] halves = SplitAlternating(connectors);
	            halves[0].K(target);
	            IRR cursor = halves[1].EA();
	            while (cursor.Q)
	            {
	                VAR other = cursor.IR;
	                PXR edges = new YXR(other.DR()).ZA();
	                while (edges.Q)
	                {
	                    OXR edge = edges.UR;
	                    CreateConnectorEdge(graph, proxy, other, edge, target);
	                    edges.P();
	                }
	                cursor.P();
	            }
	            halves[1].K(proxy);
	            CreateProxyReferenceEdge(sourceGraph, reference, node, proxy);
	            KRA result = new KRA();
	            JCR first = CopySubgraph(graph, halves[0], true);
	            AddClusterNodes(first);
	            LayoutPage(first);
	            result.G(SplitByProxy(first, node, proxyId));
	            JCR second = CopySubgraph(graph, halves[1], true);
	            AddClusterNodes(second);
	            LayoutPage(second);
	            result.G(SplitByProxy(second, node, proxy));
	            return result;
	        }
	        KRA single = new KRA();
	        single.K(graph);
	        return single;
	    }
	    
	    /// <summary>
	    /// Same halving as SplitByProxy, but XHR.U nodes are candidates too, and the proxy's
	    /// reference stays in graph, in the half with the target. The new proxy's depth V is the
	    /// target's depth plus one, or stays int.MaxValue when the target has no depth, so Combine
	    /// can prefer the shallower node.
	    /// </summary>
	    private KRA SplitRecursively(JCR graph, object nodeId)
	    {
	        if (!FitsOnPage(graph))
			{
				RemoveClusterNodes(graph);
				TAR candidates = new TAR();
				IRR nodes = graph.CA();
				while (nodes.Q)
				{
				    VAR node = nodes.IR;
				    UHR info = layoutContext.K(node);
				    if (info.G == XHR.W || info.G == XHR.U)
				    {
				        candidates.K(node);
				    }
				    nodes.P();
				}
				VAR target = layoutContext.IR(nodeId);
				VAR proxy = CreateProxyNode(graph, target);
				VAR reference = CreateProxyReferenceNode(graph, proxy);
				int depth = ((UNR.QHR) layoutContext.K(target)).V;
				((UNR.QHR) layoutContext.K(proxy)).V = depth == int.MaxValue ? depth : depth + 1;
				TAR[] halves = SplitAlternating(candidates);
				halves[0].K(target);
				halves[0].K(reference);
				IRR cursor = halves[1].EA();
				while (cursor.Q)
				{
				    VAR other = cursor.IR;
				    PXR edges = new YXR(other.DR()).ZA();
				    while (edges.Q)
				    {
				        OXR edge = edges.UR;
				        CreateConnectorEdge(graph, proxy, other, edge, target);
				        edges.P();
				    }
				    cursor.P();
				}
				halves[1].K(proxy);
				CreateProxyReferenceEdge(graph, reference, target, proxy);
				KRA result = new KRA();
				JCR first = CopySubgraph(graph, halves[0], true);
				AddClusterNodes(first);
				LayoutPage(first);
				result.G(SplitRecursively(first, nodeId));
				JCR second = CopySubgraph(graph, halves[1], true);
				AddClusterNodes(second);
				LayoutPage(second);
				result.G(SplitRecursively(second, proxy));
				return result;
			}
			KRA single = new KRA();
			single.K(graph);
			return single;
		}
	    
	    private void LinkProxies(KRA pages)
	    {
	        OOL connectorsByKey = new OOL();
	        for (int i = 0; i < pages.Count; i++)
	        {
	            JCR page = (JCR) pages.UA(i);
	            IRR nodes = page.CA();
	            while (nodes.Q)
	            {
	                UNR.QHR info = (UNR.QHR) layoutContext.K(nodes.IR);
	                if (info.G == XHR.W)
	                {
	                    VAR match = (VAR) connectorsByKey.K(info.I);
	                    if (match == null)
	                    {
	                        connectorsByKey.G(info.I, info.L);
	                    }
	                    else
	                    {
	                        UNR.QHR matchInfo = (UNR.QHR) layoutContext.K(match);
	                        matchInfo.S = info.F;
	                        info.S = matchInfo.F;
	                    }
	                }
	                nodes.P();
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Accepts the graph only when all four id keys are registered and SV accepts it.
	    /// </summary>
	    override public bool SJ(JCR R)
	    {
	        if (R.IR(KM) == null)
		    {
		    }
		    else
		    {
		        
		        if (R.IR(CM) != null)
		        {
		            if (R.IR(FM) == null)
		            {
		            }
		            else
		            {
		                if (R.IR(GM) != null)
		                {
		                    return SV(R);
		                }
		            }
		        }
		    }
	        return false;
	    }
	    
	    /// <summary>
	    /// Read by FitsOnPage, TryMerge, SelectSmallPages, Q, ZSR and LayoutIncrementally.
	    /// </summary>
	    public virtual WP QSR
	    {
	        get
	        {
	            return pageSize;
	        }
	        set
	        {
	            pageSize = value;
	        }
	    }
	    
	    /// <summary>
	    /// True when EKL.RR reports grouping and at least one node is flagged under HKL.S.
	    /// </summary>
	    private bool HasGroups(JCR graph)
	    {
	        if (EKL.RR(graph))
	        {
	            BXR groupFlags = graph.IR(HKL.S);
	            IRR nodes = graph.CA();
	            while (nodes.Q)
	            {
	                VAR node = nodes.IR;
	                if (groupFlags.K(node))
	                {
	                    return true;
	                }
	                nodes.P();
	            }
	        }
	        return false;
	    }
	
	    /// <summary>
	    /// With cluster handling on and groups in the input, records for every input node the id of
	    /// its group node, and for every group the HKL.U value converted with DOL.R. Otherwise all
	    /// cluster fields become null, which turns cluster handling off for the whole run.
	    /// </summary>
	    private void PrepareClusters()
	    {
	        if (clusterMode != 0 && HasGroups(inputGraph))
	        {
	            clusterParents = new OOL();
	            clusterValues = new OOL();
	            graphClusters = new OOL();
	            EKL hierarchy = new EKL(inputGraph);
	            BXR valueProvider = inputGraph.IR(HKL.U);
	            IRR nodes = inputGraph.CA();
	            while (nodes.Q)
	            {
	                VAR node = nodes.IR;
	                object nodeId = layoutContext.JR(node);
	                VAR parent = hierarchy.J(node);
	                object parentId = null;
	                if (parent != null)
	                {
	                    parentId = layoutContext.JR(parent);
	                }
	                clusterParents.G(nodeId, parentId);
	                if (parentId != null)
	                {
	                    clusterValues.G(parentId, DOL.R(valueProvider.O(parent)));
	                }
	                nodes.P();
	            }
	            hierarchy.H();
	            return;
	        }
	        clusterParents = null;
	        clusterValues = null;
	        graphClusters = null;
	    }
	    
	    /// <summary>
	    /// Example: a budget of 10000 with 3000 elapsed leaves 7000; the result goes negative once
	    /// the budget is exceeded.
	    /// </summary>
	    private long RemainingTime()
	    {
	        if (maxDuration == long.MaxValue)
	        {
	            return long.MaxValue;
	        }
	        return maxDuration - (DOL.U() - startTime);
	    }
	    
	    private bool HasTime()
	    {
	        return HasTime(startTime, maxDuration);
	    }
	    
	    /// <summary>
	    /// Passes while elapsed &lt; duration, so a duration of long.MaxValue passes as long as
	    /// elapsed is smaller.
	    /// </summary>
	    private bool HasTime(long start, long duration)
	    {
	        long elapsed = DOL.U() - start;
	        return elapsed < duration;
	    }
	    
	    /// <summary>
	    /// Sums the degrees that stand for a page's links: XHR.W and XHR.S nodes add their own
	    /// degree VR, and XHR.U nodes add their partner's. PageGroupFinder uses the sum as the
	    /// page's degree.
	    /// </summary>
	    internal int P(JCR R)
	    {
	        int degree = 0;
	        IRR nodes = R.CA();
	        while (nodes.Q)
	        {
	            VAR node = nodes.IR;
	            UNR.QHR info = (UNR.QHR) layoutContext.K(node);
	            if (info.G == XHR.W || info.G == XHR.S)
	            {
	                degree += node.VR;
	            }
	            else if (info.G == XHR.U)
	            {
	                VAR partner = layoutContext.IR(info.S);
	                degree += partner.VR;
	            }
	            nodes.P();
	        }
	        return degree;
	    }
	    
	    /// <summary>
	    /// Scores shared clusters between two pages: 25 for each cluster id of the smaller set
	    /// found in the larger, capped at S. Example: 3 shared ids give 75; 5 give 125, capped to
	    /// 100 with ClusterWeight. Returns 0 while cluster handling is off; otherwise both pages
	    /// must have entries in graphClusters.
	    /// </summary>
	    internal int R(zaldaNia.jalsaTro.Algorithms.Graph R, zaldaNia.jalsaTro.Algorithms.Graph L, int S)
	    {
	        if (graphClusters == null)
	        {
	            return 0;
	        }
	        COL firstClusters = (COL) graphClusters.K(R);
	        COL secondClusters = (COL) graphClusters.K(L);
	        COL smaller;
	        COL larger;
	        if (firstClusters.Count < secondClusters.Count)
	        {
	            smaller = firstClusters;
	            larger = secondClusters;
	        }
	        else
	        {
	            smaller = secondClusters;
	            larger = firstClusters;
	        }
	        int shared = 0;
	        QE cursor = smaller.YR();
	        while (cursor.J)
	        {
	            if (larger.Contains(cursor.T()))
	            {
	                shared++;
	            }
	        }
	        return System.Math.Min(S, shared * 25);
	    }
	    
	    /// <summary>
	    /// Connection score ceil(S * 2 * R / L), with R the connections between two pages and L the
	    /// sum of their degrees. Example: 3 connections, degree sum 10 and S 100 give 60, so the
	    /// edge priority becomes 200 - 60 = 140.
	    /// </summary>
	    internal static int R(int R, int L, int S)
	    {
	        return DOL.R(System.Math.Ceiling(S * 2.0 * R / L));
	    }
	    
	    /// <summary>
	    /// Folds small pages into neighbor pages within the given time. Pages with at most maxSize
	    /// nodes are queued, and each is tried against the pages holding partners of its XHR.W
	    /// nodes, skipping neighbors that share a cluster. A trial combines both pages and inserts
	    /// the small page's nodes by incremental layout. It is kept only if it fits and none of
	    /// those nodes comes within 5 of another node; then both pages are disposed and the merged
	    /// page is queued again while still small.
	    /// </summary>
	    private void MergeSparsePages(int maxSize, long duration)
	    {
	        long start = DOL.U();
	        FXR queue = new FXR();
	        QE pages = pageGraphs.YR();
	        while (pages.J)
	        {
	            JCR page = (JCR) pages.T();
	            if (page.RA <= maxSize)
	            {
	                queue.K(page);
	            }
	        }
	        COL pending = new COL((DRA) queue);
	        while (!queue.P && HasTime(start, duration))
	        {
	            JCR current = (JCR) queue.XR();
	            // A page already merged away is still in the queue but has left pending, so it is
	            // skipped here.
	            if (!pending.Contains(current))
	            {
	                continue;
	            }
	            FXR neighbors = new FXR();
	            COL currentNodes = new COL();
	            IRR nodes = current.CA();
	            while (nodes.Q)
	            {
	                UNR.QHR info = (UNR.QHR) layoutContext.K(nodes.IR);
	                if (info.G == XHR.W)
	                {
	                    VAR partner = layoutContext.IR(info.S);
	                    neighbors.K(partner.D);
	                }
	                currentNodes.K(info.L);
	                nodes.P();
	            }
	            QE candidates = neighbors.YR();
	            while (candidates.J)
	            {
	                JCR neighbor = (JCR) candidates.T();
	                if (ShareClusters(neighbor, current))
	                {
	                    continue;
	                }
	                TAR helperNodes = new TAR();
	                // Combine adds the copies of the current page's nodes to currentNodes, so the
	                // layout and overlap check below find those nodes in merged.
	                JCR merged = Combine(neighbor, current, currentNodes, helperNodes);
	                layoutContext.WR(merged);
	                YSR(merged, new UNR.MergedNodesProvider(currentNodes), layoutContext);
	                if (!FitsOnPage(merged))
	                {
	                    continue;
	                }
	                if (HasOverlaps(merged, currentNodes, 5.0))
	                {
	                    continue;
	                }
	                DisposePage(neighbor, pageGraphs);
	                pending.Remove(neighbor);
	                DisposePage(current, pageGraphs);
	                pending.Remove(current);
	                pageGraphs.K(merged);
	                modifiedGraphs.K(merged);
	                if (merged.RA <= maxSize)
	                {
	                    queue.K(merged);
	                    pending.K(merged);
	                }
	                // Ids are pointed at the merged page only after it is accepted. Helper nodes
	                // that Combine found are removed from their pages only now, so a rejected
	                // trial leaves other pages unchanged.
	                RestoreIds(merged);
	                IRR helpers = helperNodes.EA();
	                while (helpers.Q)
	                {
	                    VAR helper = helpers.IR;
	                    helper.D.FR(helper);
	                    helpers.P();
	                }
	                break;
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Default insertion of the nodes flagged by L into R through LayoutIncrementally;
	    /// subclasses can override it.
	    /// </summary>
	    protected virtual void YSR(JCR R, BXR L, MHR S)
	    {
	        LayoutIncrementally(R, L, null);
	    }
	    
	    /// <summary>
	    /// Registers each node under its original id U and each edge under its id M, so lookups by
	    /// id find the elements on this page.
	    /// </summary>
	    private void RestoreIds(JCR graph)
	    {
	        IRR nodes = graph.CA();
	        while (nodes.Q)
	        {
	            UNR.QHR info = (UNR.QHR) layoutContext.K(nodes.IR);
	            layoutContext.MR(info.L, info.U);
	            nodes.P();
	        }
	        PXR edges = graph.GA();
	        while (edges.Q)
	        {
	            UNR.ZHR edgeInfo = (UNR.ZHR) layoutContext.G(edges.UR);
	            layoutContext.MR(edgeInfo.R, edgeInfo.M);
	            edges.P();
	        }
	    }
	    
	    /// <summary>
	    /// Bounds of the nodes not flagged in fixedNodes, and of the edges neither flagged in
	    /// excludedEdges nor touching such a node; a null provider excludes nothing.
	    /// </summary>
	    private ZP CalculateBounds(JCR graph, BXR fixedNodes, BXR excludedEdges)
	    {
	        TAR nodes = new TAR();
	        IRR nodeCursor = graph.CA();
	        while (nodeCursor.Q)
	        {
	            VAR node = nodeCursor.IR;
	            if (fixedNodes == null || !fixedNodes.K(node))
	            {
	                nodes.K(node);
	            }
	            nodeCursor.P();
	        }
	        YXR edges = new YXR();
	        PXR edgeCursor = graph.GA();
	        while (edgeCursor.Q)
	        {
	            OXR edge = edgeCursor.UR;
	            if (excludedEdges == null || !excludedEdges.K(edge))
	            {
	                if (fixedNodes == null || (!fixedNodes.K(edge.Q) && !fixedNodes.K(edge.P)))
	                {
	                    edges.K(edge);
	                }
	            }
	            edgeCursor.P();
	        }
	        return RZR.UR(graph, nodes.EA(), edges.ZA(), true);
	    }
	    
	    /// <summary>
	    /// Runs a UBL layout on graph inside a temporary group node of page size, centered on the
	    /// bounds of the unflagged nodes. The HKL.S, HKL.R and HKL.L providers are wrapped so the
	    /// temporary node is a group and the parent of every node without one. Callers pass the
	    /// nodes being inserted as fixedNodes; they go under UBL.GI and excludedEdges under UBL.DI,
	    /// each replaced by constant false when null. Afterwards the original providers are put
	    /// back, or the keys removed, and the temporary node is deleted.
	    /// </summary>
	    private void LayoutIncrementally(JCR graph, BXR fixedNodes, BXR excludedEdges)
	    {
	        ZP bounds = CalculateBounds(graph, fixedNodes, excludedEdges);
	        IP center = new IP(bounds.WR, bounds.MR);
	        VAR pageNode = graph.KR();
	        graph.WS(pageNode, pageSize);
	        graph.US(pageNode, center);
	        BXR parentProvider = graph.IR(HKL.L);
	        BXR groupProvider = graph.IR(HKL.S);
	        BXR idProvider = graph.IR(HKL.R);
	        graph.WL(HKL.S, new UNR.PageGroupProvider(pageNode, groupProvider));
	        graph.WL(HKL.R, new UNR.PageIdProvider(pageNode, idProvider));
	        graph.WL(HKL.L, new UNR.PageParentProvider(pageNode, parentProvider));
	        UBL layouter = new UBL();
	        layouter.SK = 10;
	        layouter.HJR = true;
	        layouter.NJR = QPL.L;
	        layouter.RV = ZPL.S;
	        TFR routingStyle;
	        // Reuses the routing style of the core layouter when it is an SB, else uses TFR.U.
	        if (IT is SB)
	        {
	            routingStyle = ((SB) IT).PV;
	        }
	        else
	        {
	            routingStyle = TFR.U;
	        }
	        layouter.PV = (PPL) (sbyte) routingStyle;
	        if (fixedNodes != null)
	        {
	            graph.WL(UBL.GI, fixedNodes);
	        }
	        else
	        {
	            graph.WL(UBL.GI, MDL.S((object) false));
	        }
	        if (excludedEdges != null)
	        {
	            graph.WL(UBL.DI, excludedEdges);
	        }
	        else
	        {
	            graph.WL(UBL.DI, MDL.S((object) false));
	        }
	        layouter.AJ(graph);
	        if (groupProvider != null)
	        {
	            graph.WL(HKL.S, groupProvider);
	        }
	        else
	        {
	            graph.ML(HKL.S);
	        }
	        if (idProvider != null)
	        {
	            graph.WL(HKL.R, idProvider);
	        }
	        else
	        {
	            graph.ML(HKL.R);
	        }
	        if (parentProvider != null)
	        {
	            graph.WL(HKL.L, parentProvider);
	        }
	        else
	        {
	            graph.ML(HKL.L);
	        }
	        graph.ML(UBL.GI);
	        graph.ML(UBL.DI);
	        graph.FR(pageNode);
	    }
	    
	    /// <summary>
	    /// Decides whether most filtered edges follow style. An edge matches when none of its
	    /// segments has both extents above SegmentTolerance; the octilinear style also accepts
	    /// segments with near-equal extents. Edges whose path gives O() == 2 are counted
	    /// separately. All matching, or no edges at all, gives true; matching no more than that
	    /// count gives false; otherwise over half must match. Example: 10 edges, 7 matching and 2
	    /// such edges give true.
	    /// </summary>
	    private static bool IsMostlyStyled(JCR graph, BXR filter, sbyte style)
	    {
	        int total = 0;
	        int matching = 0;
	        int straight = 0;
	        PXR edges = graph.GA();
	        while (edges.Q)
	        {
	            OXR edge = edges.UR;
	            if (filter != null && !filter.K(edge))
	            {
	                edges.P();
	                continue;
	            }
	            total++;
	            TP path = graph.TS(edge);
	            if (path.O() == 2)
	            {
	                straight++;
	            }
	            bool matches = true;
	            DY segments = path.G();
	            while (segments.Q)
	            {
	                LP segment = segments.Z;
	                double dx = System.Math.Abs(segment.JR);
	                double dy = System.Math.Abs(segment.TR);
	                if (dx > SegmentTolerance && dy > SegmentTolerance)
	                {
	                    if (style == OrthogonalStyle || System.Math.Abs(dx - dy) > SegmentTolerance)
	                    {
	                        matches = false;
	                        break;
	                    }
	                }
	                segments.P();
	            }
	            if (matches)
	            {
	                matching++;
	            }
	            edges.P();
	        }
	        if (matching == total)
	        {
	            return true;
	        }
	        if (matching <= straight)
	        {
	            return false;
	        }
	        if (matching > 0.5 * total)
	        {
	            return true;
	        }
	        return false;
	    }
	    
	    /// <summary>
	    /// Routes the edges flagged by L inside area S. When the edges are mostly orthogonal or
	    /// mostly octilinear, a DE router handles the flagged edges under the selectedEdges key,
	    /// with IJ set for the octilinear case. Four 30-thick nodes frame S above, below, left and
	    /// right while it runs and are removed afterwards with the key. Otherwise each flagged edge
	    /// goes through RZR.P.
	    /// </summary>
	    protected virtual void PSR(JCR R, BXR L, OP S)
	    {
	        BXR edgeSelection = MDL.M(L);
	        bool orthogonal = IsMostlyStyled(R, edgeSelection, OrthogonalStyle);
	        if (orthogonal || IsMostlyStyled(R, edgeSelection, OctilinearStyle))
	        {
	            DE router = new DE();
	            router.AV = true;
	            router.OJ = UBR.L;
	            object selectionKey = "selectedEdges";
	            router.VM = selectionKey;
	            router.IJ = !orthogonal;
	            // Example: for S at (0, 0) sized 1000 by 1000, the top node spans (0, -30) to
	            // (1000, 0) and the right node starts at x 1000.
	            VAR top = R.KR();
	            R.WS(top, ((WP) S).R, 30.0);
	            R.MS(top, S.JA, S.TA - (30.0));
	            VAR bottom = R.KR();
	            R.WS(bottom, ((WP) S).R, 30.0);
	            R.MS(bottom, S.JA, S.TA + S.PR);
	            VAR left = R.KR();
	            R.WS(left, 30.0, ((WP) S).L);
	            R.MS(left, S.JA - (30.0), S.TA);
	            VAR right = R.KR();
	            R.WS(right, 30.0, ((WP) S).L);
	            R.MS(right, S.JA + S.YR, S.TA);
	            R.WL(selectionKey, L);
	            router.AJ(R);
	            R.ML(selectionKey);
	            R.FR(top);
	            R.FR(bottom);
	            R.FR(left);
	            R.FR(right);
	            return;
	        }
	        PXR edges = R.GA();
	        while (edges.Q)
	        {
	            OXR edge = edges.UR;
	            if (L.K(edge))
	            {
	                RZR.P(R, edge);
	            }
	            edges.P();
	        }
	    }

	    /// <summary>
	    /// True when a node of nodeSet, grown by margin on each side, intersects any other node's
	    /// box. Every node of the set is checked against every node of the graph. Example: margin 5
	    /// turns a box at (10, 10) sized 20 by 20 into one at (5, 5) sized 30 by 30.
	    /// </summary>
	    private bool HasOverlaps(JCR graph, COL nodeSet, double margin)
	    {
	        IRR nodes = graph.CA();
	        while (nodes.Q)
	        {
	            VAR node = nodes.IR;
	            if (nodeSet.Contains(node))
	            {
	                OP box = graph.SS(node);
	                OP enlarged = new OP(box.R - margin, box.L - margin, ((WP) box).R + (2.0 * margin), ((WP) box).L + (2.0 * margin));
	                IRR others = graph.CA();
	                while (others.Q)
	                {
	                    VAR other = others.IR;
	                    if (other != node)
	                    {
	                        OP otherBox = graph.SS(other);
	                        if (OP.WR(otherBox, enlarged))
	                        {
	                            return true;
	                        }
	                    }
	                    others.P();
	                }
	            }
	            nodes.P();
	        }
	        return false;
	    }
	    
	    /// <summary>
	    /// True when the two pages hold a common cluster id; false while cluster handling is off.
	    /// </summary>
	    private bool ShareClusters(JCR first, JCR second)
	    {
	        if (graphClusters == null)
	        {
	            return false;
	        }
	        COL firstClusters = (COL) graphClusters.K(first);
	        COL secondClusters = (COL) graphClusters.K(second);
	        QE cursor = firstClusters.YR();
	        while (cursor.J)
	        {
	            if (secondClusters.Contains(cursor.T()))
	            {
	                return true;
	            }
	        }
	        return false;
	    }
	    
	    /// <summary>
	    /// Lays out a page either with the separate layouter, after handing it the core layouter
	    /// IT, or with IT itself.
	    /// </summary>
	    private void LayoutPage(JCR page)
	    {
	        if (useSeparateLayouter)
	        {
	            KV.IT = IT;
	            KV.AJ(page);
	        }
	        else
	        {
	            IT.AJ(page);
	        }
	    }
	    
	    /// <summary>
	    /// Combines groups of pages proposed by PageGroupFinder within the given time. Without
	    /// pairwise, a group is combined and fully laid out. With pairwise, the page with the
	    /// smaller XA is inserted into the other by incremental layout, and pages sharing a cluster
	    /// are skipped. A result that does not fit, or in pairwise mode has inserted nodes within 5
	    /// of others, is rejected; an accepted one replaces its members. pages is cleared and
	    /// refilled at the end.
	    /// </summary>
	    private void CombinePages(KRA pages, long duration, bool pairwise, bool checkFullness, int groupSize)
	    {
	        long start = DOL.U();
	        // cells maps each page to its list cell, so accepted members can be unlinked without a
	        // search.
	        FXR list = new FXR((DRA) pages);
	        OOL cells = new OOL();
	        GRR cell = list.WR;
	        while (cell != null)
	        {
	            JCR page = (JCR) cell.M;
	            cells.G(page, cell);
	            cell = cell.U();
	        }
	        // From here on the list holds the working set; pages only gets its content back after
	        // the loop.
	        pages.Clear();
	        int size;
	        if (pairwise)
	        {
	            size = 2;
	        }
	        else
	        {
	            size = groupSize;
	        }
	        UNR.PageGroupFinder finder = new UNR.PageGroupFinder(this, list, checkFullness, size);
	        UNR.PageGroup group;
	        while (HasTime(start, duration) && (group = finder.NextGroup()) != null)
	        {
	            KRA members = group.GetPages();
	            TAR helperNodes = new TAR();
	            JCR combined;
	            COL fixedNodes = null;
	            if (!pairwise)
	            {
	                combined = Combine(members, null, helperNodes);
	                LayoutPage(combined);
	            }
	            else
	            {
	                JCR first = (JCR) members.UA(0);
	                JCR second = (JCR) members.UA(1);
	                if (ShareClusters(first, second))
	                {
	                    continue;
	                }
	                JCR smaller;
	                if (first.XA >= second.XA)
	                {
	                    smaller = second;
	                }
	                else
	                {
	                    smaller = first;
	                }
	                fixedNodes = new COL((DRA) new TAR(smaller.CA()));
	                combined = Combine(members, fixedNodes, helperNodes);
	                LayoutIncrementally(combined, new UNR.SmallerPageNodesProvider(fixedNodes), null);
	            }
	            if (!FitsOnPage(combined))
	            {
	                finder.Reject(group);
	                continue;
	            }
	            if (pairwise && HasOverlaps(combined, fixedNodes, 5.0))
	            {
	                finder.Reject(group);
	                continue;
	            }
	            // Accept folds the group's nodes into one finder node for the combined page, so
	            // later groups can include it.
	            finder.Accept(group, combined);
	            RestoreIds(combined);
	            IRR helpers = helperNodes.EA();
	            while (helpers.Q)
	            {
	                VAR helper = helpers.IR;
	                helper.D.FR(helper);
	                helpers.P();
	            }
	            QE memberCursor = members.YR();
	            while (memberCursor.J)
	            {
	                JCR member = (JCR) memberCursor.T();
	                GRR memberCell = (GRR) cells.K(member);
	                list.DR(memberCell);
	                // The member is already unlinked from the list here, so DisposePage gets no
	                // list.
	                DisposePage(member, null);
	            }
	            GRR combinedCell = list.J(combined);
	            cells.G(combined, combinedCell);
	        }
	        QE remaining = list.YR();
	        while (remaining.J)
	        {
	            JCR page = (JCR) remaining.T();
	            pages.K(page);
	        }
	    }
	    
	    /// <summary>
	    /// Fullness test used by PageGroupFinder.Reject: a page is full above 70% of the page area,
	    /// or above 90% of the page width or height. Example: 800 by 900 on 1000 by 1000 covers 72%
	    /// and is full.
	    /// </summary>
	    internal bool Q(JCR R)
	    {
	        double width = GetWidth(R);
	        double height = GetHeight(R);
	        if (((height * width) / (pageSize.R * pageSize.L)) > (0.7))
	        {
	            return true;
	        }
	        if ((width / pageSize.R) > (0.9))
	        {
	            return true;
	        }
	        if ((height / pageSize.L) > (0.9))
	        {
	            return true;
	        }
	        return false;
	    }
	    
	    
	    /// <summary>
	    /// Copies the given nodes of graph into a new page; with copyIds each copy is registered
	    /// under its original id.
	    /// </summary>
	    private JCR CopySubgraph(JCR graph, TAR nodes, bool copyIds)
	    {
	        IXR copier = new IXR(new UNR.PageCopier(this, copyIds));
	        JCR copy = (JCR) copier.V(graph, nodes.EA());
	        return copy;
	    }
	    
	    /// <summary>
	    /// Copies the whole page without registering ids, so the source page stays the one found by
	    /// id until the copy is accepted.
	    /// </summary>
	    private JCR CopyGraph(JCR graph)
	    {
	        IXR copier = new IXR(new UNR.PageCopier(this, false));
	        JCR copy = (JCR) copier.V(graph);
	        return copy;
	    }
	    
	    /// <summary>
	    /// Copies from node's own graph through copier, with node as the only node handed in.
	    /// </summary>
	    private JCR CopyComponent(VAR node, IXR copier)
	    {
	        return (JCR) copier.V(node.D, new TAR(node).EA());
	    }
	    
	    /// <summary>
	    /// Returns all nodes while cluster handling is off, otherwise only the nodes EKL.G does not
	    /// report. Cluster nodes are thus left out of copies and rebuilt by AddClusterNodes.
	    /// </summary>
	    private IRR GetNonGroupNodes(JCR graph)
	    {
	        if (clusterParents == null)
	        {
	            return graph.CA();
	        }
	        TAR result = new TAR();
	        EKL hierarchy = new EKL(graph);
	        IRR nodes = graph.CA();
	        while (nodes.Q)
	        {
	            VAR node = nodes.IR;
	            if (!hierarchy.G(node))
	            {
	                result.K(node);
	            }
	            nodes.P();
	        }
	        hierarchy.H();
	        return result.EA();
	    }
	    
	    private JCR Combine(JCR first, JCR second, COL fixedNodes, TAR helperNodes)
	    {
	        KRA pages = new KRA();
	        pages.K(first);
	        pages.K(second);
	        return Combine(pages, fixedNodes, helperNodes);
	    }
	    
	    /// <summary>
	    /// Removes a matched connector pair and joins their neighbors directly. Each edge at second
	    /// becomes a new edge between the two neighbors, keeping its direction relative to second.
	    /// The new edge gets the linked id as its id, registered only when copyIds is set, type 0
	    /// and the labels of the edge at second. Both connectors are then deleted. Returns the new
	    /// edges.
	    /// </summary>
	    private YXR ReplaceConnectorPair(VAR first, VAR second, JCR graph, bool copyIds)
	    {
	        VAR firstNeighbor = first.YR().IR;
	        VAR secondNeighbor = second.YR().IR;
	        OOL edgesById = new OOL();
	        PXR firstEdges = first.DR();
	        while (firstEdges.Q)
	        {
	            UNR.ZHR info = (UNR.ZHR) layoutContext.G(firstEdges.UR);
	            edgesById.G(info.S, info.R);
	            firstEdges.P();
	        }
	        YXR created = new YXR();
	        PXR secondEdges = second.DR();
	        while (secondEdges.Q)
	        {
	            OXR edge = secondEdges.UR;
	            OXR replacement;
	            if (edge.P == second)
	            {
	                replacement = graph.GR(secondNeighbor, firstNeighbor);
	            }
	            else
	            {
	                replacement = graph.GR(firstNeighbor, secondNeighbor);
	            }
	            object linkedId = ((UNR.ZHR) layoutContext.G(edge)).S;
	            layoutContext.KR(replacement, new UNR.ZHR(replacement, linkedId, (sbyte) 0, layoutContext));
	            if (copyIds)
	            {
	                layoutContext.MR(replacement, linkedId);
	            }
	            created.K(replacement);
	            YXR chain = new YXR(edge);
	            OXR linkedEdge = (OXR) edgesById.K(linkedId);
	            if (edge.P != second)
	            {
	                chain.V(linkedEdge);
	            }
	            else
	            {
	                chain.J(linkedEdge);
	            }
	            layoutContext.WR(graph);
	            UNR.R(edge, replacement, layoutContext);
	            secondEdges.P();
	        }
	        graph.FR(first);
	        graph.FR(second);
	        return created;
	    }
	    
	    
	    /// <summary>
	    /// Copies the non-group nodes of all pages into one new graph; fixedNodes, when given,
	    /// receives the copies of its nodes. Matched connector pairs become direct edges. Of
	    /// several nodes typed XHR.S or default(XHR) with the same represented id M, only the one
	    /// with the smallest depth V is kept: the others' edges move to it, and each removed node's
	    /// partner is deleted here or later through helperNodes. Returns null for an empty list.
	    /// </summary>
	    private JCR Combine(KRA pages, COL fixedNodes, TAR helperNodes)
	    {
	        if (pages.P)
	        {
	            return null;
	        }
	        IXR copier = new IXR(new UNR.PageCopier(this, false, fixedNodes));
	        JCR page = (JCR) pages.UA(0);
	        JCR combined = (JCR) copier.V(page, GetNonGroupNodes(page));
	        for (int i = 1; i < pages.Count; ++i)
	        {
	            page = (JCR) pages.UA(i);
	            copier.V(page, GetNonGroupNodes(page), combined);
	        }
	        OOL connectorsByKey = new OOL();
	        VAR[] nodes = combined.OA();
	        FXR proxyIds = new FXR();
	        OOL proxiesById = new OOL();
	        OOL nodesById = new OOL();
	        for (int i = 0; i < nodes.Length; i++)
	        {
	            VAR node = nodes[i];
	            UNR.QHR info = (UNR.QHR) layoutContext.K(node);
	            // nodesById lets a removed duplicate find its partner in the combined graph by
	            // original id.
	            nodesById.G(info.F, node);
	            if (info.G == XHR.S || info.G == default(XHR))
	            {
	                if (!proxiesById.O(info.M))
	                {
	                    proxiesById.G(info.M, new TAR(node));
	                    proxyIds.K(info.M);
	                }
	                else
	                {
	                    ((TAR) proxiesById.K(info.M)).K(node);
	                }
	            }
	            else if (info.G == XHR.W)
	            {
	                object key = info.I;
	                VAR match = (VAR) connectorsByKey.K(key);
	                if (match == null)
	                {
	                    connectorsByKey.G(key, node);
	                }
	                else
	                {
	                    // False here leaves the new edges unregistered until RestoreIds runs on
	                    // the accepted page.
	                    ReplaceConnectorPair(match, node, combined, false);
	                }
	            }
	        }
	        QE ids = proxyIds.YR();
	        while (ids.J)
	        {
	            TAR group = (TAR) proxiesById.K(ids.T());
	            if (group.Count < 2)
	            {
	                continue;
	            }
	            // Ties go to the first node of the group, as only a strictly smaller depth
	            // replaces the current choice.
	            UNR.QHR best = (UNR.QHR) layoutContext.K(group.HA());
	            IRR candidates = group.EA();
	            while (candidates.Q)
	            {
	                UNR.QHR candidate = (UNR.QHR) layoutContext.K(candidates.IR);
	                if (candidate.V < best.V)
	                {
	                    best = candidate;
	                }
	                candidates.P();
	            }
	            VAR kept = best.L;
	            IRR members = group.EA();
	            while (members.Q)
	            {
	                VAR member = members.IR;
	                if (member != kept)
	                {
	                    PXR inEdges = new YXR(member.ZR()).ZA();
	                    while (inEdges.Q)
	                    {
	                        OXR inEdge = inEdges.UR;
	                        // An edge whose source is already kept is left alone and disappears
	                        // together with member.
	                        if (inEdge.Q != kept)
	                        {
	                            combined.YR(inEdge, inEdge.Q, kept);
	                        }
	                        inEdges.P();
	                    }
	                    PXR outEdges = new YXR(member.QR()).ZA();
	                    while (outEdges.Q)
	                    {
	                        OXR outEdge = outEdges.UR;
	                        if (outEdge.P != kept)
	                        {
	                            combined.YR(outEdge, kept, outEdge.P);
	                        }
	                        outEdges.P();
	                    }
	                    combined.FR(member);
	                    UNR.QHR memberInfo = (UNR.QHR) layoutContext.K(member);
	                    VAR linked = (VAR) nodesById.K(memberInfo.S);
	                    // A partner outside the combined graph is only recorded here; the caller
	                    // deletes it after accepting the result, so a rejected combination does
	                    // not change other pages.
	                    if (linked == null)
	                    {
	                        VAR reference = layoutContext.IR(memberInfo.S);
	                        helperNodes.K(reference);
	                    }
	                    else
	                    {
	                        combined.FR(linked);
	                    }
	                }
	                members.P();
	            }
	        }
	        AddClusterNodes(combined);
	        return combined;
	    }
	    
	    /// <summary>
	    /// Installs fresh group, parent, value and id providers and rebuilds the cluster nodes of
	    /// graph from clusterParents, recording the cluster ids in graphClusters. Each node that
	    /// passes the mode test and whose represented id has a parent gets a cluster node for that
	    /// parent. Cluster nodes are created once per id and queued in turn. Example: a node in
	    /// group g nested in h yields cluster nodes for g and h, with h's node as g's parent.
	    /// </summary>
	    private void AddClusterNodes(JCR graph)
	    {
	        if (clusterParents != null)
	        {
	            KRR groupFlags = UZL.S();
	            graph.WL(HKL.S, groupFlags);
	            KRR parents = UZL.S();
	            graph.WL(HKL.L, parents);
	            KRR values = UZL.S();
	            graph.WL(HKL.U, values);
	            graph.WL(HKL.R, new UNR.ClusterIdProvider());
	            OOL created = new OOL();
	            COL clusterIds = new COL();
	            graphClusters.G(graph, clusterIds);
	            TAR queue = new TAR(graph.CA());
	            while (!queue.P)
	            {
	                VAR node = queue.XL();
	                UNR.QHR info = (UNR.QHR) layoutContext.K(node);
	                // With cluster mode 2 nodes of every type are handled; otherwise only nodes
	                // typed default(XHR) or XHR.L.
	                if (clusterMode == 2 || info.G == default(XHR) || info.G == XHR.L)
	                {
	                    object parentId = clusterParents.K(info.M);
	                    if (parentId != null)
	                    {
	                        VAR clusterNode = (VAR) created.K(parentId);
	                        if (clusterNode == null)
	                        {
	                            clusterNode = CreateClusterNode(graph, layoutContext.TR(parentId));
	                            clusterIds.K(parentId);
	                            created.G(parentId, clusterNode);
	                            values.D(clusterNode, clusterValues.K(parentId));
	                            groupFlags.Z(clusterNode, true);
	                        }
	                        parents.D(node, clusterNode);
	                        // Queueing the cluster node lets its own parent be created in a later
	                        // round.
	                        queue.K(clusterNode);
	                    }
	                }
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Brings the cluster data of both source pages onto a merged page.
	    /// </summary>
	    private void CopyClusterInfo(JCR target, JCR first, JCR second)
	    {
	        CopyClusterInfo(first, target);
	        CopyClusterInfo(second, target);
	    }
	    
	    /// <summary>
	    /// Copies group flags, group values and parents from source onto their copies in target,
	    /// matched by original id F, and merges source's cluster ids into target's set. Target gets
	    /// new providers only when EKL.RR reports no grouping on it. Nothing happens while cluster
	    /// handling is off or when source has no grouping.
	    /// </summary>
	    private void CopyClusterInfo(JCR source, JCR target)
	    {
	        if (clusterParents == null)
	        {
	            return;
	        }
	        if (!EKL.RR(source))
	        {
	            return;
	        }
	        bool targetHasGroups = EKL.RR(target);
	        KRR groupFlags;
	        KRR parents;
	        KRR values;
	        if (!targetHasGroups)
	        {
	            groupFlags = UZL.S();
	            target.WL(HKL.S, groupFlags);
	            parents = UZL.S();
	            target.WL(HKL.L, parents);
	            values = UZL.S();
	            target.WL(HKL.U, values);
	            target.WL(HKL.R, new UNR.MergedClusterIdProvider());
	        }
	        else
	        {
	            groupFlags = (KRR) target.IR(HKL.S);
	            parents = (KRR) target.IR(HKL.L);
	            values = (KRR) target.IR(HKL.U);
	        }
	        COL sourceClusters = (COL) graphClusters.K(source);
	        if (!graphClusters.O(target))
	        {
	            graphClusters.G(target, sourceClusters);
	        }
	        else
	        {
	            ((COL) graphClusters.K(target)).G(sourceClusters);
	        }
	        OOL copiesById = new OOL();
	        IRR targetNodes = target.CA();
	        while (targetNodes.Q)
	        {
	            UNR.QHR targetInfo = (UNR.QHR) layoutContext.K(targetNodes.IR);
	            copiesById.G(targetInfo.F, targetInfo.L);
	            targetNodes.P();
	        }
	        BXR sourceGroups = source.IR(HKL.S);
	        BXR sourceParents = source.IR(HKL.L);
	        BXR sourceValues = source.IR(HKL.U);
	        IRR sourceNodes = source.CA();
	        while (sourceNodes.Q)
	        {
	            VAR node = sourceNodes.IR;
	            UHR info = layoutContext.K(node);
	            VAR copy = (VAR) copiesById.K(info.F);
	            bool isGroup = sourceGroups.K(node);
	            groupFlags.Z(copy, isGroup);
	            if (isGroup)
	            {
	                if (sourceValues != null)
	                {
	                    values.D(copy, sourceValues.O(node));
	                }
	            }
	            VAR parent = (VAR) sourceParents.O(node);
	            if (parent != null)
	            {
	                UHR parentInfo = layoutContext.K(parent);
	                VAR parentCopy = (VAR) copiesById.K(parentInfo.F);
	                parents.D(copy, parentCopy);
	            }
	            sourceNodes.P();
	        }
	    }
	    
	    /// <summary>
	    /// Deletes the cluster nodes and the four providers, so splitting and copying work on plain
	    /// nodes; AddClusterNodes restores them for each new page.
	    /// </summary>
	    private void RemoveClusterNodes(JCR graph)
	    {
	        if (clusterParents != null)
	        {
	            EKL hierarchy = new EKL(graph);
	            IRR nodes = graph.CA();
	            while (nodes.Q)
	            {
	                VAR node = nodes.IR;
	                if (hierarchy.G(node))
	                {
	                    graph.FR(node);
	                }
	                nodes.P();
	            }
	            hierarchy.H();
	            graph.ML(HKL.S);
	            graph.ML(HKL.U);
	            graph.ML(HKL.L);
	            graph.ML(HKL.R);
	        }
	    }
	    
	    /// <summary>
	    /// Adds bundle nodes for edges that leave the page. For each page node, the edges of its
	    /// original whose opposite node's id is not on the page are grouped by BundleKey. Each
	    /// group gets one bundle node, created for the opposite node of its first edge, and one
	    /// bundle edge per original edge into the page node. Example: with no bundling bits set,
	    /// two edges between the page node and an outside node x, in either direction, share one
	    /// bundle node.
	    /// </summary>
	    private void BundleEdges(JCR page)
	    {
	        COL pageIds = new COL();
	        IRR nodes = page.CA();
	        while (nodes.Q)
	        {
	            VAR node = nodes.IR;
	            object nodeId = layoutContext.JR(node);
	            if (nodeId != null)
	            {
	                pageIds.K(nodeId);
	            }
	            nodes.P();
	        }
	        IRR pageNodes = page.CA();
	        while (pageNodes.Q)
	        {
	            UNR.QHR info = (UNR.QHR) layoutContext.K(pageNodes.IR);
	            VAR original = layoutContext.TR(info.F);
	            if (original != null)
	            {
	                FXR keys = new FXR();
	                OOL bundles = new OOL();
	                PXR edges = original.DR();
	                while (edges.Q)
	                {
	                    OXR edge = edges.UR;
	                    object oppositeId = layoutContext.JR(edge.H(original));
	                    if (!pageIds.Contains(oppositeId))
	                    {
	                        UNR.BundleKey key = new UNR.BundleKey(this, edge);
	                        if (!bundles.O(key))
	                        {
	                            keys.K(key);
	                            bundles.G(key, new YXR());
	                        }
	                        ((YXR) bundles.K(key)).K(edge);
	                    }
	                    edges.P();
	                }
	                QE bundleKeys = keys.YR();
	                while (bundleKeys.J)
	                {
	                    YXR bundle = (YXR) bundles.K(bundleKeys.T());
	                    OXR firstEdge = bundle.QA();
	                    VAR opposite;
	                    if (firstEdge.P == original)
	                    {
	                        opposite = firstEdge.Q;
	                    }
	                    else
	                    {
	                        opposite = firstEdge.P;
	                    }
	                    VAR bundleNode = CreateBundleNode(page, bundle, opposite);
	                    PXR bundleEdges = bundle.ZA();
	                    while (bundleEdges.Q)
	                    {
	                        OXR bundleEdge = bundleEdges.UR;
	                        CreateBundleEdge(page, bundleNode, info.L, bundleEdge, bundleEdge.P == original);
	                        bundleEdges.P();
	                    }
	                }
	            }
	            pageNodes.P();
	        }
	    }
	    
	    /// <summary>
	    /// Counts, per partner page, the degree standing for the links to it: XHR.W and XHR.S nodes
	    /// add their own degree, XHR.U nodes their partner's. PageGroupFinder reads the counts as
	    /// connections between two pages. The page itself can appear as a key when a partner lies
	    /// on it.
	    /// </summary>
	    internal OOL R(zaldaNia.jalsaTro.Algorithms.Graph R)
	    {
	        OOL connections = new OOL();
	        IRR nodes = R.CA();
	        while (nodes.Q)
	        {
	            VAR node = nodes.IR;
	            UNR.QHR info = (UNR.QHR) layoutContext.K(node);
	            VAR partner = layoutContext.IR(info.S);
	            if (partner != null)
	            {
	                zaldaNia.jalsaTro.Algorithms.Graph partnerGraph = partner.D;
	                int count = 0;
	                if (connections.O(partnerGraph))
	                {
	                    count = DOL.L((IConvertible) connections.K(partnerGraph));
	                }
	                if (info.G == XHR.W || info.G == XHR.S)
	                {
	                    count += node.VR;
	                }
	                else if (info.G == XHR.U)
	                {
	                    count += partner.VR;
	                }
	                connections.G(partnerGraph, (object) count);
	            }
	            nodes.P();
	        }
	        return connections;
	    }
	    
	    /// <summary>
	    /// Copies onto L the values that JHR providers on R's graph hold locally for R. Keys in
	    /// nonCopiedDataKeys, other provider kinds and null values are skipped. L's graph must have
	    /// a JHR under each such key, as PageCopier.O sets up.
	    /// </summary>
	    internal static void R(object R, object L)
	    {
	        object[] keys = GetGraph(R).VR;
	        for (int i = 0; i < keys.Length; i++)
	        {
	            if (nonCopiedDataKeys.Contains(keys[i]))
	            {
	                continue;
	            }
	            BXR provider = GetGraph(R).IR(keys[i]);
	            if (!(provider is UNR.JHR))
	            {
	                continue;
	            }
	            object value = ((UNR.JHR) provider).J(R);
	            if (value == null)
	            {
	                continue;
	            }
	            ((UNR.JHR) GetGraph(L).IR(keys[i])).D(L, value);
	        }
	    }
	    
	    /// <summary>
	    /// Graph owning a node or an edge; null for anything else.
	    /// </summary>
	    private static zaldaNia.jalsaTro.Algorithms.Graph GetGraph(object item)
	    {
	        if (item is VAR)
	        {
	            return ((VAR) item).D;
	        }
	        if (item is OXR)
	        {
	            return ((OXR) item).D;
	        }
	        return null;
	    }
	    
	    /// <summary>
	    /// Data provider for copied pages. Values written on a page go into a local map created on
	    /// first write; reads fall back to the wrapped provider, with the element resolved to its
	    /// input-graph counterpart. Wrapping a JHR wraps its inner provider instead, so only one
	    /// level of wrapping exists; values stored on the earlier page reach the new one only
	    /// through R(object, object).
	    /// </summary>
	    internal class JHR : BXR, EXR
	    {
	        private HXR localValues;
	        private readonly BXR inner;
	        private readonly UNR owner;
	        private readonly MHR layoutContext;
	        
	        internal JHR(UNR R, BXR L)
	        {
	            owner = R;
	            layoutContext = R.layoutContext;
	            if (L is UNR.JHR)
	            {
	                inner = ((UNR.JHR) L).inner;
	                return;
	            }
	            inner = L;
	            localValues = null;
	        }
	        
	        internal virtual object J(object R)
	        {
	            if (localValues == null)
	            {
	                return null;
	            }
	            return localValues.O(R);
	        }
	        
	        public virtual void Z(object R, bool L)
	        {
	            if (localValues == null)
	            {
	                localValues = UZL.I();
	            }
	            localValues.Z(R, L);
	        }
	        
	        public virtual void P(object R, int L)
	        {
	            if (localValues == null)
	            {
	                localValues = UZL.I();
	            }
	            localValues.P(R, L);
	        }
	        
	        public virtual void Q(object R, double L)
	        {
	            if (localValues == null)
	            {
	                localValues = UZL.I();
	            }
	            localValues.Q(R, L);
	        }
	        
	        public virtual void D(object R, object L)
	        {
	            if (localValues == null)
	            {
	                localValues = UZL.I();
	            }
	            localValues.D(R, L);
	        }
	        
	        public virtual object O(object R)
	        {
	            if (HasLocalValue(R))
	            {
	                return localValues.O(R);
	            }
	            return inner.O(ResolveKey(R));
	        }
	        
	        /// <summary>
	        /// An element has a local value when the local map returns a non-null object for it.
	        /// </summary>
	        private bool HasLocalValue(object item)
	        {
	            return localValues != null && localValues.O(item) != null;
	        }
	        
	        /// <summary>
	        /// Finds an input element for an id, trying OR first and TR when that gives null.
	        /// </summary>
	        protected virtual object I(object R)
	        {
	            object original = layoutContext.OR(R);
	            if (original == null)
	            {
	                original = layoutContext.TR(R);
	            }
	            return original;
	        }
	        
	        /// <summary>
	        /// Id of a node through JR, or of an edge through its info M; null for other items.
	        /// </summary>
	        protected virtual object V(object R)
	        {
	            if (R is VAR)
	            {
	                return layoutContext.JR((VAR) R);
	            }
	            if (R is OXR)
	            {
	                return layoutContext.G((OXR) R).M;
	            }
	            return null;
	        }
	        
	        public virtual int F(object R)
	        {
	            if (HasLocalValue(R))
	            {
	                return localValues.F(R);
	            }
	            return inner.F(ResolveKey(R));
	        }
	        
	        public virtual double G(object R)
	        {
	            if (HasLocalValue(R))
	            {
	                return localValues.G(R);
	            }
	            return inner.G(ResolveKey(R));
	        }
	        
	        public virtual bool K(object R)
	        {
	            if (HasLocalValue(R))
	            {
	                return localValues.K(R);
	            }
	            return inner.K(ResolveKey(R));
	        }
	        
	        /// <summary>
	        /// Maps a page element to the input element whose value the wrapped provider holds. A
	        /// graph maps to the input graph; a node or edge maps to its id, replaced by LR's
	        /// result when that is not null, and then to the element for that id.
	        /// </summary>
	        private object ResolveKey(object item)
	        {
	            if (item is zaldaNia.jalsaTro.Algorithms.Graph)
	            {
	                return owner.inputGraph;
	            }
	            object id = V(item);
	            if (layoutContext.LR(id) != null)
	            {
	                id = layoutContext.LR(id);
	            }
	            return I(id);
	        }
	    }
	    
	    /// <summary>
	    /// Hash key that groups edges into bundles according to edgeBundlingMask. Equals and
	    /// GetHashCode test the same bits, so equal keys get equal hashes.
	    /// </summary>
	    private class BundleKey
	    {
	        private object edgeType;
	        private OXR edge;
	        private readonly UNR owner;
	        
	        public BundleKey(UNR owner, OXR edge)
	        {
	            this.owner = owner;
	            this.edge = edge;
	            BXR types = edge.D.IR(UNR.DM);
	            if (types != null)
	            {
	                edgeType = types.O(edge);
	            }
	            else
	            {
	                edgeType = null;
	            }
	        }
	        
	        /// <summary>
	        /// With bit 2 the endpoints must match in the same direction, otherwise in either
	        /// direction. Bit 4 also demands equal edge types, and bit 1 the same edge.
	        /// </summary>
	        public override bool Equals(object o)
	        {
	            if (this == o)
	            {
	                return true;
	            }
	            if (o == null || GetType() != o.GetType())
	            {
	                return false;
	            }
	            UNR.BundleKey other = (UNR.BundleKey) o;
	            VAR source = other.edge.Q;
	            VAR target = other.edge.P;
	            bool sameEnds;
	            if ((owner.edgeBundlingMask & 2) != 0)
	            {
	                sameEnds = source == edge.Q && target == edge.P;
	            }
	            else
	            {
	                sameEnds = (source == edge.Q && target == edge.P) || (source == edge.P && target == edge.Q);
	            }
	            if (!sameEnds)
	            {
	                return false;
	            }
	            if ((owner.edgeBundlingMask & 4) != 0)
	            {
	                bool differentType;
	                if (edgeType != null)
	                {
	                    differentType = !edgeType.Equals(other.edgeType);
	                }
	                else
	                {
	                    differentType = other.edgeType != null;
	                }
	                if (differentType)
	                {
	                    return false;
	                }
	            }
	            if ((owner.edgeBundlingMask & 1) != 0)
	            {
	                bool differentEdge;
	                if (edge != null)
	                {
	                    differentEdge = !edge.Equals(other.edge);
	                }
	                else
	                {
	                    differentEdge = other.edge != null;
	                }
	                if (differentEdge)
	                {
	                    return false;
	                }
	            }
	            return true;
	        }
	        
	        /// <summary>
	        /// Without bit 2 the endpoint with the smaller Z goes first, so both directions of a
	        /// pair hash alike, as Equals requires.
	        /// </summary>
	        public override int GetHashCode()
	        {
	            int hash;
	            if ((owner.edgeBundlingMask & 2) != 0)
	            {
	                hash = edge.Q.GetHashCode();
	                hash = 31 * hash + edge.P.GetHashCode();
	            }
	            else
	            {
	                bool sourceFirst = edge.Q.Z < edge.P.Z;
	                hash = sourceFirst ? edge.Q.GetHashCode() : edge.P.GetHashCode();
	                hash = 31 * hash + (sourceFirst ? edge.P.GetHashCode() : edge.Q.GetHashCode());
	            }
	            hash = 31 * hash + (edgeType != null && (owner.edgeBundlingMask & 4) != 0 ? edgeType.GetHashCode() : 0);
	            hash = 31 * hash + (edge != null && (owner.edgeBundlingMask & 1) != 0 ? edge.GetHashCode() : 0);
	            return hash;
	        }
	    }
	    
	    /// <summary>
	    /// Flags the members of a set; used to keep the new edges out of the bounds in ZSR.
	    /// </summary>
	    private sealed class ExcludedEdgesProvider : UB
	    {
	        private readonly COL members;
	        
	        public ExcludedEdgesProvider(COL members)
	        {
	            this.members = members;
	        }
	        
	        public override bool K(object R)
	        {
	            return members.Contains(R);
	        }
	    }
	    
	    /// <summary>
	    /// Flags the edges PSR is to route.
	    /// </summary>
	    private sealed class SelectedEdgesProvider : UB
	    {
	        private readonly COL members;
	        
	        public SelectedEdgesProvider(COL members)
	        {
	            this.members = members;
	        }
	        
	        public override bool K(object R)
	        {
	            return members.Contains(R);
	        }
	    }
	    
	    /// <summary>
	    /// Orders pages by the dimension that is not summed when merging: heights for side-by-side
	    /// merging, widths for stacking. The operands are swapped, so the order is the reverse of
	    /// MWR.J on those values.
	    /// </summary>
	    private sealed class SizeComparer : IComparer
	    {
	        private readonly bool horizontal;
	        private readonly UNR owner;
	        
	        public SizeComparer(UNR owner, bool horizontal)
	        {
	            this.owner = owner;
	            this.horizontal = horizontal;
	        }
	        
	        public int Compare(object o1, object o2)
	        {
	            JCR first = (JCR) o1;
	            JCR second = (JCR) o2;
	            if (horizontal)
	            {
	                return MWR.J(owner.GetHeight(second), owner.GetHeight(first));
	            }
	            return MWR.J(owner.GetWidth(second), owner.GetWidth(first));
	        }
	    }
	    
	    /// <summary>
	    /// Same order as SizeComparer, used for neighbor lists.
	    /// </summary>
	    private sealed class NeighborSizeComparer : IComparer
	    {
	        private readonly bool horizontal;
	        private readonly UNR owner;
	        
	        public NeighborSizeComparer(UNR owner, bool horizontal)
	        {
	            this.owner = owner;
	            this.horizontal = horizontal;
	        }
	        
	        public int Compare(object o1, object o2)
	        {
	            JCR first = (JCR) o1;
	            JCR second = (JCR) o2;
	            if (horizontal)
	            {
	                return MWR.J(owner.GetHeight(second), owner.GetHeight(first));
	            }
	            return MWR.J(owner.GetWidth(second), owner.GetWidth(first));
	        }
	    }
	    
	    /// <summary>
	    /// Info for edge labels holding the label and its id; the second constructor takes the id
	    /// from another label's info.
	    /// </summary>
	    internal class FHR : AHR
	    {
	        private YGR label;
	        private object id;
	        
	        internal FHR(YGR R, object L)
	        {
	            label = R;
	            id = L;
	        }
	        
	        internal FHR(YGR R, AHR L)
	        {
	            id = L.S;
	            label = R;
	        }
	        
	        public virtual object S
	        {
	            get
	            {
	                return id;
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Info for node labels, with the same two constructors.
	    /// </summary>
	    internal class DHR : WHR
	    {
	        private readonly IGR label;
	        private readonly object id;
	        
	        internal DHR(IGR R, object L)
	        {
	            label = R;
	            id = L;
	        }
	        
	        internal DHR(IGR R, WHR L) : this(R, L.S)
	        {
	        }
	        
	        public virtual object S
	        {
	            get
	            {
	                return id;
	            }
	        }
	    }
	    
	    internal class ZHR : RHR
	    {
	        internal OXR R;
	        private object id;
	        internal object S;
	        private sbyte edgeType;
	        private MHR context;
	        
	        internal ZHR(OXR R, object L, sbyte S, MHR U)
	        {
	            this.R = R;
	            id = L;
	            edgeType = S;
	            context = U;
	        }
	        
	        internal ZHR(OXR R, object L, object S, MHR U)
	        {
	            this.R = R;
	            id = L;
	            this.S = S;
	            context = U;
	            edgeType = 1;
	        }
	        
	        internal ZHR(OXR R, RHR L)
	        {
	            UNR.ZHR source = (UNR.ZHR) L;
	            this.R = R;
	            id = source.id;
	            edgeType = source.edgeType;
	            context = source.context;
	            S = source.S;
	        }
	        
	        public virtual EER I
	        {
	            get
	            {
	                return (EER) edgeType;
	            }
	        }
	        
	        public virtual object M
	        {
	            get
	            {
	                return id;
	            }
	        }
	        
	        public virtual OXR V
	        {
	            get
	            {
	                return context.OR(S);
	            }
	        }
	    }
	    
	    internal class QHR : UHR
	    {
	        private sbyte nodeType;
	        internal VAR L;
	        internal object S;
	        internal object U;
	        internal object M;
	        internal object I;
	        internal object J;
	        private MHR context;
	        internal int W = -1;
	        internal int V = int.MaxValue;
	        
	        internal QHR(VAR R, object L, object S, sbyte U, MHR W)
	        {
	            this.L = R;
	            this.U = L;
	            this.S = S;
	            nodeType = U;
	            context = W;
	        }
	        
	        internal QHR(VAR R, object L, object S, object U, sbyte W, MHR M)
	        {
	            this.L = R;
	            this.U = L;
	            this.S = S;
	            this.M = U;
	            nodeType = W;
	            context = M;
	        }
	        
	        internal QHR(VAR R, object L, object S, object U, MHR W)
	        {
	            this.L = R;
	            this.U = L;
	            I = S;
	            M = U;
	            nodeType = 4;
	            context = W;
	        }
	        
	        /// <summary>
	        /// M takes the node's own id and J the given key; the flag chooses type 1 over type 0.
	        /// </summary>
	        internal QHR(VAR R, object L, bool S, object U, MHR W)
	        {
	            this.L = R;
	            this.U = L;
	            M = L;
	            J = U;
	            context = W;
	            if (S)
	            {
	                nodeType = 1;
	                return;
	            }
	            nodeType = 0;
	        }
	        
	        internal QHR(VAR R, object L, object S, MHR U)
	        {
	            this.L = R;
	            this.U = L;
	            M = S;
	            nodeType = 1;
	            context = U;
	        }
	        
	        /// <summary>
	        /// Copies every field except the node, including page index and depth.
	        /// </summary>
	        internal QHR(VAR R, UHR L)
	        {
	            UNR.QHR source = (UNR.QHR) L;
	            this.L = R;
	            U = source.U;
	            J = source.J;
	            nodeType = source.nodeType;
	            I = source.I;
	            S = source.S;
	            W = source.W;
	            V = source.V;
	            M = source.M;
	            context = source.context;
	        }
	        
	        public virtual VAR O
	        {
	            get
	            {
	                return context.TR(M);
	            }
	        }
	        
	        public virtual int K
	        {
	            get
	            {
	                return W;
	            }
	        }
	        
	        public virtual XHR G
	        {
	            get
	            {
	                return (XHR) nodeType;
	            }
	        }
	        
	        public virtual object F
	        {
	            get
	            {
	                return U;
	            }
	        }
	        
	        public virtual VAR D
	        {
	            get
	            {
	                return context.IR(S);
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Flags the nodes that MergeSparsePages inserts.
	    /// </summary>
	    private sealed class MergedNodesProvider : UB
	    {
	        private readonly COL members;
	        
	        public MergedNodesProvider(COL members)
	        {
	            this.members = members;
	        }
	        
	        public override bool K(object R)
	        {
	            return members.Contains(R);
	        }
	    }
	    
	    /// <summary>
	    /// Reports the temporary page node as a group, and defers to the wrapped provider for other
	    /// nodes, or gives false without one.
	    /// </summary>
	    private sealed class PageGroupProvider : UB
	    {
	        private readonly VAR pageNode;
	        private readonly BXR inner;
	        
	        public PageGroupProvider(VAR pageNode, BXR inner)
	        {
	            this.pageNode = pageNode;
	            this.inner = inner;
	        }
	        
	        public override bool K(object R)
	        {
	            if (R == (object) pageNode)
	            {
	                return true;
	            }
	            if (inner == null)
	            {
	                return false;
	            }
	            return inner.K(R);
	        }
	    }
	    
	    /// <summary>
	    /// The page node is its own id; other nodes use the wrapped provider or, without one,
	    /// themselves.
	    /// </summary>
	    private sealed class PageIdProvider : UB
	    {
	        private readonly VAR pageNode;
	        private readonly BXR inner;
	        
	        public PageIdProvider(VAR pageNode, BXR inner)
	        {
	            this.pageNode = pageNode;
	            this.inner = inner;
	        }
	        
	        public override object O(object R)
	        {
	            if (R == (object) pageNode)
	            {
	                return pageNode;
	            }
	            if (inner == null)
	            {
	                return R;
	            }
	            return inner.O(R);
	        }
	    }
	    
	    /// <summary>
	    /// The page node has no parent, and any node without a parent gets the page node, so all
	    /// content sits inside it.
	    /// </summary>
	    private sealed class PageParentProvider : UB
	    {
	        private readonly VAR pageNode;
	        private readonly BXR inner;
	        
	        public PageParentProvider(VAR pageNode, BXR inner)
	        {
	            this.pageNode = pageNode;
	            this.inner = inner;
	        }
	        
	        public override object O(object R)
	        {
	            if (R == (object) pageNode)
	            {
	                return null;
	            }
	            if (inner != null)
	            {
	                object parent = inner.O(R);
	                if (parent == null)
	                {
	                    return pageNode;
	                }
	                return parent;
	            }
	            return pageNode;
	        }
	    }
	    
	    /// <summary>
	    /// A set of nodes in the finder's page graph, each standing for one page through pageMap;
	    /// the edge constructor makes a group of the edge's two endpoints.
	    /// </summary>
	    private class PageGroup
	    {
	        private readonly TAR nodes;
	        private readonly BXR pageMap;
	        private readonly COL nodeSet;
	        private readonly UNR owner;
	        
	        internal PageGroup(UNR owner, OXR edge, BXR pageMap)
	        {
	            this.owner = owner;
	            this.pageMap = pageMap;
	            nodes = new TAR(edge.Q);
	            nodes.K(edge.P);
	            nodeSet = new COL((DRA) nodes);
	        }
	        
	        internal PageGroup(UNR owner, TAR nodes, COL nodeSet, BXR pageMap)
	        {
	            this.owner = owner;
	            this.pageMap = pageMap;
	            this.nodes = nodes;
	            this.nodeSet = nodeSet;
	        }
	        
	        internal bool Contains(VAR node)
	        {
	            return nodeSet.Contains(node);
	        }
	        
	        internal KRA GetPages()
	        {
	            KRA pages = new KRA();
	            IRR cursor = nodes.EA();
	            while (cursor.Q)
	            {
	                pages.K(pageMap.O(cursor.IR));
	                cursor.P();
	            }
	            return pages;
	        }
	        
	        internal TAR GetNodes()
	        {
	            return nodes;
	        }
	        
	        private YXR GetInnerEdges()
	        {
	            YXR edges = new YXR();
	            IRR cursor = nodes.EA();
	            while (cursor.Q)
	            {
	                VAR node = cursor.IR;
	                PXR outEdges = node.QR();
	                while (outEdges.Q)
	                {
	                    OXR edge = outEdges.UR;
	                    if (nodeSet.Contains(edge.P))
	                    {
	                        edges.K(edge);
	                    }
	                    outEdges.P();
	                }
	                cursor.P();
	            }
	            return edges;
	        }
	        
	        /// <summary>
	        /// Degree the combined page will have: the sum of member degrees minus twice the
	        /// connections between members, since each member counted them once. Example: degrees 5
	        /// and 4 with 3 connections between them give 3.
	        /// </summary>
	        internal int GetWeight(KRR degrees, NXR edgeWeights)
	        {
	            int weight = 0;
	            IRR cursor = nodes.EA();
	            while (cursor.Q)
	            {
	                weight += degrees.F(cursor.IR);
	                cursor.P();
	            }
	            PXR edges = GetInnerEdges().ZA();
	            while (edges.Q)
	            {
	                weight -= 2 * edgeWeights.F(edges.UR);
	                edges.P();
	            }
	            return weight;
	        }
	    }
	    
	    /// <summary>
	    /// Proposes groups of pages to combine, using a graph with one node per page and an edge
	    /// per pair of connected or cluster-sharing pages. Edges sit in a priority queue keyed by
	    /// MaxWeight minus their score; in priority mode nodes sit in a second queue keyed by
	    /// degree. After NextGroup, Reject or Accept must follow, and Accept replaces the group by
	    /// one node for the combined page.
	    /// </summary>
	    private class PageGroupFinder
	    {
	        private readonly KDL edgeQueue;
	        private readonly zaldaNia.jalsaTro.Algorithms.Graph pageGraph;
	        private readonly bool checkFullness;
	        private readonly int groupSize;
	        private KRR pageMap;
	        private KRR degrees;
	        private KDL nodeQueue;
	        private VAR currentNode;
	        private NXR edgeWeights;
	        private readonly UNR owner;
	        
	        internal PageGroupFinder(UNR owner, FXR pages, bool checkFullness, int groupSize)
	        {
	            this.owner = owner;
	            NXR priorities = UZL.W();
	            // Sized for every pair of pages.
	            edgeQueue = new KDL(pages.Count * pages.Count, priorities, priorities);
	            this.checkFullness = checkFullness;
	            pageGraph = BuildGraph(pages);
	            this.groupSize = groupSize;
	            if (owner.usePriorityQueue)
	            {
	                KRR nodePriorities = UZL.S();
	                nodeQueue = new KDL(pageGraph.XA, nodePriorities, nodePriorities);
	                IRR nodes = pageGraph.CA();
	                while (nodes.Q)
	                {
	                    VAR node = nodes.IR;
	                    nodeQueue.U(node, node.VR);
	                    nodes.P();
	                }
	                currentNode = (VAR) nodeQueue.V();
	            }
	        }
	        
	        public virtual int GroupSize
	        {
	            get
	            {
	                return groupSize;
	            }
	        }
	        
	        /// <summary>
	        /// Stores each page's degree from P and, for every pair of pages, the connection count
	        /// from R(graph). Pairs with neither connections nor a shared cluster get no edge.
	        /// Example: 3 connections, degrees 6 and 4 and one shared cluster give 60 + 25 and
	        /// priority 115.
	        /// </summary>
	        private zaldaNia.jalsaTro.Algorithms.Graph BuildGraph(FXR pages)
	        {
	            zaldaNia.jalsaTro.Algorithms.Graph graph = new zaldaNia.jalsaTro.Algorithms.Graph();
	            pageMap = UZL.S();
	            degrees = UZL.S();
	            ZY cursor = pages.QR();
	            while (cursor.Q)
	            {
	                JCR page = (JCR) cursor.AR;
	                VAR pageNode = graph.KR();
	                pageMap.D(pageNode, page);
	                degrees.P(pageNode, owner.P(page));
	                cursor.P();
	            }
	            VAR[] pageNodes = graph.OA();
	            edgeWeights = UZL.W();
	            for (int i = 0; i < pageNodes.Length - 1; i++)
	            {
	                zaldaNia.jalsaTro.Algorithms.Graph first = (zaldaNia.jalsaTro.Algorithms.Graph) pageMap.O(pageNodes[i]);
	                OOL connections = owner.R(first);
	                for (int j = i + 1; j < pageNodes.Length; j++)
	                {
	                    zaldaNia.jalsaTro.Algorithms.Graph second = (zaldaNia.jalsaTro.Algorithms.Graph) pageMap.O(pageNodes[j]);
	                    int count = 0;
	                    if (connections.O(second))
	                    {
	                        count = DOL.L((IConvertible) connections.K(second));
	                    }
	                    int clusterScore = owner.R(first, second, ClusterWeight);
	                    if (count > 0 || clusterScore > 0)
	                    {
	                        OXR edge = graph.GR(pageNodes[i], pageNodes[j]);
	                        edgeWeights.P(edge, count);
	                        int degreeSum = degrees.F(edge.Q) + degrees.F(edge.P);
	                        int score = UNR.R(count, degreeSum, ConnectionWeight) + clusterScore;
	                        SetWeight(edge, MaxWeight - score);
	                    }
	                }
	            }
	            return graph;
	        }
	        
	        /// <summary>
	        /// Pages of a rejected group leave the finder when fullness checking is on and they are
	        /// full; otherwise their queue priority is reset to their current degree.
	        /// </summary>
	        public virtual void Reject(UNR.PageGroup group)
	        {
	            IRR nodes = group.GetNodes().EA();
	            while (nodes.Q)
	            {
	                VAR node = nodes.IR;
	                JCR page = (JCR) pageMap.O(node);
	                if (checkFullness && owner.Q(page))
	                {
	                    RemoveNode(node);
	                }
	                else if (nodeQueue.O(node))
	                {
	                    nodeQueue.I(node, node.VR);
	                }
	                nodes.P();
	            }
	        }
	        
	        /// <summary>
	        /// Updates an edge already in the queue, or inserts it.
	        /// </summary>
	        public virtual void SetWeight(OXR edge, int weight)
	        {
	            if (edgeQueue.O(edge))
	            {
	                edgeQueue.I(edge, weight);
	                return;
	            }
	            edgeQueue.U(edge, weight);
	        }
	        
	        /// <summary>
	        /// Returns null once the page graph reports LA as 0. Without the priority queue, the
	        /// edge with the lowest priority gives a two-page group. With it, removed or edgeless
	        /// nodes are dropped until a connected node is current. The group then grows from that
	        /// node along its edges in ascending priority, adding each new neighbor and deleting
	        /// the edge used, and continues from the added neighbors until groupSize is reached or
	        /// none are left.
	        /// </summary>
	        public virtual UNR.PageGroup NextGroup()
	        {
	            if (pageGraph.LA == 0)
	            {
	                return null;
	            }
	            if (!owner.usePriorityQueue)
	            {
	                OXR edge = (OXR) edgeQueue.V();
	                return new UNR.PageGroup(owner, edge, (BXR) pageMap);
	            }
	            while (!pageGraph.WA(currentNode) || currentNode.VR == 0)
	            {
	                if (nodeQueue.O(currentNode))
	                {
	                    pageGraph.FR(currentNode);
	                    nodeQueue.D(currentNode);
	                }
	                currentNode = (VAR) nodeQueue.V();
	            }
	            TAR nodes = new TAR();
	            COL nodeSet = new COL();
	            nodes.K(currentNode);
	            nodeSet.K(currentNode);
	            int count = 1;
	            TAR pending = new TAR();
	            while (count < groupSize)
	            {
	                YXR edges = GetSortedEdges(currentNode);
	                PXR cursor = edges.ZA();
	                while (cursor.Q && count < groupSize)
	                {
	                    OXR edge = cursor.UR;
	                    if (!nodeSet.Contains(edge.Q))
	                    {
	                        count++;
	                        nodes.K(edge.Q);
	                        nodeSet.K(edge.Q);
	                        pending.K(edge.Q);
	                        edgeQueue.D(edge);
	                        pageGraph.DR(edge);
	                    }
	                    else if (!nodeSet.Contains(edge.P))
	                    {
	                        count++;
	                        nodes.K(edge.P);
	                        nodeSet.K(edge.P);
	                        pending.K(edge.P);
	                        edgeQueue.D(edge);
	                        pageGraph.DR(edge);
	                    }
	                    cursor.P();
	                }
	                if (count >= groupSize)
	                {
	                    break;
	                }
	                if (pending.P)
	                {
	                    break;
	                }
	                currentNode = pending.XL();
	            }
	            return new UNR.PageGroup(owner, nodes, nodeSet, (BXR) pageMap);
	        }
	        
	        private YXR GetSortedEdges(VAR node)
	        {
	            YXR edges = new YXR(node.DR());
	            edges.XA(new UNR.PageGroupFinder.EdgeWeightComparer(this));
	            return edges;
	        }
	        
	        /// <summary>
	        /// Adds a node for the combined page with the group's weight as degree, and moves every
	        /// edge to an outside neighbor onto it. When the neighbor is already linked to the new
	        /// node, the connection counts are summed into the existing edge. Each moved or updated
	        /// edge is scored again against the combined page, and the group's nodes are removed.
	        /// The new node becomes current, so the next group grows from it.
	        /// </summary>
	        public virtual VAR Accept(UNR.PageGroup group, JCR page)
	        {
	            VAR merged = pageGraph.KR();
	            pageMap.D(merged, page);
	            int weight = group.GetWeight(degrees, edgeWeights);
	            degrees.P(merged, weight);
	            IRR nodes = group.GetNodes().EA();
	            while (nodes.Q)
	            {
	                VAR node = nodes.IR;
	                YXR edges = new YXR(node.DR());
	                PXR cursor = edges.ZA();
	                while (cursor.Q)
	                {
	                    OXR edge = cursor.UR;
	                    VAR neighbor = edge.H(node);
	                    if (!group.Contains(neighbor))
	                    {
	                        zaldaNia.jalsaTro.Algorithms.Graph neighborPage = (zaldaNia.jalsaTro.Algorithms.Graph) pageMap.O(neighbor);
	                        OXR existing = merged.NR(neighbor);
	                        int degreeSum = degrees.F(neighbor) + weight;
	                        if (existing == null)
	                        {
	                            int score = UNR.R(edgeWeights.F(edge), degreeSum, ConnectionWeight) + owner.R(page, neighborPage, ClusterWeight);
	                            SetWeight(edge, MaxWeight - score);
	                            pageGraph.YR(edge, neighbor, merged);
	                        }
	                        else
	                        {
	                            int connections = edgeWeights.F(edge) + edgeWeights.F(existing);
	                            edgeWeights.P(existing, connections);
	                            int score = UNR.R(connections, degreeSum, ConnectionWeight) + owner.R(page, neighborPage, ClusterWeight);
	                            SetWeight(existing, MaxWeight - score);
	                        }
	                    }
	                    cursor.P();
	                }
	                RemoveNode(node);
	                nodes.P();
	            }
	            currentNode = merged;
	            return merged;
	        }
	        
	        /// <summary>
	        /// Takes the node's edges out of the edge queue, the node out of the node queue, and
	        /// the node out of the page graph.
	        /// </summary>
	        private void RemoveNode(VAR node)
	        {
	            PXR edges = node.DR();
	            while (edges.Q)
	            {
	                edgeQueue.D(edges.UR);
	                edges.P();
	            }
	            if (owner.usePriorityQueue)
	            {
	                if (nodeQueue.O(node))
	                {
	                    nodeQueue.D(node);
	                }
	            }
	            pageGraph.FR(node);
	        }
	        
	        /// <summary>
	        /// Orders edges by their current priority in the edge queue.
	        /// </summary>
	        private sealed class EdgeWeightComparer : IComparer
	        {
	            private readonly UNR.PageGroupFinder finder;
	            
	            public EdgeWeightComparer(UNR.PageGroupFinder finder)
	            {
	                this.finder = finder;
	            }
	            
	            public int Compare(object o1, object o2)
	            {
	                int first = finder.edgeQueue.F(o1);
	                int second = finder.edgeQueue.F(o2);
	                return MWR.J(first, second);
	            }
	        }
	    }
	    
	    /// <summary>
	    /// Flags the nodes of the smaller page in pairwise CombinePages.
	    /// </summary>
	    private sealed class SmallerPageNodesProvider : UB
	    {
	        private readonly COL members;
	        
	        public SmallerPageNodesProvider(COL members)
	        {
	            this.members = members;
	        }
	        
	        public override bool K(object R)
	        {
	            return members.Contains(R);
	        }
	    }
	    
	    /// <summary>
	    /// Identity id provider installed with cluster nodes by AddClusterNodes;
	    /// MergedClusterIdProvider below does the same for CopyClusterInfo.
	    /// </summary>
	    private sealed class ClusterIdProvider : UB
	    {
	        public ClusterIdProvider()
	        {
	        }
	        
	        public override object O(object R)
	        {
	            return R;
	        }
	    }
	    
	    private sealed class MergedClusterIdProvider : UB
	    {
	        public MergedClusterIdProvider()
	        {
	        }
	        
	        public override object O(object R)
	        {
	            return R;
	        }
	    }
	    
	    /// <summary>
	    /// Graph copier that keeps layoutContext in step. Every node, edge and label copy gets a
	    /// copy of its source's info; node and edge copies can also be registered under the
	    /// source's id. Per-element data is carried over, and graph-level providers are wrapped in
	    /// JHR. trackedNodes, when given, gains the copy of each of its members.
	    /// </summary>
	    private class PageCopier : BDR
	    {
	        private bool copyIds;
	        private COL trackedNodes;
	        private readonly UNR owner;
	        
	        public PageCopier(UNR owner, bool copyIds) : this(owner, copyIds, null)
	        {
	        }
	        
	        public PageCopier(UNR owner, bool copyIds, COL trackedNodes)
	        {
	            this.owner = owner;
	            this.copyIds = copyIds;
	            this.trackedNodes = trackedNodes;
	        }
	        
	        /// <summary>
	        /// Adding copies to trackedNodes lets callers that pass the set find the copies
	        /// afterwards.
	        /// </summary>
	        public override VAR V(zaldaNia.jalsaTro.Algorithms.Graph R, VAR L)
	        {
	            VAR copy = base.V(R, L);
	            if (trackedNodes != null && trackedNodes.Contains(L))
	            {
	                trackedNodes.K(copy);
	            }
	            UHR info = owner.layoutContext.K(L);
	            owner.layoutContext.KR(copy, new UNR.QHR(copy, info));
	            if (copyIds)
	            {
	                owner.layoutContext.MR(copy, info.F);
	            }
	            UNR.R((object) L, (object) copy);
	            return copy;
	        }
	        
	        protected override IGR XR(IGR R)
	        {
	            IGR copy = base.XR(R);
	            WHR info = owner.layoutContext.F(R);
	            owner.layoutContext.KR(copy, new UNR.DHR(copy, info));
	            return copy;
	        }
	        
	        protected override YGR RR(YGR R)
	        {
	            YGR copy = base.RR(R);
	            AHR info = owner.layoutContext.D(R);
	            owner.layoutContext.KR(copy, new UNR.FHR(copy, info));
	            return copy;
	        }
	        
	        public override OXR J(zaldaNia.jalsaTro.Algorithms.Graph R, VAR L, VAR S, OXR U)
	        {
	            OXR copy = base.J(R, L, S, U);
	            RHR info = owner.layoutContext.G(U);
	            owner.layoutContext.KR(copy, new UNR.ZHR(copy, info));
	            if (copyIds)
	            {
	                owner.layoutContext.MR(copy, info.M);
	            }
	            UNR.R((object) U, (object) copy);
	            return copy;
	        }
	        
	        /// <summary>
	        /// Every provider on the source except those under nonCopiedDataKeys is registered on
	        /// the copy as a JHR, so reads on the copy reach the input graph's values.
	        /// </summary>
	        public override void O(zaldaNia.jalsaTro.Algorithms.Graph R, zaldaNia.jalsaTro.Algorithms.Graph L)
	        {
	            base.O(R, L);
	            object[] keys = R.VR;
	            for (int i = 0; i < keys.Length; i++)
	            {
	                if (UNR.nonCopiedDataKeys.Contains(keys[i]))
	                {
	                    continue;
	                }
	                BXR provider = R.IR(keys[i]);
	                L.WL(keys[i], new UNR.JHR(owner, provider));
	            }
	        }
	    }
	}
}
