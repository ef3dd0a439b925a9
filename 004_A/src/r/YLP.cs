/*
 * Lays a graph out across fixed-size pages. CY checks that the four id data providers are
 * registered, then runs a fixed pipeline. Init builds the YLs model and the cluster tables.
 * CreatePages puts each source node on its own page and splits pages that do not fit, using
 * replacement, transit and reference nodes. CompactPages and CombinePages merge pages within the
 * time budget, and FinishPages re-lays out merged pages and records page numbers. The per-run
 * fields are valid only between Init and FinishPages. Nested info classes and CopyFactory keep ids
 * attached to copied nodes, edges and labels.
 */
using System;
using System.Collections;

namespace r
{
	public partial class YLP : EG
	{
		/// <summary>
		/// Like the other keys below, this is a fixed string set in the static constructor and
		/// placed in excludedKeys. CopyFactory.n and CopyOwnData therefore skip its map when they
		/// wrap or copy graph data.
		/// </summary>
		public static readonly object NODE_CLUSTER_ID_DPKEY;
		/// <summary> 
		/// The key for registering the data provider that provides the IDs of the nodes.
		/// </summary>
		/// <remarks>
		/// Using this key is required.
		/// </remarks>
		public static readonly object NODE_ID_DPKEY;
		/// <summary>
		/// The key for registering the data provider that provides the IDs of the edges.
		/// </summary>
		/// <remarks>
		/// Using this key is required.
		/// </remarks>
		public static readonly object EDGE_ID_DPKEY;
		/// <summary>
		/// The key for registering the data provider that provides the IDs of the edge labels.
		/// </summary>
		/// <remarks>
		/// Using this key is required.
		/// </remarks>
		public static readonly object EDGE_LABEL_ID_DPKEY;
		/// <summary>
		/// The key for registering the data provider that provides the IDs of the node labels.
		/// </summary>
		/// <remarks>
		/// Using this key is required.
		/// </remarks>
		public static readonly object NODE_LABEL_ID_DPKEY;
		/// <summary>
		/// Optional key: EdgeTypeInfo reads it from the edge's graph and stores null when no map is
		/// registered.
		/// </summary>
		public static readonly object EDGE_TYPE_DPKEY;
		/// <summary>
		/// Hierarchy keys and this class's id keys; maps under these keys are left as they are, not
		/// layered, when a page is copied.
		/// </summary>
		private static readonly EN excludedKeys;
		/// <summary>
		/// Limits that pages are checked against: the code compares widths with pageSize.v and
		/// heights with pageSize.t. The default is 1000 by 1000.
		/// </summary>
		private Ya pageSize;
		/// <summary>
		/// Budget in milliseconds, counted from startTime. long.MaxValue turns off the time checks
		/// in RemainingTime.
		/// </summary>
		private long timeLimit;
		/// <summary>
		/// Stored EdgeLabelDistribution value. 0 disables cluster handling in InitClusters; 2 makes
		/// AddClusterNodes consider nodes of every type.
		/// </summary>
		private sbyte distribution;
		/// <summary>
		/// When true, CreatePages runs a second, outgoing MergePages pass on the parts of split
		/// pages.
		/// </summary>
		private bool extraMergePass;
		private int routeEdgesWithin;
		private bool gridMode;
		private EU rayCreator;
		/// <summary>
		/// Makes RemoveMetaNode also drop merged meta nodes from PageMerger's second queue.
		/// </summary>
		private bool pruneMerged;
		private YLd pageMinimizer;
		private YLj edgeLayouter;
		/// <summary>
		/// Set by Init. RemainingTime and HasTimeLeft measure elapsed time from this point.
		/// </summary>
		private long startTime;
		/// <summary>
		/// Working list of pages. CreatePages fills it, merging replaces entries, and FinishPages
		/// swaps in the final list.
		/// </summary>
		private tB pages;
		private tx sourceGraph;
		private YLs model;
		/// <summary>
		/// Maps each page to the set of cluster ids placed on it. ClusterScore and ShareCluster
		/// compare these sets when deciding merges.
		/// </summary>
		private EL pageClusters;
		/// <summary>
		/// Pages produced by merging or reference routing. Only these are copied and laid out again
		/// in FinishPages.
		/// </summary>
		private EN mergedPages;
		/// <summary>
		/// Bounds per page, filled lazily by GetBounds and directly by FitsOnPage and Combine. It
		/// is dropped per page only in RemovePage.
		/// </summary>
		private EL boundsCache;
		/// <summary>
		/// Maps a node id to the id of its parent group, or to null for top-level nodes. It stays
		/// null whenever cluster handling is off, and most cluster helpers return early on that.
		/// </summary>
		private EL clusterOfNode;
		/// <summary>
		/// Maps a cluster id to the NB.h data of its group node in the source graph.
		/// </summary>
		private EL clusterData;
		static YLP() {
			NODE_CLUSTER_ID_DPKEY = (object)"y.layout.multipage.MultiPageLayouter.NODE_CLUSTER_ID_DPKEY";
			NODE_ID_DPKEY = (object)"y.layout.multipage.MultiPageLayouter.NODE_ID_DPKEY";
			EDGE_ID_DPKEY = (object)"y.layout.multipage.MultiPageLayouter.EDGE_ID_DPKEY";
			EDGE_LABEL_ID_DPKEY = (object)"y.layout.multipage.MultiPageLayouter.EDGE_LABEL_ID_DPKEY";
			NODE_LABEL_ID_DPKEY = (object)"y.layout.multipage.MultiPageLayouter.NODE_LABEL_ID_DPKEY";
			EDGE_TYPE_DPKEY = (object)"y.layout.multipage.MultiPageLayouter.EDGE_TYPE_DPKEY";
			excludedKeys = new EN();
			excludedKeys.Add(NB.B);
			excludedKeys.Add(NB.S);
			excludedKeys.Add(NB.V);
			excludedKeys.Add(NB.h);
			excludedKeys.Add(NB.I);
			excludedKeys.Add(NODE_CLUSTER_ID_DPKEY);
			excludedKeys.Add(NODE_ID_DPKEY);
			excludedKeys.Add(EDGE_ID_DPKEY);
			excludedKeys.Add(EDGE_LABEL_ID_DPKEY);
			excludedKeys.Add(NODE_LABEL_ID_DPKEY);
			excludedKeys.Add(EDGE_TYPE_DPKEY);
		}

		/// <summary>
		/// Creates a new layouter object.
		/// </summary>
		/// <param name="layouter">The core layouter.</param>
		public YLP(Ez layouter):base(layouter) {
			// The ray creator is used for layout only when GridMode is on, and it gets the core
			// layouter assigned just before each run.
			rayCreator = new CR();
			((CR) rayCreator).Q = false;
			pageSize = new Ya(1000.0,1000.0);
			timeLimit = long.MaxValue;
			// Default 2 keeps cluster handling on and lets every node type join clusters in
			// AddClusterNodes.
			distribution = 2;
			pruneMerged = true;
		}

		public virtual bool GridMode {
			get {
				return gridMode;
			}
			set {
				gridMode = value;
			}
		}

		/// <summary>
		/// Creates the default <see cref="YLd"/>.
		/// </summary>
		/// <value>
		/// This implementation creates a <see cref="YLR"/> instance.
		/// </value>
		protected virtual YLd BuildPageMinimizer() {
			return new YLR();
		}

		/// <summary>
		/// Created lazily through BuildPageMinimizer on first read, so a subclass override or an
		/// explicit set takes effect before the first layout.
		/// </summary>
		public virtual YLd PageMinimizer {
			get {
				if(pageMinimizer == null) {
					pageMinimizer = BuildPageMinimizer();
				}
				return pageMinimizer;
			}
			set {
				this.pageMinimizer = value;
			}
		}

		public virtual YLj EdgeLayouter {
			get {
				return edgeLayouter;
			}
			set {
				this.edgeLayouter = value;
			}
		}

		/// <summary>
		/// Stored as an integer and cast back to YLV. A value outside sbyte range does not survive
		/// the cast on set.
		/// </summary>
		public virtual YLV RouteEdgesWithin {
			get {
				return (YLV) routeEdgesWithin;
			}
			set {
				this.routeEdgesWithin = (sbyte) value;
			}
		}

		/// <summary>
		/// Held in distribution, so the values 0 and 2 change cluster handling as described on that
		/// field.
		/// </summary>
		public virtual YLw EdgeLabelDistribution {
			get {
				return (YLw) distribution;
			}
			set {
				this.distribution = (sbyte) value;
			}
		}

		/// <summary>
		/// The time in milliseconds the layouter may take, defaults to <see cref="long.MaxValue"/>.
		/// </summary>
		public virtual long TimeLimitInMilliseconds {
			get {
				return timeLimit;
			}
			set {
				this.timeLimit = value;
			}
		}

		public virtual EU RayCreator {
			get {
				return rayCreator;
			}
			set {
				this.rayCreator = value;
			}
		}

		/// <summary>
		/// Only the reference is kept, so later changes to the assigned Ya object affect later fit
		/// checks.
		/// </summary>
		public virtual Ya PageSize {
			get {
				return pageSize;
			}
			set {
				pageSize = value;
			}
		}

		/// <summary>
		/// Must run before anything that reads model or the per-run maps. It resets state left by
		/// an earlier CY call.
		/// </summary>
		private void Init(tx graph) {
			startTime = tP.m();
			sourceGraph = graph;
			model = new YLs(graph, this);
			mergedPages = new EN();
			pages = new tB();
			boundsCache = new EL();
			// Called after model is built because InitClusters resolves node ids through model.BB.
			InitClusters();
		}

		/// <summary>
		/// Splits the remaining budget between two steps. With 10000 ms left, MergePages gets tP.MH
		/// of 7000, and Ib gets half of whatever then remains.
		/// </summary>
		private void CompactPages() {
			if(HasTimeLeft()) {
				MergePages(pages,tP.MH(RemainingTime() * 0.7),false,true,2);
			}
			if(HasTimeLeft()) {
				Ib(6,tP.MH(RemainingTime() * 0.5));
			}
		}

		/// <summary>
		/// Each step runs only while time is left. ResolveReferences gets the remaining budget at
		/// that point as its own limit.
		/// </summary>
		private void CombinePages() {
			if(HasTimeLeft()) {
				MergeReferencingPages(true,pages);
			}
			if(HasTimeLeft()) {
				MergeSmallPages(pages);
			}
			if(HasTimeLeft()) {
				ResolveReferences(pages,RemainingTime());
			}
		}

		/// <summary>
		/// Shared pattern of the Create methods: model.m(graph) comes first, PageMinimizer builds
		/// the element, its info is attached with On, and OI registers the element under itself as
		/// id.
		/// </summary>
		private Yz CreateProxyEdge(tx graph, tK source, tK target, Yz edge, bool outpage) {
			model.m(graph);
			object id = model.IM(edge).Y;
			Yz proxy = PageMinimizer.C(model,source,target,id,outpage);
			model.On(proxy,new EdgeInfo(proxy,(object)proxy,id,model));
			model.OI(proxy,(object)proxy);
			return proxy;
		}

		/// <summary>
		/// Builds a reference node that carries the ids of every edge on path. EdgeTypeInfo is
		/// taken from the path's edge returned by path.l().
		/// </summary>
		private tK CreateReferenceNode(tx graph, td path, tK supernode) {
			model.m(graph);
			object id = model.BB(supernode);
			tK node = PageMinimizer.kI(model,CollectEdgeIds(path),id);
			EdgeTypeInfo typeInfo = new EdgeTypeInfo(this,path.l());
			model.On(node,new NodeInfo(node,(object)node,(object)typeInfo,id,model));
			model.OI(node,(object)node);
			return node;
		}

		/// <summary>
		/// Collects the Y ids that the model holds for the edges of path, in path order.
		/// </summary>
		private YR CollectEdgeIds(td path) {
			YR ids = new YR();
			for(tY edges = path.t(); edges.I; edges.X()) {
				YLf info = model.IM(edges.C);
				ids.Add(info.Y);
			}
			return ids;
		}

		private tK CreateReplacementNode(tx graph, tK node) {
			model.m(graph);
			NodeInfo info = (NodeInfo) model.IS(node);
			tK replacement = PageMinimizer.OE(model,info.representedId);
			// For a type-0 original the represented id is its own Id. For anything else the
			// represented id is inherited, so a replacement of a replacement still points at the
			// first original.
			object representedId = ((sbyte) info.Type == 0) ? info.Id : info.representedId;
			NodeInfo replacementInfo = new NodeInfo(replacement,(object)replacement,(object)null,representedId,(sbyte)2,model);
			model.On(replacement,replacementInfo);
			model.OI(replacement,(object)replacement);
			return replacement;
		}

		/// <summary>
		/// Unlike the other Create methods, this adds the node straight to graph. Its NodeInfo has
		/// type code 1 and represents the id of node.
		/// </summary>
		private tK CreateDummyNode(tx graph, tK node) {
			tK dummy = graph.s();
			graph.t(dummy,30.0,30.0);
			object id = model.BB(node);
			model.On(dummy,new NodeInfo(dummy,(object)dummy,id,model));
			model.OI(dummy,(object)dummy);
			return dummy;
		}

		/// <summary>
		/// The new edge's info has type code 2 and uses the edge itself as id. The id passed to the
		/// minimizer is that of the replaced node old.
		/// </summary>
		private Yz CreateReplacementEdge(tx graph, tK source, tK target, tK old) {
			model.m(graph);
			object id = model.BB(old);
			Yz newEdge = PageMinimizer.Qv(model,source,target,id);
			model.On(newEdge,new EdgeInfo(newEdge,(object)newEdge,(sbyte)2,model));
			model.OI(newEdge,(object)newEdge);
			return newEdge;
		}

		/// <summary>
		/// The copy reuses all of old's EdgeInfo fields, including replacedId. Only the minimizer
		/// call uses the id of referencingDummy.
		/// </summary>
		private Yz CopyEdge(tx graph, tK source, tK target, Yz old, tK referencingDummy) {
			model.m(graph);
			YLf info = model.IM(old);
			object id = model.BB(referencingDummy);
			Yz copy = PageMinimizer.v(model,source,target,info.Y,id);
			model.On(copy,new EdgeInfo(copy,info));
			model.OI(copy,(object)copy);
			return copy;
		}

		/// <summary>
		/// Creates a type-3 node and stores it as node's referenceId, so the replacement and its
		/// transit node can be found from each other.
		/// </summary>
		private tK CreateTransitNode(tx graph, tK node) {
			model.m(graph);
			object id = model.BB(node);
			tK transit = PageMinimizer.OL(model,id);
			model.On(transit,new NodeInfo(transit,(object)transit,id,(sbyte)3,model));
			model.OI(transit,(object)transit);
			NodeInfo info = (NodeInfo) model.IS(node);
			info.referenceId = transit;
			return transit;
		}

		/// <summary>
		/// Rebuilds each label of original on copy. Label info is registered only when the model
		/// already had info for the source label, so unlabeled copies stay untracked.
		/// </summary>
		internal static void CopyEdgeLabels(Yz original, Yz copy, YLs layoutModel) {
			iR[] labels = ((tx) original.L).Qg(original);
			if(labels == null || labels.Length == 0) {
				return;
			}
			for(int i = 0; i < labels.Length; i++) {
				xY label = new xY();
				label.f = labels[i].f;
				((xt) label).t = labels[i].t;
				label.v = labels[i].a;
				label.C = labels[i].C;
				YLB labelInfo = layoutModel.IF(labels[i]);
				if(labelInfo != null) {
					layoutModel.On((iR) label,new EdgeLabelInfo((iR) label,labelInfo));
				}
				layoutModel.e((iR) label,copy);
			}
		}

		/// <summary>
		/// Performs the actual layout of all pages.
		/// </summary>
		/// <param name="graph">The graph to be laid out.</param>
		/// <returns>The result holding all produced pages.</returns>
		public virtual YLa CY(tx graph) {
			// All four id providers are required. Missing ones fail fast here; kh only reports the
			// same condition as false.
			if(graph.QA(NODE_ID_DPKEY) == null) {
				throw new ArgumentException("DataProvider NODE_ID_DPKEY is not registered!");
			}
			if(graph.QA(EDGE_ID_DPKEY) == null) {
				throw new ArgumentException("DataProvider EDGE_ID_DPKEY is not registered!");
			}
			if(graph.QA(NODE_LABEL_ID_DPKEY) == null) {
				throw new ArgumentException("DataProvider NODE_LABEL_ID_DPKEY is not registered!");
			}
			if(graph.QA(EDGE_LABEL_ID_DPKEY) == null) {
				throw new ArgumentException("DataProvider EDGE_LABEL_ID_DPKEY is not registered!");
			}
			// When the graph's i flag is set, the result is empty and no model or page state is
			// created.
			if(((zaldaNia.jalsaTro.Algorithms.Graph) graph).i) {
				YLa emptyLayout = new YLa();
				return emptyLayout;
			}
			// The order matters: Init sets the fields that all later steps read, and FinishPages
			// clears the cluster state they rely on.
			Init(graph);
			CreatePages();
			CompactPages();
			CombinePages();
			FinishPages();
			YLa layout = new YLa(pages,(YLq) model);
			// Cleared after YLa takes them, so this instance does not keep the result alive.
			pages = null;
			model = null;
			return layout;
		}

		/// <summary>
		/// Produces the final page list. Each merged page is copied without id registration, laid
		/// out again, and used only if it still fits. Other pages, including merged pages whose
		/// copy does not fit, are kept as they are.
		/// </summary>
		private void FinishPages() {
			tB finished = new tB();
			for(int i = 0; i < pages.Count; i++) {
				tx page = (tx) pages.A(i);
				if(mergedPages.Contains(page)) {
					// The copy gets the page's cluster maps before layout so that groups survive
					// the re-layout.
					tx copy = CopyGraph(page);
					TransferClusterData(page,copy);
					LayoutPage(copy);
					if(FitsOnPage(copy)) {
						finished.Add(copy);
						for(tE nodes = copy.xh(); nodes.I; nodes.X()) {
							NodeInfo info = (NodeInfo) model.IS(nodes.J);
							// The copy replaces the page, so the original ids are registered for
							// the copied nodes. Each index adds one page to finished, so pageNo
							// equals the page's position in the result.
							model.OI(info.node,info.Id);
							info.pageNo = i;
						}
						for(tY edges = copy.xP(); edges.I; edges.X()) {
							EdgeInfo info = (EdgeInfo) model.IM(edges.C);
							model.OI(info.edge,info.Id);
						}
						continue;
					}
				}
				finished.Add(page);
				for(tE nodes = page.xh(); nodes.I; nodes.X()) {
					NodeInfo info = (NodeInfo) model.IS(nodes.J);
					info.pageNo = i;
				}
			}
			// From here on, the cluster and bounds state is gone. Cluster helpers return early,
			// and GetBounds must not be called after this point.
			pages = finished;
			pageClusters = null;
			mergedPages = null;
			boundsCache = null;
			clusterOfNode = null;
			clusterData = null;
		}

		/// <summary>
		/// Deletes group nodes for which hierarchy.Ca(node).W holds. Nothing happens when the graph
		/// has no hierarchy maps.
		/// </summary>
		private void RemoveEmptyGroups(tx graph) {
			if(!Kx.CR(graph)) {
				return;
			}
			Kx hierarchy = new Kx(graph);
			for(tE nodes = graph.xh(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				if(hierarchy.CT(node) && hierarchy.Ca(node).W) {
					((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(node);
				}
			}
			hierarchy.Ca();
		}

		/// <summary>
		/// Scans pages in order for nodes of type YLG.q whose referenced node was seen earlier on
		/// the same page, and joins each such pair through RouteReferenceEdges. A page that changes
		/// is marked as merged so that FinishPages lays it out again.
		/// </summary>
		private void ResolveReferences(tB pageList, long tillTime) {
			long start = tP.m();
			tN visitedOnPage = ER.m();
			for(int i = 0; i < pageList.Count; i++) {
				tx page = (tx) pageList.A(i);
				bool changed = false;
				// Iterates over a snapshot because RouteReferenceEdges deletes the paired nodes
				// while the scan runs.
				for(tE nodes = new tt(page.xh()).j(); nodes.I; nodes.X()) {
					tK node = nodes.J;
					NodeInfo info = (NodeInfo) model.IS(node);
					if(info.Type != YLG.q) {
						continue;
					}
					tK referenced = model.j(info.referenceId);
					// Marks are i + 1 rather than i, so the first page cannot be confused with an
					// unmarked node that reads as 0. Example: a partner seen on page 3 carries 4.
					if(visitedOnPage.K((object) referenced) == i + 1) {
						model.m(page);
						bool routed = RouteReferenceEdges(referenced,node,CollectReplacedIds(node),model);
						if(routed) {
							mergedPages.Add(page);
							changed = true;
						}
					}
					// The mark is set after the check, so the second node of a pair finds the
					// first but not the other way round.
					visitedOnPage.K((object) node,i + 1);
					// tillTime counts from this method's own start. When it is exceeded, the
					// current page still gets its groups cleaned before the early return.
					if(!IsWithinLimit(start,tillTime)) {
						if(changed) {
							RemoveEmptyGroups(page);
						}
						return;
					}
				}
				if(changed) {
					RemoveEmptyGroups(page);
				}
			}
		}

		/// <summary>
		/// Returns the replacedId of each edge listed by target.SB().
		/// </summary>
		private YR CollectReplacedIds(tK target) {
			YR res = new YR();
			for(tY inedges = target.SB(); inedges.I; inedges.X()) {
				EdgeInfo e = (EdgeInfo) model.IM(inedges.C);
				res.Add(e.replacedId);
			}
			return res;
		}

		/// <summary>
		/// Replaces the pair source/target with direct edges via JoinReferenceEdges. Those edges
		/// are then routed within a page-sized area centered on the bounds that U computes for the
		/// graph with them.
		/// </summary>
		protected virtual bool RouteReferenceEdges(tK source, tK target, YR replacedIds, YLs layoutModel) {
			tx graph = layoutModel.b;
			td joined = JoinReferenceEdges(source,target,graph,true);
			EN joinedEdges = new EN((tf) joined);
			YC bounds = U(graph,null,new EdgeFilter(joinedEdges));
			YN center = new YN(bounds.d,bounds.r);
			// Example: bounds centered at (700, 400) with a 1000 by 1000 page give an area from
			// (200, -100), 1000 wide and 1000 tall.
			Yq area = new Yq(center.be - pageSize.v * 0.5,center.T - pageSize.t * 0.5,pageSize.v,pageSize.t);
			Yo selection = new SelectedEdgeFilter(joinedEdges);
			model.m(graph);
			RouteEdgesAround(graph,selection,area);
			return true;
		}

		/// <summary>
		/// Small pages count as fitting without a bounds check. Otherwise the page's bounds must
		/// stay within both page limits, and the bounds are cached for later size queries.
		/// </summary>
		private bool FitsOnPage(tx page) {
			int count = 0;
			int dummies = 0;
			// The loop stops once four counted nodes are seen, because only counts up to 3 change
			// the outcome. Nodes of type YLG.B are not counted.
			for(tE nodes = page.xh(); nodes.I && count <= 3; nodes.X()) {
				YLh info = model.IS(nodes.J);
				if(info.L == YLG.B) {
					continue;
				}
				count++;
				if(info.L == YLG.D) {
					dummies++;
				}
			}
			// Example: two counted nodes fit at once. Three fit only when at least one of them is
			// of type YLG.D. Four or more always reach the bounds check.
			if(count <= 2 || (count == 3 && dummies > 0)) {
				return true;
			}
			YC bounds = Ns.W(page,page.xh(),page.xP(),true);
			// Overwrites any older cache entry, since the page may have been laid out again since
			// it was cached.
			boundsCache.A(page,bounds);
			if(!(bounds.i <= pageSize.v)) {
				return false;
			}
			return bounds.B <= pageSize.t;
		}

		/// <summary>
		/// Tries vertical and then horizontal stacking with a 0.8 similarity ratio first, then
		/// repeats both with no ratio requirement. Well-matched pairs are therefore combined before
		/// any pair.
		/// </summary>
		private void MergeSmallPages(tB pageList) {
			MergePagePairs(false,0.8,0.8,pageList);
			MergePagePairs(true,0.8,0.8,pageList);
			MergePagePairs(false,0.8,0.0,pageList);
			MergePagePairs(true,0.8,0.0,pageList);
		}

		/// <summary>
		/// Vertical then horizontal, each with pages under 80 percent fill and no size-ratio
		/// requirement.
		/// </summary>
		private void MergeReferencingPages(bool onlyReferences, tB pageList) {
			MergeReferencingPages(false,0.8,0.0,onlyReferences,pageList);
			MergeReferencingPages(true,0.8,0.0,onlyReferences,pageList);
		}

		/// <summary>
		/// Merges small pages with the pages their nodes reference. After each successful merge,
		/// the candidate list is rebuilt and scanned again. The loop ends when a full pass merges
		/// nothing.
		/// </summary>
		private void MergeReferencingPages(bool horizontal, double maxFill, double minRatio, bool onlyReferences, tB pageList) {
			tB candidates = SelectSmallPages(horizontal,maxFill,pageList);
			EN candidateSet = new EN((tf) candidates);
			bool merged = true;
			while(merged && !candidates.Empty) {
				merged = false;
				// The last candidate is not used as a starting page. It can still be reached as a
				// partner of an earlier one.
				for(int i = 0; !merged && i < candidates.Count - 1; i++) {
					tx page = (tx) candidates.A(i);
					tB partners = FindReferencedPages(page,horizontal,candidateSet,onlyReferences);
					for(int j = 0; !merged && j < partners.Count; j++) {
						tx partner = (tx) partners.A(j);
						tx combined = TryCombine(page,partner,horizontal,minRatio);
						if(combined != null) {
							RemovePage(page,pageList);
							RemovePage(partner,pageList);
							pageList.Add(combined);
							mergedPages.Add(combined);
							merged = true;
						}
					}
				}
				// Rebuilt because the merged pages are gone and the combined page may itself still
				// be small.
				candidates = SelectSmallPages(horizontal,maxFill,pageList);
				candidateSet = new EN((tf) candidates);
			}
		}

		/// <summary>
		/// Detaches the model info of every node, edge and label on page before page.xr(), then
		/// drops page from the list and from every per-page table. Pass null for pageList when the
		/// caller keeps its own list.
		/// </summary>
		private void RemovePage(tx page, tB pageList) {
			for(tE nodes = page.xh(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				model.On(nodes.J,(YLh) null);
				Nq[] labels = page.Qu(node);
				for(int i = 0; i < labels.Length; i++) {
					model.On(labels[i],(YLi) null);
				}
			}
			for(tY edges = page.xP(); edges.I; edges.X()) {
				Yz edge = edges.C;
				model.On(edge,(YLf) null);
				iR[] labels = page.Qg(edge);
				for(int i = 0; i < labels.Length; i++) {
					model.On(labels[i],(YLB) null);
				}
			}
			if(pageList != null) {
				pageList.Remove(page);
			}
			mergedPages.Remove(page);
			boundsCache.kQ((object) page);
			if(pageClusters != null) {
				pageClusters.kQ((object) page);
			}
			// Runs last, so the element enumerations above still see the page's contents.
			page.xr();
		}

		/// <summary>
		/// Same restart-after-merge loop as MergeReferencingPages, but it tries every pair of small
		/// pages rather than only pages linked by references.
		/// </summary>
		private void MergePagePairs(bool horizontal, double maxFill, double minRatio, tB pageList) {
			tB candidates = SelectSmallPages(horizontal,maxFill,pageList);
			bool merged = true;
			while(merged && !candidates.Empty) {
				merged = false;
				for(int i = 0; !merged && i < candidates.Count - 1; i++) {
					tx page = (tx) candidates.A(i);
					for(int j = i + 1; !merged && j < candidates.Count; j++) {
						tx partner = (tx) candidates.A(j);
						tx combined = TryCombine(page,partner,horizontal,minRatio);
						if(combined != null) {
							RemovePage(page,pageList);
							RemovePage(partner,pageList);
							pageList.Add(combined);
							mergedPages.Add(combined);
							merged = true;
						}
					}
				}
				candidates = SelectSmallPages(horizontal,maxFill,pageList);
			}
		}

		/// <summary>
		/// Example for horizontal: widths 400 and 500 give 950 including the 50 gap, which is
		/// within a 1000 width. Heights 300 and 400 then give a ratio of 0.75, which passes with
		/// minRatio 0.0 but fails with 0.8. The vertical case swaps the roles of width and height.
		/// </summary>
		private tx TryCombine(tx first, tx second, bool horizontal, double minRatio) {
			if(horizontal) {
				double width = GetWidth(first) + GetWidth(second) + 50.0;
				if(!(width <= pageSize.v)) {
					return null;
				}
				double heightRatio = GetHeight(first) < GetHeight(second) ? GetHeight(first) / GetHeight(second) : GetHeight(second) / GetHeight(first);
				if(!(heightRatio >= minRatio)) {
					return null;
				}
				return Combine(first,second,horizontal);
			}
			double height = GetHeight(first) + GetHeight(second) + 50.0;
			if(!(height <= pageSize.t)) {
				return null;
			}
			double widthRatio = GetWidth(first) < GetWidth(second) ? GetWidth(first) / GetWidth(second) : GetWidth(second) / GetWidth(first);
			if(!(widthRatio >= minRatio)) {
				return null;
			}
			return Combine(first,second,horizontal);
		}

		/// <summary>
		/// Copies both pages into a new graph, first at the origin and second after it with a 50
		/// gap. The combined bounds are computed from the stored sizes rather than measured.
		/// </summary>
		private tx Combine(tx first, tx second, bool horizontal) {
			tx combined = new Es();
			CM copier = new CM(new CopyFactory(this,true));
			YN firstOrigin = GetOrigin(first);
			// Ns.l is passed the negated origin of first, so its offsets match placing first at
			// (0, 0) before the copy.
			Ns.l(first,first.xh(),-firstOrigin.be,-firstOrigin.T);
			copier.QZ((zaldaNia.jalsaTro.Algorithms.Graph) first,(zaldaNia.jalsaTro.Algorithms.Graph) combined);
			YN secondOrigin = GetOrigin(second);
			YN offset;
			ta bounds;
			if(horizontal) {
				// The x offset starts from first's width plus the 50 gap, for example 450 for a
				// 400-wide first page, before EL.u and tP.MR are applied.
				offset = new YN(EL.u(GetWidth(first) + 50.0,'\u000E',51),0.0);
				bounds = new ta(0,0,tP.MR(EL.u(GetWidth(first) + GetWidth(second) + 50.0,'ʮ',659)),tP.MR(EL.u(Vf.d(GetHeight(first),GetHeight(second),781,891),'Ñ',236)));
			} else {
				offset = new YN(0.0,EL.u(GetHeight(first) + 50.0,'ˏ',754));
				bounds = new ta(0,0,tP.MR(EL.u(Vf.d(GetWidth(first),GetWidth(second),271,377),'ʄ',697)),tP.MR(EL.u(GetHeight(first) + GetHeight(second) + 50.0,'Ͽ',962)));
			}
			// The shift is the target offset minus second's current origin. Note that this call,
			// like the one for first, works on the source page graphs.
			Ns.l(second,second.xh(),offset.be - secondOrigin.be,offset.T - secondOrigin.T);
			copier.QZ((zaldaNia.jalsaTro.Algorithms.Graph) second,(zaldaNia.jalsaTro.Algorithms.Graph) combined);
			TransferClusterData(combined,first,second);
			// Caching here means later size checks on the combined page do not run Ns.W.
			boundsCache.A(combined,bounds);
			return combined;
		}

		/// <summary>
		/// Measures a page with Ns.W once and then serves the cached value. Pages that change size
		/// after caching keep the stale entry unless FitsOnPage overwrites it.
		/// </summary>
		private YC GetBounds(tx page) {
			YC bounds = (YC) boundsCache.kP(page);
			if(bounds == null) {
				bounds = Ns.W(page,page.xh(),page.xP(),true);
				boundsCache.A(page,bounds);
			}
			return bounds;
		}

		private YN GetOrigin(tx page) {
			YC bounds = GetBounds(page);
			return new YN(bounds.a,bounds.I);
		}

		private double GetWidth(tx page) {
			return GetBounds(page).i;
		}

		private double GetHeight(tx page) {
			return GetBounds(page).B;
		}

		/// <summary>
		/// Selects pages whose width share (horizontal) or height share (vertical) of the page size
		/// is below maxFill. Example: with maxFill 0.8, a 790 width on a 1000 page qualifies and
		/// 800 does not. The selection is then sorted with PageSizeComparer.
		/// </summary>
		private tB SelectSmallPages(bool horizontal, double maxFill, tB pageList) {
			tB selected = new tB();
			for(int i = 0; i < pageList.Count; i++) {
				tx page = (tx) pageList.A(i);
				if(horizontal) {
					if(GetWidth(page) / pageSize.v < maxFill) {
						selected.Add(page);
					}
				} else if(GetHeight(page) / pageSize.t < maxFill) {
					selected.Add(page);
				}
			}
			EP.o(selected,new PageSizeComparer(this,horizontal));
			return selected;
		}

		/// <summary>
		/// Collects distinct pages other than page that hold a node referenced from page and are in
		/// candidates. With onlyReferences set, only nodes of type YLG.q count.
		/// </summary>
		private tB FindReferencedPages(tx page, bool horizontal, EN candidates, bool onlyReferences) {
			EN found = new EN();
			tB result = new tB();
			for(tE nodes = page.xh(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				NodeInfo info = (NodeInfo) model.IS(node);
				tK referenced = model.j(info.referenceId);
				if(referenced == null) {
					continue;
				}
				if(onlyReferences && info.Type != YLG.q) {
					continue;
				}
				zaldaNia.jalsaTro.Algorithms.Graph other = referenced.B;
				if((object) other == (object) page) {
					continue;
				}
				if(!candidates.Contains(other) || found.Contains(other)) {
					continue;
				}
				result.Add(other);
				found.Add(other);
			}
			EP.o(result,new PartnerComparer(this,horizontal));
			return result;
		}

		/// <summary>
		/// Builds the initial pages. Each source node not of type YLG.B is copied alone onto a page
		/// and laid out. Pages that do not fit are split. Pages of grouped nodes are gathered per
		/// groupKey and merged group by group at the end.
		/// </summary>
		private void CreatePages() {
			YR clusterKeys = new YR();
			EL clusterPages = new EL();
			CM copier = new CM(new CopyFactory(this,true));
			tB allPages = new tB();
			for(tE nodes = sourceGraph.xh(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				NodeInfo info = (NodeInfo) model.IS(node);
				// Nodes of type YLG.B get no page of their own.
				if(info.Type == YLG.B) {
					continue;
				}
				// CopyNode passes only this node to the copier, so the new page starts with the
				// single node.
				tx page = CopyNode(node,copier);
				oq(page);
				AddClusterNodes(page);
				LayoutPage(page);
				// A fitting page goes either to pages directly or to its group's list. allPages
				// gets it in both cases so that LinkPairs sees it.
				if(FitsOnPage(page)) {
					if(info.groupKey == null) {
						pages.Add(page);
					} else {
						if(!clusterPages.Qb(info.groupKey)) {
							clusterPages.A(info.groupKey,new tB());
							clusterKeys.Add(info.groupKey);
						}
						((tB) clusterPages.kP(info.groupKey)).Add(page);
					}
					allPages.Add(page);
					continue;
				}
				// Resets level to 0 so that SplitPage numbers the replacement levels from this
				// original.
				tK original = model.j(info.Id);
				NodeInfo originalInfo = (NodeInfo) model.IS(original);
				originalInfo.level = 0;
				// SplitOff moves the other nodes to a new part. The returned replacement lives in
				// that part, so split.B is the part's graph.
				tK split = SplitOff(page,original);
				tB parts = new tB();
				parts.P(SplitReferencing((tx) split.B,original,model.BB(split)));
				AddClusterNodes(page);
				LayoutPage(page);
				// After the reference part is split off, what is left on page is laid out again
				// and split further around the original itself.
				parts.P(SplitPage(page,info.Id));
				// For grouped nodes, the page holding the original moves from parts to the group
				// list and is merged later with its group.
				if(info.groupKey != null) {
					tx ownPage = (tx) model.j(info.Id).B;
					allPages.Add(ownPage);
					parts.Remove(ownPage);
					if(!clusterPages.Qb(info.groupKey)) {
						clusterPages.A(info.groupKey,new tB());
						clusterKeys.Add(info.groupKey);
					}
					((tB) clusterPages.kP(info.groupKey)).Add(ownPage);
				}
				// The split parts are merged among themselves with no time cap of their own, but
				// only while the global budget lasts.
				if(HasTimeLeft()) {
					MergePages(parts,long.MaxValue,false,false,2);
				}
				if(extraMergePass && HasTimeLeft()) {
					MergePages(parts,long.MaxValue,true,false,2);
				}
				pages.P(parts);
				allPages.P(parts);
			}
			// Pair references must be linked across all pages before any group is merged, since
			// the merging and ResolveReferences below read referenceId.
			LinkPairs(allPages);
			// Each group's pages go through several MergePages passes and then the same
			// small-page, reference-page and reference-resolution steps used for whole pages. They
			// are added to pages last.
			for(tG keys = clusterKeys.O(); keys.C;) {
				tB clusterList = (tB) clusterPages.kP(keys.d());
				MergePages(clusterList,RemainingTime(),false,false,4);
				MergePages(clusterList,RemainingTime(),false,false,2);
				MergePages(clusterList,RemainingTime(),true,false,2);
				MergeReferencingPages(false,clusterList);
				MergeSmallPages(clusterList);
				ResolveReferences(clusterList,RemainingTime());
				pages.P(clusterList);
			}
		}

		/// <summary>
		/// Deals nodes into two halves, with connected nodes (node.k above 0) before isolated ones,
		/// starting with halves[1]. Example: connected a, b, c and isolated d give halves[1] = a, c
		/// and halves[0] = b, d.
		/// </summary>
		private tt[] SplitAlternately(tt nodes) {
			tt[] halves = new tt[2];
			halves[0] = new tt();
			halves[1] = new tt();
			tt connected = new tt();
			tt isolated = new tt();
			for(tE it = nodes.j(); it.I; it.X()) {
				tK node = it.J;
				if(node.k <= 0) {
					isolated.Add(node);
				} else {
					connected.Add(node);
				}
			}
			int index = 1;
			for(tE it = connected.j(); it.I; it.X()) {
				halves[index % 2].Add(it.J);
				index++;
			}
			for(tE it = isolated.j(); it.I; it.X()) {
				halves[index % 2].Add(it.J);
				index++;
			}
			return halves;
		}

		/// <summary>
		/// Moves every node except root from page onto a new part. A replacement of root goes with
		/// them and takes copies of their edges, and a transit node stays on page linked to root.
		/// The node returned is the one model.j finds for the replacement id after the copy.
		/// </summary>
		private tK SplitOff(tx page, tK root) {
			RemoveClusterNodes(page);
			tt others = new tt();
			for(tE nodes = page.xh(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				if(node == root) {
					continue;
				}
				others.Add(node);
			}
			tK replacement = CreateReplacementNode(page,root);
			tK transit = CreateTransitNode(page,replacement);
			for(tE nodes = others.j(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				for(tY edges = new td(node.SB()).t(); edges.I; edges.X()) {
					Yz edge = edges.C;
					// Copies of these edges start at the replacement, so the moved nodes keep a
					// connection inside the new part.
					CopyEdge(page,replacement,node,edge,root);
				}
			}
			others.Add(replacement);
			// This edge links root to the transit node on page. The transit node is what ties page
			// to the part holding the replacement.
			CreateReplacementEdge(page,transit,root,replacement);
			// The copy registers ids, so the moved nodes and the replacement can be found by id on
			// the new part.
			tx part = CopySubgraph(page,others,true);
			AddClusterNodes(part);
			LayoutPage(part);
			// The originals are deleted only after the copy, because CopySubgraph reads them from
			// page.
			for(tE nodes = others.j(); nodes.I; nodes.X()) {
				((zaldaNia.jalsaTro.Algorithms.Graph) page).l(nodes.J);
			}
			return model.j(replacement);
		}

		/// <summary>
		/// Splits a page of reference nodes in two until each part fits. Every split adds a
		/// replacement of root, with its transit node placed on the page of referencingNode.
		/// Recursion stops once FitsOnPage holds.
		/// </summary>
		private tB SplitReferencing(tx page, tK referencingNode, object rootId) {
			if(FitsOnPage(page)) {
				tB single = new tB();
				single.Add(page);
				return single;
			}
			RemoveClusterNodes(page);
			tt referenceNodes = new tt();
			for(tE nodes = page.xh(); nodes.I; nodes.X()) {
				NodeInfo info = (NodeInfo) model.IS(nodes.J);
				if(info.Type == YLG.q) {
					referenceNodes.Add(info.node);
				}
			}
			tx referencingPage = (tx) referencingNode.B;
			tK root = model.j(rootId);
			tK replacement = CreateReplacementNode(page,root);
			// Unlike in SplitPage, the transit node and its edge go on the referencing page, not
			// on the page being split.
			tK transit = CreateTransitNode(referencingPage,replacement);
			tt[] halves = SplitAlternately(referenceNodes);
			// The root stays with the first half. The second half is reached through the
			// replacement, which becomes the root of its recursive split.
			halves[0].Add(root);
			for(tE nodes = halves[1].j(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				for(tY edges = new td(node.SB()).t(); edges.I; edges.X()) {
					Yz edge = edges.C;
					CopyEdge(page,replacement,node,edge,root);
				}
			}
			halves[1].Add(replacement);
			CreateReplacementEdge(referencingPage,transit,referencingNode,replacement);
			tB parts = new tB();
			tx first = CopySubgraph(page,halves[0],true);
			AddClusterNodes(first);
			LayoutPage(first);
			// Example: a page that fits after one split yields two parts. If the second half is
			// still too large, it splits again around the replacement, giving three parts.
			parts.P(SplitReferencing(first,referencingNode,rootId));
			tx second = CopySubgraph(page,halves[1],true);
			AddClusterNodes(second);
			LayoutPage(second);
			parts.P(SplitReferencing(second,referencingNode,(object) replacement));
			return parts;
		}

		/// <summary>
		/// Recursive halving like SplitReferencing, but for nodes of type YLG.q or YLG.D. The
		/// transit node stays on the same page and goes into the first half with root.
		/// </summary>
		private tB SplitPage(tx page, object rootId) {
			if(FitsOnPage(page)) {
				tB single = new tB();
				single.Add(page);
				return single;
			}
			RemoveClusterNodes(page);
			tt referenceNodes = new tt();
			for(tE nodes = page.xh(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				YLh info = model.IS(node);
				if(info.L == YLG.q || info.L == YLG.D) {
					referenceNodes.Add(node);
				}
			}
			tK root = model.j(rootId);
			tK replacement = CreateReplacementNode(page,root);
			// The transit node is created on page itself, so the first half keeps the link to the
			// replacement that heads the second half.
			tK transit = CreateTransitNode(page,replacement);
			// The replacement's level is one more than root's. Example: an original reset to 0 in
			// CreatePages gives replacements at 1, then 2 on the next split of that half.
			int level = ((NodeInfo) model.IS(root)).level;
			((NodeInfo) model.IS(replacement)).level = level + 1;
			tt[] halves = SplitAlternately(referenceNodes);
			halves[0].Add(root);
			halves[0].Add(transit);
			for(tE nodes = halves[1].j(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				for(tY edges = new td(node.SB()).t(); edges.I; edges.X()) {
					Yz edge = edges.C;
					CopyEdge(page,replacement,node,edge,root);
				}
			}
			halves[1].Add(replacement);
			CreateReplacementEdge(page,transit,root,replacement);
			tB parts = new tB();
			tx first = CopySubgraph(page,halves[0],true);
			AddClusterNodes(first);
			LayoutPage(first);
			parts.P(SplitPage(first,rootId));
			tx second = CopySubgraph(page,halves[1],true);
			AddClusterNodes(second);
			LayoutPage(second);
			parts.P(SplitPage(second,(object) replacement));
			return parts;
		}

		/// <summary>
		/// Pairs nodes of type YLG.q that share a pairKey across all pages. The first node seen
		/// holds the key. Each later node with the same key is linked both ways with that first
		/// node, so a third node would also link to the first and overwrite the first node's
		/// referenceId.
		/// </summary>
		private void LinkPairs(tB pageList) {
			EL firstByKey = new EL();
			for(int i = 0; i < pageList.Count; i++) {
				tx page = (tx) pageList.A(i);
				for(tE nodes = page.xh(); nodes.I; nodes.X()) {
					NodeInfo info = (NodeInfo) model.IS(nodes.J);
					if(info.Type != YLG.q) {
						continue;
					}
					tK partner = (tK) firstByKey.kP(info.pairKey);
					if(partner == null) {
						firstByKey.A(info.pairKey,info.node);
					} else {
						NodeInfo partnerInfo = (NodeInfo) model.IS(partner);
						partnerInfo.referenceId = info.Id;
						info.referenceId = partnerInfo.Id;
					}
				}
			}
		}

		/// <summary>
		/// Returns false unless all four id providers are present, and otherwise defers to t.
		/// </summary>
		public override bool kh(tx graph) {
			if(graph.QA(NODE_ID_DPKEY) != null && graph.QA(EDGE_ID_DPKEY) != null && graph.QA(NODE_LABEL_ID_DPKEY) != null && graph.QA(EDGE_LABEL_ID_DPKEY) != null) {
				return t(graph);
			}
			return false;
		}

		/// <summary>
		/// Reports whether any node is marked under NB.B. Graphs without hierarchy maps report
		/// false before the lookup.
		/// </summary>
		private bool HasMarkedNodes(tx graph) {
			if(!Kx.CR(graph)) {
				return false;
			}
			Yo marked = graph.QA(NB.B);
			for(tE nodes = graph.xh(); nodes.I; nodes.X()) {
				if(marked.w(nodes.J)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the cluster tables when distribution is nonzero and the source graph has a marked
		/// node. In every other case the three tables are set to null, which switches off all
		/// cluster handling for this run.
		/// </summary>
		private void InitClusters() {
			if(distribution != 0 && HasMarkedNodes(sourceGraph)) {
				clusterOfNode = new EL();
				clusterData = new EL();
				pageClusters = new EL();
				Kx hierarchy = new Kx(sourceGraph);
				Yo dataMap = sourceGraph.QA(NB.h);
				for(tE nodes = sourceGraph.xh(); nodes.I; nodes.X()) {
					tK node = nodes.J;
					object id = model.BB(node);
					tK parent = hierarchy.z(node);
					// Top-level nodes are stored with a null cluster id. AddClusterNodes treats
					// that as no cluster.
					object clusterId = parent == null ? null : model.BB(parent);
					clusterOfNode.A(id,clusterId);
					if(clusterId != null) {
						tC data = dataMap == null ? null : (tC) dataMap.g(parent);
						clusterData.A(clusterId,data);
					}
				}
				hierarchy.Ca();
				return;
			}
			clusterOfNode = null;
			clusterData = null;
			pageClusters = null;
		}

		/// <summary>
		/// Reports the budget left relative to startTime, or long.MaxValue when there is no limit.
		/// The result becomes negative once the budget is used up.
		/// </summary>
		private long RemainingTime() {
			if(timeLimit == long.MaxValue) {
				return long.MaxValue;
			}
			return timeLimit - (tP.m() - startTime);
		}

		private bool HasTimeLeft() {
			return IsWithinLimit(startTime,timeLimit);
		}

		/// <summary>
		/// limit is a duration measured from start, not an absolute time. Example: start 1000, now
		/// 1600 and limit 500 give elapsed 600, which is not below 500, so the result is false.
		/// </summary>
		private bool IsWithinLimit(long start, long limit) {
			long elapsed = tP.m() - start;
			return elapsed < limit;
		}

		/// <summary>
		/// Counts the cluster ids that two pages share, iterating over the smaller set, and
		/// combines weight with shared times 25 through YwM.C. The result is 0 when cluster
		/// handling is off.
		/// </summary>
		internal int ClusterScore(zaldaNia.jalsaTro.Algorithms.Graph first, zaldaNia.jalsaTro.Algorithms.Graph second, int weight) {
			if(pageClusters == null) {
				return 0;
			}
			EN firstClusters = (EN) pageClusters.kP(first);
			EN secondClusters = (EN) pageClusters.kP(second);
			EN smaller = firstClusters.Count < secondClusters.Count ? firstClusters : secondClusters;
			EN larger = firstClusters.Count < secondClusters.Count ? secondClusters : firstClusters;
			int shared = 0;
			for(tG it = smaller.O(); it.C;) {
				if(larger.Contains(it.d())) {
					shared++;
				}
			}
			return YwM.C(weight,shared * 25,222,135);
		}

		/// <summary>
		/// Forms factor * 2 * value / total before EL.u and tP.MR. Example: value 30, total 120 and
		/// factor 100 give 50.
		/// </summary>
		internal static int ScaleLength(int value, int total, int factor) {
			return tP.MR(EL.u(factor * 2.0 * value / total,'\u0084',185));
		}

		protected virtual void LayoutEdges(tx graph, Yo edges, YLs layoutModel) {
			RouteEdges(graph,edges,null);
		}

		/// <summary>
		/// Registers each node and edge under its stored id, so later lookups by id find the
		/// elements of graph.
		/// </summary>
		private void RegisterIds(tx graph) {
			for(tE nodes = graph.xh(); nodes.I; nodes.X()) {
				NodeInfo info = (NodeInfo) model.IS(nodes.J);
				model.OI(info.node,info.id);
			}
			for(tY edges = graph.xP(); edges.I; edges.X()) {
				EdgeInfo info = (EdgeInfo) model.IM(edges.C);
				model.OI(info.edge,info.Id);
			}
		}

		/// <summary>
		/// Routes edges with YLU inside a frame node of page size centered on U's bounds. The frame
		/// is given to YLU as the parent of nodes that have no parent. Hierarchy maps are swapped
		/// for wrappers during routing and restored, or removed if absent, afterwards.
		/// </summary>
		private void RouteEdges(tx graph, Yo selectedEdges, Yo fixedNodes) {
			YC bounds = U(graph,selectedEdges,fixedNodes);
			YN center = new YN(bounds.d,bounds.r);
			// The frame node is deleted at the end, so it only guides this routing run.
			tK frame = graph.s();
			graph.r(frame,pageSize);
			graph.D(frame,center);
			Yo parents = graph.QA(NB.S);
			Yo marked = graph.QA(NB.B);
			// The current maps are kept so that the wrappers can delegate to them and they can be
			// put back after routing.
			Yo ids = graph.QA(NB.V);
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(NB.B,(Yo) new ExtraNodeFilter(frame,marked));
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(NB.V,(Yo) new ExtraNodeMapper(frame,ids));
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(NB.S,(Yo) new ExtraNodeTargetMapper(frame,parents));
			YLU router = new YLU();
			router.k = 10;
			router.t = true;
			router.V = YLx.y;
			router.I = YLo.Y;
			sbyte mode;
			// The mode comes from the core layouter when it is a Vi, and is -1 otherwise.
			if(X is Vi) {
				mode = (sbyte) ((Vi) X).m;
			} else {
				mode = -1;
			}
			router.i = (YLz) mode;
			// A null argument is replaced by a constant false map, so YLU gets a map under both
			// keys.
			if(selectedEdges == null) {
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(YLU.W,Ew.xn((object) false));
			} else {
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(YLU.W,selectedEdges);
			}
			if(fixedNodes == null) {
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(YLU.P,Ew.xn((object) false));
			} else {
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(YLU.P,fixedNodes);
			}
			router.kL(graph);
			// Restores the caller's maps or removes the keys the wrappers added, leaving graph's
			// data keys as they were before.
			if(marked != null) {
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(NB.B,marked);
			} else {
				graph.Pg(NB.B);
			}
			if(ids != null) {
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(NB.V,ids);
			} else {
				graph.Pg(NB.V);
			}
			if(parents != null) {
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(NB.S,parents);
			} else {
				graph.Pg(NB.S);
			}
			graph.Pg(YLU.W);
			graph.Pg(YLU.P);
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(frame);
		}

		/// <summary>
		/// Routes the given edges around area by blocking its four sides with 30-unit-thick nodes.
		/// Ns.r and Ns.c decide whether the so router is used. Otherwise, Ns.t is called for each
		/// selected edge.
		/// </summary>
		protected virtual void RouteEdgesAround(tx graph, Yo edges, Yq area) {
			Yo edgeMap = Ew.xu(edges);
			bool alreadyRouted = Ns.r(graph,edgeMap);
			// router.u is set only when the edges were not reported as routed by Ns.r.
			if(alreadyRouted || Ns.c(graph,edgeMap)) {
				so router = new so();
				router.w = true;
				router.a = NN.T;
				object key = "selectedEdges";
				router.x = key;
				router.u = !alreadyRouted;
				// The bars sit just outside area: top at area.W - 30, bottom at area.W + B, left
				// at area.M - 30, right at area.M + k. They are removed again after routing.
				tK top = graph.s();
				graph.t(top,((Ya) area).v,30.0);
				graph.o(top,area.M,area.W - 30.0);
				tK bottom = graph.s();
				graph.t(bottom,((Ya) area).v,30.0);
				graph.o(bottom,area.M,area.W + ((Ya) area).B);
				tK left = graph.s();
				graph.t(left,30.0,((Ya) area).t);
				graph.o(left,area.M - 30.0,area.W);
				tK right = graph.s();
				graph.t(right,30.0,((Ya) area).t);
				graph.o(right,area.M + area.k,area.W);
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(key,edges);
				router.kL(graph);
				graph.Pg(key);
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(top);
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(bottom);
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(left);
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(right);
				return;
			}
			for(tY it = graph.xP(); it.I; it.X()) {
				Yz edge = it.C;
				if(edges.w(edge)) {
					Ns.t(graph,edge);
				}
			}
		}

		/// <summary>
		/// Returns true when any node in runningNodes, enlarged by gap on every side, meets another
		/// node's box according to Yq.t. Example: gap 5 turns a 100 by 40 box at (0, 0) into 110 by
		/// 50 at (-5, -5).
		/// </summary>
		private bool OverlapsOthers(tx graph, EN runningNodes, double gap) {
			for(tE nit = graph.xh(); nit.I; nit.X()) {
				tK n = nit.J;
				if(!runningNodes.Contains(n)) {
					continue;
				}
				Yq othBBox = graph.Ch(n);
				Yq enlarged = new Yq(othBBox.v - gap,othBBox.y - gap,((Ya) othBBox).v + 2.0 * gap,((Ya) othBBox).t + 2.0 * gap);
				for(tE nit2 = graph.xh(); nit2.I; nit2.X()) {
					tK other = nit2.J;
					if(other == n) {
						continue;
					}
					Yq ibBox = graph.Ch(other);
					if(Yq.t(ibBox,enlarged)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true when the two pages share at least one cluster id. It returns false when
		/// cluster handling is off.
		/// </summary>
		private bool ShareCluster(tx first, tx second) {
			if(pageClusters == null) {
				return false;
			}
			EN firstClusters = (EN) pageClusters.kP(first);
			EN secondClusters = (EN) pageClusters.kP(second);
			for(tG it = firstClusters.O(); it.C;) {
				if(secondClusters.Contains(it.d())) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// In grid mode the ray creator runs instead of the core layouter, with the core layouter
		/// assigned to it first.
		/// </summary>
		private void LayoutPage(tx page) {
			if(gridMode) {
				RayCreator.X = X;
				RayCreator.kL(page);
				return;
			}
			X.kL(page);
		}

		/// <summary>
		/// Merges pages from pageList under a time limit counted from this call. Candidates come
		/// from a PageMerger over a queue of pages. A merge is kept only if the result fits (and,
		/// for outgoing merges, does not overlap). pageList is emptied at the start and refilled
		/// from the queue at the end.
		/// </summary>
		private void MergePages(tB pageList, long tillTime, bool outgoing, bool withGapReduction, int numCalls) {
			long start = tP.m();
			// cells maps each page to its queue cell, so merged pages can be removed from the
			// queue directly.
			YR queue = new YR((tf) pageList);
			EL cells = new EL();
			for(Ys cell = queue.v; cell != null; cell = cell.M()) {
				tx page = (tx) cell.Y;
				cells.A(page,cell);
			}
			pageList.Clear();
			// Outgoing passes use a call count of 2 whatever numCalls says.
			PageMerger merger = new PageMerger(this,queue,withGapReduction,outgoing ? 2 : numCalls);
			MergeCandidate candidate;
			while(IsWithinLimit(start,tillTime) && (candidate = merger.w()) != null) {
				tB involved = candidate.GetPages();
				tt connectors = new tt();
				EN fixedNodes;
				tx merged;
				if(outgoing) {
					tx first = (tx) involved.A(0);
					tx second = (tx) involved.A(1);
					// Pages that share a cluster are skipped in outgoing mode.
					if(ShareCluster(first,second)) {
						continue;
					}
					// The nodes of the page with the smaller l value stay fixed, and routing then
					// applies only to the edges around them.
					tx smaller = ((zaldaNia.jalsaTro.Algorithms.Graph) first).l >= ((zaldaNia.jalsaTro.Algorithms.Graph) second).l ? second : first;
					fixedNodes = new EN((tf) new tt(smaller.xh()));
					merged = nF(involved,fixedNodes,connectors);
					RouteEdges(merged,(Yo) new NodeFilter(fixedNodes),null);
				} else {
					fixedNodes = null;
					merged = nF(involved,null,connectors);
					LayoutPage(merged);
				}
				// A rejected candidate is reported back with merger.m, and the involved pages stay
				// in the queue.
				if(!FitsOnPage(merged) || (outgoing && OverlapsOthers(merged,fixedNodes,5.0))) {
					merger.m(candidate);
					continue;
				}
				// The merger is updated before the old pages are removed, because AddPage reads
				// the candidate's nodes and edges.
				merger.AddPage(candidate,merged);
				RegisterIds(merged);
				// Connector nodes collected by nF are deleted from their graphs once the merge is
				// kept.
				for(tE it = connectors.j(); it.I; it.X()) {
					tK connector = it.J;
					connector.B.l(connector);
				}
				// Old pages leave both the queue and the model. Passing null keeps RemovePage from
				// touching pageList, which was emptied above.
				for(tG it = involved.O(); it.C;) {
					tx page = (tx) it.d();
					Ys cell = (Ys) cells.kP(page);
					queue.GB(cell);
					RemovePage(page,null);
				}
				Ys newCell = queue.q((object) merged);
				cells.A(merged,newCell);
			}
			// Survivors, including merged pages, return to pageList in queue order.
			for(tG it = queue.O(); it.C;) {
				tx page = (tx) it.d();
				pageList.Add(page);
			}
		}

		/// <summary>
		/// A page counts as large above 70 percent of the page area, or above 90 percent of its
		/// width or height. Example: 850 by 850 on 1000 by 1000 has area share 0.7225 and is large.
		/// 800 by 800 has 0.64 and is not.
		/// </summary>
		internal bool IsLarge(tx page) {
			double width = GetWidth(page);
			double height = GetHeight(page);
			double area = height * width;
			double workArea = pageSize.v * pageSize.t;
			if(area / workArea > 0.7 || width / pageSize.v > 0.9) {
				return true;
			}
			return height / pageSize.t > 0.9;
		}

		/// <summary>
		/// registerIds controls whether copies are registered under their original ids through
		/// CopyFactory.
		/// </summary>
		private tx CopySubgraph(tx graph, tt nodes, bool registerIds) {
			CM copier = new CM(new CopyFactory(this,registerIds));
			tx copy = (tx) copier.QZ((zaldaNia.jalsaTro.Algorithms.Graph) graph,nodes.j());
			return copy;
		}

		/// <summary>
		/// Copies without id registration, so the ids still resolve to the source page until
		/// FinishPages registers them.
		/// </summary>
		private tx CopyGraph(tx graph) {
			CM copier = new CM(new CopyFactory(this,false));
			tx copy = (tx) copier.JU(graph);
			return copy;
		}

		/// <summary>
		/// Copies only n from its own graph into a new page.
		/// </summary>
		private tx CopyNode(tK n, CM copier) {
			return (tx) copier.QZ(n.B,new tt(n).j());
		}

		/// <summary>
		/// Returns all nodes when cluster handling is off. Otherwise, nodes for which hierarchy.CT
		/// holds are left out.
		/// </summary>
		private tE NonGroupNodes(tx graph) {
			if(clusterOfNode == null) {
				return graph.xh();
			}
			tt result = new tt();
			Kx hierarchy = new Kx(graph);
			for(tE nodes = graph.xh(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				if(!hierarchy.CT(node)) {
					result.Add(node);
				}
			}
			hierarchy.Ca();
			return result.j();
		}

		/// <summary>
		/// Passes the two pages as a list to nF with the given fixed nodes and connector list.
		/// </summary>
		private tx CombineTwo(tx left, tx right, EN fixedNodes, tt pNodes) {
			tB tmp = new tB();
			tmp.Add(left);
			tmp.Add(right);
			return nF(tmp,fixedNodes,pNodes);
		}

		/// <summary>
		/// Replaces the pair n and dummy with direct edges between the nodes reached through n.Sr()
		/// and dummy.Sr(). One edge is made per edge in dummy.SB(), keeping its direction relative
		/// to dummy. Both n and dummy are deleted, and the new edges are returned.
		/// </summary>
		private td JoinReferenceEdges(tK n, tK dummy, tx newGraph, bool registerIds) {
			tK srcBase = n.Sr().J;
			tK trgBase = dummy.Sr().J;
			td joined = new td();
			for(tY oe1 = dummy.SB(); oe1.I; oe1.X()) {
				Yz oldEdge = oe1.C;
				// Direction is kept: an old edge whose S is dummy becomes an edge from dummy's
				// side to n's side.
				Yz nEdge = oldEdge.S == dummy ? newGraph.H(trgBase,srcBase) : newGraph.H(srcBase,trgBase);
				// The new edge takes the replaced edge's id, so it represents the original edge
				// again.
				object id = ((EdgeInfo) model.IM(oldEdge)).replacedId;
				model.On(nEdge,new EdgeInfo(nEdge,id,(sbyte)0,model));
				if(registerIds) {
					model.OI(nEdge,id);
				}
				joined.Add(nEdge);
				// model.m(newGraph) comes before CopyEdgeLabels because the labels are added to
				// edges of newGraph.
				model.m(newGraph);
				CopyEdgeLabels(oldEdge,nEdge,model);
			}
			((zaldaNia.jalsaTro.Algorithms.Graph) newGraph).l(n);
			((zaldaNia.jalsaTro.Algorithms.Graph) newGraph).l(dummy);
			return joined;
		}

		/// <summary>
		/// Adds a dummy group node per cluster that the page's nodes belong to, and sets parent,
		/// mark and data maps so that layout keeps clusters together. The clusters used are
		/// recorded in pageClusters.
		/// </summary>
		private void AddClusterNodes(tx page) {
			if(clusterOfNode == null) {
				return;
			}
			tN marked = ER.m();
			((zaldaNia.jalsaTro.Algorithms.Graph) page).r(NB.B,(Yo) marked);
			tN parents = ER.m();
			((zaldaNia.jalsaTro.Algorithms.Graph) page).r(NB.S,(Yo) parents);
			tN data = ER.m();
			((zaldaNia.jalsaTro.Algorithms.Graph) page).r(NB.h,(Yo) data);
			((zaldaNia.jalsaTro.Algorithms.Graph) page).r(NB.V,(Yo) new IdentityMapper());
			EL clusterNodes = new EL();
			EN clusters = new EN();
			pageClusters.A(page,clusters);
			tt pending = new tt(page.xh());
			while(!pending.W) {
				tK node = pending.r();
				NodeInfo info = (NodeInfo) model.IS(node);
				// Unless distribution is 2, only nodes of type code 0 or type YLG.B are placed
				// into clusters.
				if(distribution != 2 && (sbyte) info.Type != 0 && info.Type != YLG.B) {
					continue;
				}
				// Looks up the cluster by represented id, so replacements join the cluster of the
				// node they stand for.
				object clusterId = clusterOfNode.kP(info.representedId);
				if(clusterId == null) {
					continue;
				}
				tK clusterNode = (tK) clusterNodes.kP(clusterId);
				// One dummy per cluster id on a page. Later members of the same cluster reuse it.
				if(clusterNode == null) {
					clusterNode = CreateDummyNode(page,model.Bo(clusterId));
					clusters.Add(clusterId);
					clusterNodes.A(clusterId,clusterNode);
					data.g((object) clusterNode,clusterData.kP(clusterId));
					marked.w((object) clusterNode,true);
				}
				parents.g((object) node,(object) clusterNode);
				// The new or reused cluster node is queued as well, so its own enclosing cluster
				// is resolved the same way, subject to the same type filter.
				pending.Add(clusterNode);
			}
		}

		/// <summary>
		/// Target comes first here, unlike the two-argument overload, where source comes first.
		/// </summary>
		private void TransferClusterData(tx target, tx first, tx second) {
			TransferClusterData(first,target);
			TransferClusterData(second,target);
		}

		/// <summary>
		/// Copies marks, group data and parent links from source onto the nodes of target that have
		/// the same id, and merges source's cluster set into target's. target's own hierarchy maps
		/// are reused if present; otherwise new ones are registered.
		/// </summary>
		private void TransferClusterData(tx source, tx target) {
			if(clusterOfNode == null || !Kx.CR(source)) {
				return;
			}
			tN marked;
			tN parents;
			tN data;
			if(Kx.CR(target)) {
				marked = (tN) target.QA(NB.B);
				parents = (tN) target.QA(NB.S);
				data = (tN) target.QA(NB.h);
			} else {
				marked = ER.m();
				((zaldaNia.jalsaTro.Algorithms.Graph) target).r(NB.B,(Yo) marked);
				parents = ER.m();
				((zaldaNia.jalsaTro.Algorithms.Graph) target).r(NB.S,(Yo) parents);
				data = ER.m();
				((zaldaNia.jalsaTro.Algorithms.Graph) target).r(NB.h,(Yo) data);
				((zaldaNia.jalsaTro.Algorithms.Graph) target).r(NB.V,(Yo) new SelfMapper());
			}
			// Without an entry for target, target gets source's set object itself, so later
			// additions are seen through both pages.
			EN clusters = (EN) pageClusters.kP(source);
			if(pageClusters.Qb(target)) {
				((EN) pageClusters.kP(target)).P(clusters);
			} else {
				pageClusters.A(target,clusters);
			}
			// Target nodes are indexed by Id. Source nodes are looked up by their i value, so the
			// two must match for a node to be found.
			EL nodeById = new EL();
			for(tE nodes = target.xh(); nodes.I; nodes.X()) {
				NodeInfo info = (NodeInfo) model.IS(nodes.J);
				nodeById.A(info.Id,info.node);
			}
			Yo sourceMarked = source.QA(NB.B);
			Yo sourceParents = source.QA(NB.S);
			Yo sourceData = source.QA(NB.h);
			for(tE nodes = source.xh(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				YLh info = model.IS(node);
				tK copy = (tK) nodeById.kP(info.i);
				bool isMarked = sourceMarked.w(node);
				marked.w((object) copy,isMarked);
				if(isMarked && sourceData != null) {
					data.g((object) copy,sourceData.g(node));
				}
				tK parent = (tK) sourceParents.g(node);
				if(parent != null) {
					YLh parentInfo = model.IS(parent);
					tK parentCopy = (tK) nodeById.kP(parentInfo.i);
					parents.g((object) copy,(object) parentCopy);
				}
			}
		}

		/// <summary>
		/// Deletes the group nodes for which hierarchy.CT holds and removes the four hierarchy
		/// keys. Splitting then sees only real page nodes, and AddClusterNodes can rebuild the
		/// groups on each part.
		/// </summary>
		private void RemoveClusterNodes(tx page) {
			if(clusterOfNode == null) {
				return;
			}
			Kx hierarchy = new Kx(page);
			for(tE nodes = page.xh(); nodes.I; nodes.X()) {
				tK node = nodes.J;
				if(hierarchy.CT(node)) {
					((zaldaNia.jalsaTro.Algorithms.Graph) page).l(node);
				}
			}
			hierarchy.Ca();
			page.Pg(NB.B);
			page.Pg(NB.h);
			page.Pg(NB.S);
			page.Pg(NB.V);
		}

		/// <summary>
		/// Copies values that were set directly on a LayeredDataMap for original onto copy.
		/// Excluded keys and other map types are skipped. The copy's graph must have a
		/// LayeredDataMap under the same key, or the cast fails.
		/// </summary>
		internal static void CopyOwnData(object original, object copy) {
			object[] keys = GetGraph(original).F;
			for(int i = 0; i < keys.Length; i++) {
				if(excludedKeys.Contains(keys[i])) {
					continue;
				}
				Yo map = GetGraph(original).QA(keys[i]);
				// Only layered maps hold per-copy values. Other maps are passed over.
				if(!(map is LayeredDataMap)) {
					continue;
				}
				object val = ((LayeredDataMap) map).GetOwnValue(original);
				if(val == null) {
					continue;
				}
				((LayeredDataMap) GetGraph(copy).QA(keys[i])).g(copy,val);
			}
		}

		/// <summary>
		/// Returns the graph a node or edge belongs to, and null for any other object.
		/// </summary>
		private static zaldaNia.jalsaTro.Algorithms.Graph GetGraph(object nodeOrEdge) {
			if(nodeOrEdge is tK) {
				return ((tK) nodeOrEdge).B;
			}
			if(nodeOrEdge is Yz) {
				return ((Yz) nodeOrEdge).L;
			}
			return null;
		}

		#region Nested Types

		/// <summary>
		/// Keeps a node label's id; the copy constructor takes the id from copyee.C.
		/// </summary>
		internal sealed class NodeLabelInfo : YLi
		{
			private readonly Nq label;

			private readonly object id;
			internal NodeLabelInfo(Nq label, object id)
			{
				this.label = label;
				this.id = id;
			}
			internal NodeLabelInfo(Nq label, YLi copyee) : this(label, copyee.C)
			{
			}
			public object Id
			{
				get
				{
					return id;
				}
			}
		}

		/// <summary>
		/// Carries an edge's id, type code and, for joined or proxy edges, the id of the edge it
		/// stands for. RepresentedEdge resolves that id through the model.
		/// </summary>
		internal sealed class EdgeInfo : YLf
		{
			internal Yz edge;

			private object id;
			/// <summary>
			/// Null unless set by the proxy constructor or copied, so RepresentedEdge passes null
			/// to model.BH for other edges.
			/// </summary>
			internal object replacedId = null;
			private sbyte type;
			private YLs model;
			internal EdgeInfo(Yz edge, object id, sbyte type, YLs rm)
			{
				this.edge = edge;
				this.id = id;
				this.type = type;
				model = rm;
			}
			/// <summary>
			/// Proxy form: the type code is fixed at 1, and replacedId records the represented edge
			/// id.
			/// </summary>
			internal EdgeInfo(Yz edge, object id, object replacedId, YLs rm)
			{
				this.edge = edge;
				this.id = id;
				this.replacedId = replacedId;
				model = rm;
				type = 1;
			}
			internal EdgeInfo(Yz edge, YLf ie)
			{
				EdgeInfo ieImpl = (EdgeInfo) ie;
				this.edge = edge;
				id = ieImpl.id;
				type = ieImpl.type;
				model = ieImpl.model;
				replacedId = ieImpl.replacedId;
			}
			public YLC Type
			{
				get
				{
					return (YLC) type;
				}
			}
			public object Id
			{
				get
				{
					return id;
				}
			}
			/// <summary>
			/// Looked up on each read, so it follows the model's current registration for
			/// replacedId.
			/// </summary>
			public Yz RepresentedEdge
			{
				get
				{
					return model.BH(replacedId);
				}
			}
		}

		/// <summary>
		/// Keeps an edge label's id. The copy constructor takes it from copyee.C.
		/// </summary>
		internal sealed class EdgeLabelInfo : YLB
		{
			private iR label;

			private object id;
			internal EdgeLabelInfo(iR label, object id)
			{
				this.label = label;
				this.id = id;
			}
			internal EdgeLabelInfo(iR label, YLB copyee)
			{
				id = copyee.C;
				this.label = label;
			}
			public object Id
			{
				get
				{
					return id;
				}
			}
		}

		/// <summary>
		/// Per-node record shared across the layout. type is the kind code set by the constructors
		/// (0 or 1 for page nodes, 1 for dummies, 2 for replacements, 3 for transit nodes, 4 for
		/// paired nodes). referenceId links partners, and pageNo and level are filled in during
		/// splitting and finishing.
		/// </summary>
		internal sealed class NodeInfo : YLh
		{
			private sbyte type;
			internal tK node;
			internal object referenceId = null;
			internal object id;
			internal object representedId = null;
			internal object pairKey = null;
			internal object groupKey = null;
			private YLs model;
			/// <summary>
			/// Stays -1 until FinishPages records the final page position.
			/// </summary>
			internal int pageNo = -1;
			/// <summary>
			/// int.MaxValue until CreatePages sets 0 on an original that gets split.
			/// </summary>
			internal int level = 2147483647;
			internal NodeInfo(tK node, object id, object referenceId, sbyte type, YLs rm)
			{
				this.node = node;
				this.id = id;
				this.referenceId = referenceId;
				this.type = type;
				model = rm;
			}
			internal NodeInfo(tK node, object id, object referenceId, object representedId, sbyte type, YLs rm)
			{
				this.node = node;
				this.id = id;
				this.referenceId = referenceId;
				this.representedId = representedId;
				this.type = type;
				model = rm;
			}
			internal NodeInfo(tK node, object id, object pairKey, object representedId, YLs rm)
			{
				this.node = node;
				this.id = id;
				this.pairKey = pairKey;
				this.representedId = representedId;
				type = 4;
				model = rm;
			}
			/// <summary>
			/// Page-node form: the node represents itself, and outpage chooses between type code 1
			/// and type code 0.
			/// </summary>
			internal NodeInfo(tK node, object id, bool outpage, object groupKey, YLs rm)
			{
				this.node = node;
				this.id = id;
				representedId = id;
				this.groupKey = groupKey;
				model = rm;
				if(outpage) {
					type = 1;
					return;
				}
				type = 0;
			}
			internal NodeInfo(tK node, object id, object representedId, YLs rm)
			{
				this.node = node;
				this.id = id;
				this.representedId = representedId;
				type = 1;
				model = rm;
			}
			internal NodeInfo(tK node, YLh copyee)
			{
				NodeInfo impl = (NodeInfo) copyee;
				this.node = node;
				id = impl.id;
				groupKey = impl.groupKey;
				type = impl.type;
				pairKey = impl.pairKey;
				referenceId = impl.referenceId;
				pageNo = impl.pageNo;
				level = impl.level;
				representedId = impl.representedId;
				model = impl.model;
			}
			public tK RepresentedNode
			{
				get
				{
					return model.Bo(representedId);
				}
			}
			public int PageNo
			{
				get
				{
					return pageNo;
				}
			}
			public YLG Type
			{
				get
				{
					return (YLG) type;
				}
			}
			public object Id
			{
				get
				{
					return id;
				}
			}
			public tK ReferencingNode
			{
				get
				{
					return model.j(referenceId);
				}
			}
		}

		/// <summary>
		/// A data map over a copied graph. Values set on the copy are held locally, and any other
		/// lookup maps the copy back to the original node or edge and reads the source map.
		/// </summary>
		internal sealed class LayeredDataMap : Yo, EY
		{
			private tz ownValues;

			private readonly Yo source;
			private readonly YLs model;
			internal LayeredDataMap(YLP owner, Yo source)
			{
				model = owner.model;
				// Wrapping a layered map wraps its source instead, so chains of copies resolve one
				// level deep to the original map. In this branch ownValues stays null.
				if(source is LayeredDataMap) {
					this.source = ((LayeredDataMap) source).source;
					return;
				}
				this.source = source;
				ownValues = null;
			}
			internal object GetOwnValue(object key)
			{
				if(ownValues == null) {
					return null;
				}
				return ((Yo) ownValues).g(key);
			}
			/// <summary>
			/// The local store is created on first write, so unwritten maps cost no storage.
			/// </summary>
			public void w(object key, bool value)
			{
				if(ownValues == null) {
					ownValues = ER.r();
				}
				((EY) ownValues).w(key,value);
			}
			public void K(object key, int value)
			{
				if(ownValues == null) {
					ownValues = ER.r();
				}
				((EY) ownValues).K(key,value);
			}
			public void V(object key, double value)
			{
				if(ownValues == null) {
					ownValues = ER.r();
				}
				((EY) ownValues).V(key,value);
			}
			public void g(object key, object value)
			{
				if(ownValues == null) {
					ownValues = ER.r();
				}
				((EY) ownValues).g(key,value);
			}
			/// <summary>
			/// A stored null counts as not set, because HasOwnValue tests for a non-null value.
			/// </summary>
			public object g(object key)
			{
				if(HasOwnValue(key)) {
					return ((Yo) ownValues).g(key);
				}
				return source.g(ResolveKey(key));
			}
			private bool HasOwnValue(object key)
			{
				return ownValues != null && ((Yo) ownValues).g(key) != null;
			}
			protected object LookupOriginal(object id)
			{
				object original = model.BH(id);
				if(original == null) {
					original = model.Bo(id);
				}
				return original;
			}
			protected object GetId(object item)
			{
				if(item is tK) {
					return model.BB((tK) item);
				}
				if(item is Yz) {
					return model.IM((Yz) item).Y;
				}
				return null;
			}
			public int K(object key)
			{
				if(HasOwnValue(key)) {
					return ((Yo) ownValues).K(key);
				}
				return source.K(ResolveKey(key));
			}
			public double V(object key)
			{
				if(HasOwnValue(key)) {
					return ((Yo) ownValues).V(key);
				}
				return source.V(ResolveKey(key));
			}
			public bool w(object key)
			{
				if(HasOwnValue(key)) {
					return ((Yo) ownValues).w(key);
				}
				return source.w(ResolveKey(key));
			}
			/// <summary>
			/// Turns a copy into its original: id from the model, remapped through model.r when
			/// that gives a result, then resolved as an edge first and a node second.
			/// </summary>
			private object ResolveKey(object key)
			{
				object id = GetId(key);
				if(model.r(id) != null) {
					id = model.r(id);
				}
				return LookupOriginal(id);
			}
		}

		/// <summary>
		/// Records the EDGE_TYPE_DPKEY value of a path edge when creating a reference node.
		/// </summary>
		private sealed class EdgeTypeInfo
		{
			private object edgeType;

			private Yz edge;
			private readonly YLP owner;
			public EdgeTypeInfo(YLP owner, Yz edge)
			{
				this.owner = owner;
				this.edge = edge;
				Yo map = edge.L.QA(EDGE_TYPE_DPKEY);
				edgeType = map == null ? null : map.g(edge);
			}
		}
		/// <summary>
		/// Accepts exactly the items in the given set. RouteReferenceEdges uses it to pass the
		/// joined edges to U.
		/// </summary>
		private sealed class EdgeFilter : Et
		{
			private readonly EN edges;
			public EdgeFilter(EN edges)
			{
				this.edges = edges;
			}
			public override bool w(object item)
			{
				return edges.Contains(item);
			}
		}
		private sealed class SelectedEdgeFilter : Et
		{
			private readonly EN edges;
			public SelectedEdgeFilter(EN edges)
			{
				this.edges = edges;
			}
			public override bool w(object item)
			{
				return edges.Contains(item);
			}
		}
		/// <summary>
		/// Orders pages by height or width using YM.y with the operands swapped, second page before
		/// first.
		/// </summary>
		private sealed class PageSizeComparer : IComparer
		{
			private readonly bool byHeight;
			private readonly YLP owner;
			public PageSizeComparer(YLP owner, bool byHeight)
			{
				this.owner = owner;
				this.byHeight = byHeight;
			}
			public int Compare(object o, object p)
			{
				tx grph1 = (tx) o;
				tx grph2 = (tx) p;
				if(byHeight) {
					return YM.y(owner.GetHeight(grph2),owner.GetHeight(grph1));
				}
				return YM.y(owner.GetWidth(grph2),owner.GetWidth(grph1));
			}
		}
		private sealed class PartnerComparer : IComparer
		{
			private readonly bool byHeight;
			private readonly YLP owner;
			public PartnerComparer(YLP owner, bool byHeight)
			{
				this.owner = owner;
				this.byHeight = byHeight;
			}
			public int Compare(object o, object p)
			{
				tx grph1 = (tx) o;
				tx grph2 = (tx) p;
				if(byHeight) {
					return YM.y(owner.GetHeight(grph2),owner.GetHeight(grph1));
				}
				return YM.y(owner.GetWidth(grph2),owner.GetWidth(grph1));
			}
		}
		private sealed class ContainsFilter : Et
		{
			private readonly EN items;
			public ContainsFilter(EN items)
			{
				this.items = items;
			}
			public override bool w(object n)
			{
				return items.Contains(n);
			}
		}
		/// <summary>
		/// Reports the frame node as marked and delegates other nodes to the wrapped map. It
		/// reports false when there is none.
		/// </summary>
		private sealed class ExtraNodeFilter : Et
		{
			private readonly tK extraNode;

			private readonly Yo inner;
			public ExtraNodeFilter(tK extraNode, Yo inner)
			{
				this.extraNode = extraNode;
				this.inner = inner;
			}
			public override bool w(object n)
			{
				if(n == (object) extraNode) {
					return true;
				}
				if(inner == null) {
					return false;
				}
				return inner.w(n);
			}
		}
		/// <summary>
		/// Maps the frame node to itself. Other nodes go to the wrapped map, or map to themselves
		/// when there is none.
		/// </summary>
		private sealed class ExtraNodeMapper : Et
		{
			private readonly tK extraNode;

			private readonly Yo inner;
			public ExtraNodeMapper(tK extraNode, Yo inner)
			{
				this.extraNode = extraNode;
				this.inner = inner;
			}
			public override object g(object n)
			{
				if(n == (object) extraNode) {
					return extraNode;
				}
				if(inner == null) {
					return n;
				}
				return inner.g(n);
			}
		}
		/// <summary>
		/// Gives the frame no parent and makes it the parent of every node that the wrapped map
		/// leaves without one.
		/// </summary>
		private sealed class ExtraNodeTargetMapper : Et
		{
			private readonly tK extraNode;

			private readonly Yo inner;
			public ExtraNodeTargetMapper(tK extraNode, Yo inner)
			{
				this.extraNode = extraNode;
				this.inner = inner;
			}
			public override object g(object n)
			{
				if(n == (object) extraNode) {
					return null;
				}
				if(inner == null) {
					return extraNode;
				}
				object tmp = inner.g(n);
				if(tmp == null) {
					return extraNode;
				}
				return tmp;
			}
		}
		private sealed partial class MergeCandidate
		{
			/// <summary>
			/// Maps each node in v to the page graph it stands for, which GetPages relies on.
			/// </summary>
			private readonly Yo targetMap;

			private readonly EN nodes;

			private readonly YLP owner;
			/// <summary>
			/// pNodes are the nodes that make up the candidate, and runningNodes is the set used by
			/// Contains and for inner-edge checks.
			/// </summary>
			internal MergeCandidate(YLP owner, tt pNodes, EN runningNodes, Yo targetMap)
			{
				this.owner = owner;
				this.targetMap = targetMap;
				v = pNodes;
				nodes = runningNodes;
			}
			internal bool Contains(tK n)
			{
				return nodes.Contains(n);
			}
			internal tB GetPages()
			{
				tB res = new tB();
				for(tE ite = v.j(); ite.I; ite.X()) {
					res.Add(targetMap.g(ite.J));
				}
				return res;
			}
			internal tt GetNodes()
			{
				return v;
			}
			/// <summary>
			/// Keeps the edges from v's nodes via SI() whose S end lies in the running set, so the
			/// list holds edges with both ends in the candidate.
			/// </summary>
			private td GetInnerEdges()
			{
				td res = new td();
				for(tE nit = v.j(); nit.I; nit.X()) {
					tK node = nit.J;
					for(tY edgit = node.SI(); edgit.I; edgit.X()) {
						Yz te = edgit.C;
						if(nodes.Contains(te.S)) {
							res.Add(te);
						}
					}
				}
				return res;
			}
			/// <summary>
			/// Weight is the sum of node weights minus twice the inner edge weights. Example: nodes
			/// weighing 3 and 4 joined by an inner edge of weight 2 give 3 + 4 - 4 = 3.
			/// </summary>
			internal int ComputeWeight(tN nodeWeights, tL edgeWeights)
			{
				int res = 0;
				for(tE emD = v.j(); emD.I; emD.X()) {
					res += nodeWeights.K((object) emD.J);
				}
				for(tY ie = GetInnerEdges().t(); ie.I; ie.X()) {
					res -= 2 * edgeWeights.K((object) ie.C);
				}
				return res;
			}
		}
		private sealed partial class PageMerger
		{
			/// <summary>
			/// Holds meta edges with priorities. PriorityComparer reads them from here.
			/// </summary>
			private readonly YLM queue;

			private readonly zaldaNia.jalsaTro.Algorithms.Graph metaGraph;

			private readonly bool gapReduction;

			private readonly int callLimit;

			private tN pageOf;

			private tN weights;

			/// <summary>
			/// Only touched in RemoveMetaNode, where pruneMerged is set.
			/// </summary>
			private YLM secondQueue;

			private tK lastNode;

			private tL edgeWeights;

			private readonly YLP owner;
			public int CallLimit
			{
				get
				{
					return callLimit;
				}
			}
			/// <summary>
			/// queue.m(e) decides between updating the existing priority and inserting with
			/// queue.a.
			/// </summary>
			public void SetPriority(Yz e, int priority)
			{
				if(queue.m((object) e)) {
					queue.m((object) e,priority);
					return;
				}
				queue.a(e,priority);
			}
			private td SortedInEdges(tK node)
			{
				td tmp = new td(node.SB());
				tmp.Gv(new PriorityComparer(this));
				return tmp;
			}
			/// <summary>
			/// Replaces the candidate's meta nodes with one node for the merged graph. Outside
			/// edges are reattached with priority 200 minus a score built from scaled edge weight
			/// and cluster overlap. Example: edge weight 30, combined node weight 120 and no
			/// clusters give ScaleLength's 50 plus 0.
			/// </summary>
			public tK AddPage(MergeCandidate candidate, tx graph)
			{
				tK metaNode = metaGraph.s();
				pageOf.g((object) metaNode,(object) graph);
				int weight = candidate.ComputeWeight(weights,edgeWeights);
				weights.K((object) metaNode,weight);
				for(tE ite = candidate.GetNodes().j(); ite.I; ite.X()) {
					tK node = ite.J;
					td inEdges = new td(node.SB());
					for(tY ie = inEdges.t(); ie.I; ie.X()) {
						Yz edge = ie.C;
						tK neighbor = edge.t(node);
						if(candidate.Contains(neighbor)) {
							continue;
						}
						zaldaNia.jalsaTro.Algorithms.Graph otherPage = (zaldaNia.jalsaTro.Algorithms.Graph) pageOf.g((object) neighbor);
						Yz existing = metaNode.e(neighbor);
						int length = weights.K((object) neighbor) + weight;
						if(existing == null) {
							// First edge to this neighbor: it is moved onto the new meta node with
							// metaGraph.S.
							int score = YLP.ScaleLength(edgeWeights.K((object) edge),length,100) + owner.ClusterScore((zaldaNia.jalsaTro.Algorithms.Graph) graph,otherPage,100);
							SetPriority(edge,200 - score);
							metaGraph.S(edge,neighbor,metaNode);
						} else {
							// A parallel edge to the same neighbor adds its weight to the existing
							// edge, whose priority is then recomputed from the sum.
							int combined = edgeWeights.K((object) edge) + edgeWeights.K((object) existing);
							edgeWeights.K((object) existing,combined);
							int score = YLP.ScaleLength(combined,length,100) + owner.ClusterScore((zaldaNia.jalsaTro.Algorithms.Graph) graph,otherPage,100);
							SetPriority(existing,200 - score);
						}
					}
					RemoveMetaNode(node);
				}
				lastNode = metaNode;
				return metaNode;
			}
			/// <summary>
			/// Removes a merged meta node's edges from the queue before deleting the node, so no
			/// stale edge can be picked later.
			/// </summary>
			private void RemoveMetaNode(tK node)
			{
				for(tY ie = node.SB(); ie.I; ie.X()) {
					queue.q((object) ie.C);
				}
				if(owner.pruneMerged && secondQueue.m((object) node)) {
					secondQueue.q((object) node);
				}
				metaGraph.l(node);
			}
			#region Nested Types

			/// <summary>
			/// Compares two edges by their queue priorities with the operands swapped.
			/// </summary>
			private sealed class PriorityComparer : IComparer
			{
				private readonly PageMerger merger;
				public PriorityComparer(PageMerger merger)
				{
					this.merger = merger;
				}
				public int Compare(object o, object p)
				{
					int i1 = merger.queue.r(o);
					int i2 = merger.queue.r(p);
					return YM.v(i2,i1);
				}
			}

			#endregion

		}
		/// <summary>
		/// Passes nodes in the given set. MergePages hands it to RouteEdges with the fixed nodes.
		/// </summary>
		private sealed class NodeFilter : Et
		{
			private readonly EN nodes;
			public NodeFilter(EN nodes)
			{
				this.nodes = nodes;
			}
			public override bool w(object n)
			{
				return nodes.Contains(n);
			}
		}
		/// <summary>
		/// Maps each node to itself under NB.V on pages given cluster nodes by AddClusterNodes.
		/// </summary>
		private sealed class IdentityMapper : Et
		{
			public override object g(object m)
			{
				return m;
			}
		}
		/// <summary>
		/// Same identity mapping, used by TransferClusterData when it creates hierarchy maps on a
		/// target.
		/// </summary>
		private sealed class SelfMapper : Et
		{
			public override object g(object n)
			{
				return n;
			}
		}
		/// <summary>
		/// Copy hooks that attach copied info to each new node, edge and label and copy per-item
		/// layered values. With registerIds set, the copies are registered under the original ids.
		/// </summary>
		private sealed class CopyFactory : UM
		{
			private bool registerIds;

			private EN tracker = null;

			private readonly YLP owner;
			public CopyFactory(YLP owner, bool registerIds) : this(owner, registerIds, null)
			{
			}
			public CopyFactory(YLP owner, bool registerIds, EN nodesWithOutgoingEdgesTracker)
			{
				this.owner = owner;
				this.registerIds = registerIds;
				tracker = nodesWithOutgoingEdgesTracker;
			}
			/// <summary>
			/// If the original is in the tracker set, the copy is added too, so tracked nodes stay
			/// tracked across copies.
			/// </summary>
			public override tK I(zaldaNia.jalsaTro.Algorithms.Graph graph, tK original)
			{
				tK tmp = base.I(graph, original);
				if(tracker != null && tracker.Contains(original)) {
					tracker.Add(tmp);
				}
				YLh keyValue = owner.model.IS(original);
				owner.model.On(tmp,new NodeInfo(tmp,keyValue));
				if(registerIds) {
					owner.model.OI(tmp,keyValue.i);
				}
				// Runs after the info is attached, so CopyOwnData can use the new element.
				CopyOwnData(original,tmp);
				return tmp;
			}
			protected override Nq Iy(Nq original)
			{
				Nq ke = base.Iy(original);
				YLi keyValue = owner.model.IJ(original);
				owner.model.On(ke,new NodeLabelInfo(ke,keyValue));
				return ke;
			}
			protected override iR IX(iR original)
			{
				iR ke = base.IX(original);
				YLB keyValue = owner.model.IF(original);
				owner.model.On(ke,new EdgeLabelInfo(ke,keyValue));
				return ke;
			}
			public override Yz O(zaldaNia.jalsaTro.Algorithms.Graph graph, tK s, tK t, Yz e)
			{
				Yz newCopy = base.O(graph,s,t,e);
				YLf c = owner.model.IM(e);
				owner.model.On(newCopy,new EdgeInfo(newCopy,c));
				if(registerIds) {
					owner.model.OI(newCopy,c.Y);
				}
				CopyOwnData(e,newCopy);
				return newCopy;
			}
			/// <summary>
			/// After the base copy, each non-excluded data map of the original graph is registered
			/// on the copy wrapped in a LayeredDataMap, so lookups on copies reach the original
			/// data.
			/// </summary>
			public override void n(zaldaNia.jalsaTro.Algorithms.Graph original, zaldaNia.jalsaTro.Algorithms.Graph reproduction)
			{
				base.n(original,reproduction);
				object[] keys = original.F;
				for(int i = 0; i < keys.Length; i++) {
					if(excludedKeys.Contains(keys[i])) {
						continue;
					}
					Yo map = original.QA(keys[i]);
					reproduction.r(keys[i],(Yo) new LayeredDataMap(owner,map));
				}
			}
		}
		#endregion

	}
}
