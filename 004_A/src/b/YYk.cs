/*
 * Splits an input graph into pages whose laid-out bounds fit maxPageSize, then merges and compacts
 * those pages within a time budget. Ja checks the required data providers, then runs Initialize,
 * DistributeNodes, MergePages, CompactPages and FinalizePages in that order and wraps the pages
 * and the shared context into a YYh. All steps share the per-run context (per-element info objects
 * and ids), the pages list, the changedPages set, boundsCache and, only when grouping applies, the
 * group maps. When a node's neighbourhood is cut across pages, connector and proxy nodes plus
 * redirected edges stand in for the cut elements; their info keeps the ids of the originals, so
 * later merges can rejoin them.
 */
using System;
using System.Collections;

namespace b
{
	public partial class YYk: Lq
	{
		/// <summary>
		/// Six public key objects, set to fixed strings in the static constructor; Ja and bb
		/// require providers under b, L, P and R, and BundleKey reads the provider under D for each
		/// edge.
		/// </summary>
		public static readonly object y;
		public static readonly object b;
		public static readonly object L;
		public static readonly object R;
		public static readonly object P;
		public static readonly object D;
		/// <summary>
		/// Keys whose providers CopyFactory.f does not wrap in OverlayDataProvider and whose
		/// overrides CopyOverriddenValues skips.
		/// </summary>
		private static readonly bU reservedKeys;
		/// <summary>
		/// Page limit; its q part is compared with GetWidth and its Y part with GetHeight
		/// throughout. The default is 1000 by 1000.
		/// </summary>
		private Yp maxPageSize;
		/// <summary>
		/// long.MaxValue turns the budget off: GetRemainingTime then returns long.MaxValue
		/// unchanged.
		/// </summary>
		private long maxDuration;
		/// <summary>
		/// 0 disables grouping in InitializeGroups; 2, the default, lets InsertGroupNodes give
		/// every node type a group parent, while any other value limits that to nodes of Type 0 or
		/// YYV.f.
		/// </summary>
		private sbyte groupMode;
		/// <summary>
		/// When true, DistributeNodes runs a second, pairwise MergeClusters pass over the parts of
		/// each node that had to be split.
		/// </summary>
		private bool additionalPass;
		/// <summary>
		/// Bit set read by BundleKey: 2 requires the same edge direction, 4 the same edge type, 1
		/// the same edge.
		/// </summary>
		private int edgeBundleMask;
		/// <summary>
		/// Makes LayoutPage run the stage held in h around the core layouter x instead of x alone.
		/// </summary>
		private bool stageEnabled;
		private LO stage;
		/// <summary>
		/// When true, FJI builds and maintains a nodeHeap over the cluster graph.
		/// </summary>
		private bool useNodeHeap;
		private YYn elementFactory;
		private YYx layoutCallback;
		/// <summary>
		/// Reference value of RO.H() taken in Initialize; GetRemainingTime and HasTimeLeft measure
		/// against it.
		/// </summary>
		private long startTime;
		private Rt pages;
		private RW graph;
		private YYj context;
		/// <summary>
		/// Maps each page to the set of group ids placed on it; null when grouping is off, in which
		/// case ShareGroup returns false and GetGroupOverlapScore returns 0.
		/// </summary>
		private Rz pageGroups;
		/// <summary>
		/// Pages produced by merges; FinalizePages copies and lays out only these again.
		/// </summary>
		private bU changedPages;
		/// <summary>
		/// Per-page bounds filled lazily by GetBounds, overwritten by FitsOnPage and Combine, and
		/// evicted by RemovePage.
		/// </summary>
		private Rz boundsCache;
		/// <summary>
		/// Node id to parent group id, with null for top-level nodes; whether this map is null is
		/// the switch for all group handling in InsertGroupNodes, RemoveGroupNodes, GetLeafNodes
		/// and TransferGroupInfo.
		/// </summary>
		private Rz groupParents;
		/// <summary>
		/// Parent group id to the UR.b value of that group node in the input graph, so recreated
		/// group nodes get the same data.
		/// </summary>
		private Rz groupData;
		/// <summary>
		/// Fills reservedKeys with the UR keys and the six own keys; the static field initializers
		/// run first, so the own keys are already set when they are added.
		/// </summary>
		static YYk()
		{
			y = "y.layout.multipage.MultiPageLayouter.NODE_CLUSTER_ID_DPKEY";
			b = "y.layout.multipage.MultiPageLayouter.NODE_ID_DPKEY";
			L = "y.layout.multipage.MultiPageLayouter.EDGE_ID_DPKEY";
			R = "y.layout.multipage.MultiPageLayouter.EDGE_LABEL_ID_DPKEY";
			P = "y.layout.multipage.MultiPageLayouter.NODE_LABEL_ID_DPKEY";
			D = "y.layout.multipage.MultiPageLayouter.EDGE_TYPE_DPKEY";
			reservedKeys = new bU();
			reservedKeys.Add(UR.v);
			reservedKeys.Add(UR.e);
			reservedKeys.Add(UR.R);
			reservedKeys.Add(UR.b);
			reservedKeys.Add(UR.W);
			reservedKeys.Add(y);
			reservedKeys.Add(b);
			reservedKeys.Add(L);
			reservedKeys.Add(R);
			reservedKeys.Add(P);
			reservedKeys.Add(D);
		}
		/// <summary>
		/// Defaults: a GG stage with E false, a 1000 by 1000 page, no time limit, groupMode 2 and
		/// the node heap on.
		/// </summary>
		public YYk(Lj d) : base(d)
		{
			stage = new GG();
			((GG)stage).E = false;
			maxPageSize = new Yp(1000d, 1000d);
			maxDuration = long.MaxValue;
			groupMode = 2;
			useNodeHeap = true;
		}
		public virtual bool A
		{
			get
			{
				return stageEnabled;
			}
			set
			{
				stageEnabled = value;
			}
		}
		/// <summary>
		/// Hook for the default element factory; F calls it at most once, on the first read while
		/// elementFactory is still null.
		/// </summary>
		protected virtual YYn Y()
		{
			return new YYG();
		}
		/// <summary>
		/// Lazily created on first read; assigning null makes the next read call Y again.
		/// </summary>
		public virtual YYn F
		{
			get
			{
				if (elementFactory == null)
				{
					elementFactory = Y();
				}
				return elementFactory;
			}
			set
			{
				elementFactory = value;
			}
		}
		public virtual YYx W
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
		/// The value passes through sbyte both ways; BundleKey only tests bits 1, 2 and 4 of the
		/// stored mask.
		/// </summary>
		public virtual YYs EdgeBundleMode
		{
			get
			{
				return (YYs)(sbyte)edgeBundleMask;
			}
			set
			{
				edgeBundleMask = (sbyte)value;
			}
		}
		public virtual YYd GroupMode
		{
			get
			{
				return (YYd)groupMode;
			}
			set
			{
				groupMode = (sbyte)value;
			}
		}
		/// <summary>
		/// long.MaxValue means no limit; any other value is compared with differences of RO.H()
		/// readings, so a value of 0 leaves no time at all.
		/// </summary>
		public virtual long MaxDuration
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
		/// <summary>
		/// Stage used by LayoutPage while A is true; LayoutPage assigns x to its x property before
		/// each run.
		/// </summary>
		public virtual LO h
		{
			get
			{
				return stage;
			}
			set
			{
				stage = value;
			}
		}
		/// <summary>
		/// Must run before any other step, since every helper reads context and InitializeGroups
		/// needs context to look up node ids.
		/// </summary>
		private void Initialize(RW d)
		{
			startTime = RO.H();
			graph = d;
			context = new YYj(d, this);
			changedPages = new bU();
			pages = new Rt();
			boundsCache = new Rz();
			InitializeGroups();
		}
		/// <summary>
		/// Both merge calls get a share of what is left at the moment they start: e.g. with 1000
		/// remaining, MergeClusters receives RO.Hd(700), and MergeSmallPages receives RO.Hd of half
		/// of whatever remains after it.
		/// </summary>
		private void MergePages()
		{
			if (HasTimeLeft())
			{
				// checkFull true lets FJI drop pages that IsNearlyFull reports from further
				// clustering after a rejected merge.
				MergeClusters(pages, RO.Hd(GetRemainingTime() * .7), false, true, 2);
			}
			if (HasTimeLeft())
			{
				// Pages with at most 6 nodes (page.a) are candidates for absorption into a
				// neighbour.
				MergeSmallPages(6, RO.Hd(GetRemainingTime() * .5));
			}
		}
		/// <summary>
		/// Each step is skipped once the budget is used up; ResolveConnectorPairs also gets its own
		/// sub-budget so it can stop midway.
		/// </summary>
		private void CompactPages()
		{
			if (HasTimeLeft())
			{
				MergeNeighbors(true, pages);
			}
			if (HasTimeLeft())
			{
				MergeAlongDimensions(pages);
			}
			if (HasTimeLeft())
			{
				ResolveConnectorPairs(pages, GetRemainingTime());
			}
		}
		/// <summary>
		/// Creates the edge between a bundle connector and the page node that stands for one
		/// original edge; the new edge serves as its own id, and the original's id is kept as
		/// originalId through the four-argument EdgeInfo constructor (type 1).
		/// </summary>
		private Yh CreateBundledEdge(RW d, RL source, RL target, Yh original, bool reversed)
		{
			context.p(d);
			object id = context.qh(original).H;
			Yh edge = F.T(context, source, target, id, reversed);
			context.sT(edge, new EdgeInfo(edge, edge, id, context));
			context.sf(edge, (object)edge);
			return edge;
		}
		/// <summary>
		/// Creates the connector for one bundle of edges leading off the page; the five-argument
		/// NodeInfo constructor gives it type 4, the node itself as id, the bundle key, and the
		/// opposite node's id as representedId.
		/// </summary>
		private RL CreateBundleConnector(RW d, RU edges, RL opposite)
		{
			context.p(d);
			object oppositeId = context.Ca(opposite);
			RL connector = F.bq(context, CollectRepresentedEdges(edges), oppositeId);
			// Built from the first edge of the bundle, so it equals the key under which
			// CreateConnectors grouped the bundle, and PairConnectors can find the partner
			// connector on another page.
			BundleKey key = new BundleKey(this, edges.t());
			context.sT(connector, new NodeInfo(connector, connector, key, oppositeId, context));
			context.sf(connector, (object)connector);
			return connector;
		}
		/// <summary>
		/// Returns the H value of the edge info of every edge in d, in list order; an empty list
		/// gives an empty result.
		/// </summary>
		private Yf CollectRepresentedEdges(RU d)
		{
			Yf e = new Yf();
			Rq f = d.A();
			while (true)
			{
				if (!f.h)
				{
					break;
				}
				YYp g = context.qh(f.S);
				e.Add(g.H);
				f.G();
			}
			return e;
		}
		/// <summary>
		/// Creates a connector of type 2 standing for referenced: a referenced node of Type 0 is
		/// represented by its own Id, any other type by the node it already represents. F.sq always
		/// receives info.representedId.
		/// </summary>
		private RL CreateConnectorNode(RW d, RL referenced)
		{
			context.p(d);
			NodeInfo info = (NodeInfo)context.qG(referenced);
			RL connector = F.sq(context, info.representedId);
			object represented;
			if (info.Type != 0)
			{
				represented = info.representedId;
			}
			else
			{
				represented = info.Id;
			}
			NodeInfo connectorInfo = new NodeInfo(connector, connector, null, represented, (sbyte)2, context);
			context.sT(connector, connectorInfo);
			context.sf(connector, (object)connector);
			return connector;
		}
		/// <summary>
		/// Group nodes get 30, 30 through d.P and record the original group's id as representedId,
		/// so InsertGroupNodes can look up their own parents and build nested chains.
		/// </summary>
		private RL CreateGroupNode(RW d, RL original)
		{
			RL groupNode = d.p();
			d.P(groupNode, 30d, 30d);
			object id = context.Ca(original);
			context.sT(groupNode, new NodeInfo(groupNode, groupNode, id, context));
			context.sf(groupNode, (object)groupNode);
			return groupNode;
		}
		/// <summary>
		/// The edge that links a proxy to the node it stands in for; type 2 with no originalId,
		/// since it represents no input edge.
		/// </summary>
		private Yh CreateConnectorEdge(RW d, RL source, RL target, RL connector)
		{
			context.p(d);
			object connectorId = context.Ca(connector);
			Yh edge = F.yT(context, source, target, connectorId);
			context.sT(edge, new EdgeInfo(edge, edge, (sbyte)2, context));
			context.sf(edge, (object)edge);
			return edge;
		}
		/// <summary>
		/// The new edge copies the original's id, type and originalId, so later merges treat it as
		/// the same input edge.
		/// </summary>
		private Yh CreateRedirectedEdge(RW d, RL source, RL target, Yh original, RL connector)
		{
			context.p(d);
			YYp originalInfo = context.qh(original);
			object connectorId = context.Ca(connector);
			Yh edge = F.W(context, source, target, originalInfo.H, connectorId);
			context.sT(edge, new EdgeInfo(edge, originalInfo));
			context.sf(edge, (object)edge);
			return edge;
		}
		/// <summary>
		/// The proxy (type 3) refers to the connector through referencingId, and the connector's
		/// referencingId is set to the proxy node, linking the pair both ways.
		/// </summary>
		private RL CreateProxyNode(RW d, RL connector)
		{
			context.p(d);
			object connectorId = context.Ca(connector);
			RL proxy = F.sM(context, connectorId);
			context.sT(proxy, new NodeInfo(proxy, proxy, connectorId, (sbyte)3, context));
			context.sf(proxy, (object)proxy);
			NodeInfo connectorInfo = (NodeInfo)context.qG(connector);
			connectorInfo.referencingId = proxy;
			return proxy;
		}
		/// <summary>
		/// Copies every label of d onto e through f.m, carrying label info where f.qE has one; a
		/// null or empty label array leaves e unchanged.
		/// </summary>
		internal static void CopyEdgeLabels(Yh d, Yh e, YYj f)
		{
			jG[] labels = ((RW)d.u).ya(d);
			if (labels == null || labels.Length == 0)
			{
				return;
			}
			for (int i = 0; i < labels.Length; i++)
			{
				hY copy = new hY();
				copy.y = labels[i].y;
				copy.T = ((UL)labels[i]).T;
				copy.q = labels[i].U;
				copy.S = labels[i].S;
				YYM info = f.qE(labels[i]);
				if (info != null)
				{
					f.sT((jG)copy, new LabelInfo(copy, info));
				}
				f.m(copy, e);
			}
		}
		/// <summary>
		/// Throws ArgumentException when any of the four id providers is missing; when d.x holds it
		/// returns an empty YYh and leaves all per-run state untouched.
		/// </summary>
		public virtual YYh Ja(RW d)
		{
			if (d.yT(b) == null)
			{
				throw new System.ArgumentException("DataProvider NODE_ID_DPKEY is not registered!");
			}
			if (d.yT(L) == null)
			{
				throw new System.ArgumentException("DataProvider EDGE_ID_DPKEY is not registered!");
			}
			if (d.yT(P) == null)
			{
				throw new System.ArgumentException("DataProvider NODE_LABEL_ID_DPKEY is not registered!");
			}
			if (d.yT(R) == null)
			{
				throw new System.ArgumentException("DataProvider EDGE_LABEL_ID_DPKEY is not registered!");
			}
			if (d.x)
			{
				return new YYh();
			}
			// The order matters: merging needs the pages DistributeNodes produced, and
			// FinalizePages assigns page numbers only after all merges.
			Initialize(d);
			DistributeNodes();
			MergePages();
			CompactPages();
			FinalizePages();
			YYh result = new YYh(pages, (YYa)context);
			// Both fields are cleared so the result is the only holder of the pages and the
			// context.
			pages = null;
			context = null;
			return result;
		}
		/// <summary>
		/// Pages not in changedPages are kept as they are. A changed page is copied without ids,
		/// given its group info, laid out, and kept only if the copy still passes FitsOnPage;
		/// otherwise the uncopied page stays. In all cases every node's pageNo becomes the page's
		/// index.
		/// </summary>
		private void FinalizePages()
		{
			Rt result = new Rt();
			for (int pageNo = 0; pageNo < pages.Count; pageNo++)
			{
				RW page = (RW)pages.f(pageNo);
				if (!changedPages.Contains(page))
				{
					result.Add(page);
					for (RR n = page.fu(); n.h; n.G())
					{
						NodeInfo info = (NodeInfo)context.qG(n.d);
						info.pageNo = pageNo;
					}
					continue;
				}
				RW copy = CopyGraph(page);
				TransferGroupInfo(page, copy);
				LayoutPage(copy);
				if (!FitsOnPage(copy))
				{
					result.Add(page);
					for (RR n = page.fu(); n.h; n.G())
					{
						NodeInfo info = (NodeInfo)context.qG(n.d);
						info.pageNo = pageNo;
					}
					continue;
				}
				result.Add(copy);
				for (RR n = copy.fu(); n.h; n.G())
				{
					NodeInfo info = (NodeInfo)context.qG(n.d);
					// Only the copy gets its ids reapplied, because CopyGraph ran with keepIds
					// false.
					context.sf(info.node, info.Id);
					info.pageNo = pageNo;
				}
				for (Rq e = copy.fp(); e.h; e.G())
				{
					EdgeInfo edgeInfo = (EdgeInfo)context.qh(e.S);
					context.sf(edgeInfo.edge, edgeInfo.Id);
				}
			}
			// The merge-only state is released; after this, ShareGroup and GetGroupOverlapScore
			// would return false and 0.
			pages = result;
			pageGroups = null;
			changedPages = null;
			boundsCache = null;
			groupParents = null;
			groupData = null;
		}
		/// <summary>
		/// Runs only when iM.lP(d) holds; it deletes the nodes that hierarchy.ll accepts and whose
		/// hierarchy.u(node).l is true, then calls xs on the hierarchy.
		/// </summary>
		private void RemoveEmptyGroupNodes(RW d)
		{
			if (iM.lP(d))
			{
				iM hierarchy = new iM(d);
				for (RR f = d.fu(); f.h; f.G())
				{
					RL node = f.d;
					if (hierarchy.ll(node) && hierarchy.u(node).l)
					{
						d.t(node);
					}
				}
				hierarchy.xs();
			}
		}
		/// <summary>
		/// visited stores for each node the 1-based index of the page where it was seen, so the
		/// default 0 never matches. When a node of type YYV.i finds its referenced partner stored
		/// with i + 1, both ends of the pair are on page i and t is tried on them. E.g. on page 0
		/// the first end stores 1 and the second end sees 1.
		/// </summary>
		private void ResolveConnectorPairs(Rt d, long duration)
		{
			long start = RO.H();
			Rb visited = bE.H();
			for (int i = 0; i < d.Count; i++)
			{
				RW page = (RW)d.f(i);
				bool modified = false;
				// Iterates a snapshot of the nodes, because the loop body may change the page.
				RR nodes = new RY(page.fu()).H();
				for (; nodes.h; nodes.G())
				{
					RL node = nodes.d;
					NodeInfo info = (NodeInfo)context.qG(node);
					if (info.Type != YYV.i)
					{
						continue;
					}
					RL referenced = context.Cl(info.referencingId);
					if (visited.T(referenced) == i + 1)
					{
						context.p(page);
						bool merged = t(referenced, node, CollectOriginalEdgeIds(node), context);
						if (merged)
						{
							changedPages.Add(page);
							modified = true;
						}
					}
					visited.T(node, i + 1);
					// On running out of time the current page is still cleaned before returning,
					// so a modified page is never left with stale group nodes.
					if (!IsWithinTime(start, duration))
					{
						if (modified)
						{
							RemoveEmptyGroupNodes(page);
						}
						return;
					}
				}
				if (modified)
				{
					RemoveEmptyGroupNodes(page);
				}
			}
		}
		/// <summary>
		/// Returns the originalId of every edge at d (d.ye()); the list is handed to t together
		/// with the connector pair.
		/// </summary>
		private Yf CollectOriginalEdgeIds(RL d)
		{
			Yf e = new Yf();
			Rq f = d.ye();
			while (true)
			{
				if (!f.h)
				{
					break;
				}
				EdgeInfo g = (EdgeInfo)context.qh(f.S);
				e.Add(g.originalId);
				f.G();
			}
			return e;
		}
		/// <summary>
		/// Counts nodes whose type is not YYV.f and stops at 4. Up to two such nodes, or exactly
		/// three with one of type YYV.D, pass without a bounds check. Otherwise the bounds from
		/// Lp.l are cached and compared, e.g. H 900 and I 1100 against 1000 by 1000 fails on I.
		/// </summary>
		private bool FitsOnPage(RW d)
		{
			int count = 0;
			int referenceCount = 0;
			for (RR g = d.fu(); g.h && count <= 3; g.G())
			{
				YYW info = context.qG(g.d);
				if (info.q != YYV.f)
				{
					count++;
					if (info.q == YYV.D)
					{
						referenceCount++;
					}
				}
			}
			if (count <= 2 || (count == 3 && referenceCount > 0))
			{
				return true;
			}
			Yn bounds = Lp.l(d, d.fu(), d.fp(), true);
			boundsCache.U(d, bounds);
			// Written as a negated comparison, so a NaN value also counts as not fitting.
			if (!(bounds.H <= maxPageSize.q))
			{
				return false;
			}
			return bounds.I <= maxPageSize.Y;
		}
		/// <summary>
		/// First stacks pages that fall short in height (horizontal false), then side by side, each
		/// with the narrower side at least 80% of the wider; the last two passes use ratio 0 and
		/// accept any mismatch.
		/// </summary>
		private void MergeAlongDimensions(Rt d)
		{
			MergePairs(false, .8, .8, d);
			MergePairs(true, .8, .8, d);
			MergePairs(false, .8, 0d, d);
			MergePairs(true, .8, 0d, d);
		}
		/// <summary>
		/// d is connectorsOnly: when true, only connector nodes of type YYV.i lead to neighbour
		/// pages.
		/// </summary>
		private void MergeNeighbors(bool d, Rt e)
		{
			MergeNeighborPages(false, .8, 0d, d, e);
			MergeNeighborPages(true, .8, 0d, d, e);
		}
		/// <summary>
		/// Candidates are pages below threshold in the chosen dimension, sorted by
		/// PageSizeComparer. After each successful combine the scan restarts from the new candidate
		/// list, because target changed; it ends when a full pass combines nothing or no candidates
		/// remain. The last candidate is only tried as a neighbour, never as the first page.
		/// </summary>
		private void MergeNeighborPages(bool horizontal, double threshold, double ratio, bool connectorsOnly, Rt target)
		{
			Rt candidates = CollectSmallPages(horizontal, threshold, target);
			bU candidateSet = new bU((RE)candidates);
			bool changed = true;
			while (changed)
			{
				if (candidates.Empty)
				{
					return;
				}
				changed = false;
				for (int n = 0; !changed && n < candidates.Count - 1; n++)
				{
					RW page = (RW)candidates.f(n);
					Rt neighbors = CollectNeighborPages(page, horizontal, candidateSet, connectorsOnly);
					for (int q = 0; !changed && q < neighbors.Count; q++)
					{
						RW neighbor = (RW)neighbors.f(q);
						RW combined = TryCombine(page, neighbor, horizontal, ratio);
						if (combined != null)
						{
							RemovePage(page, target);
							RemovePage(neighbor, target);
							target.Add(combined);
							changedPages.Add(combined);
							changed = true;
						}
					}
				}
				candidates = CollectSmallPages(horizontal, threshold, target);
				candidateSet = new bU((RE)candidates);
			}
		}
		/// <summary>
		/// Clears the info of every node, port, edge and label on d, removes d from e (when given),
		/// changedPages, boundsCache and pageGroups, then calls d.fH(). MergeClusters passes null
		/// for e because it tracks pages in its own queue.
		/// </summary>
		private void RemovePage(RW d, Rt e)
		{
			for (RR f = d.fu(); f.h; f.G())
			{
				RL node = f.d;
				context.sT(f.d, (YYW)null);
				Ub[] ports = d.yU(node);
				for (int j = 0; j < ports.Length; j++)
				{
					context.sT(ports[j], (YYE)null);
				}
			}
			for (Rq k = d.fp(); k.h; k.G())
			{
				Yh edge = k.S;
				context.sT(edge, (YYp)null);
				jG[] labels = d.ya(edge);
				for (int o = 0; o < labels.Length; o++)
				{
					context.sT(labels[o], (YYM)null);
				}
			}
			if (e != null)
			{
				e.Remove(d);
			}
			changedPages.Remove(d);
			boundsCache.yI(d);
			if (pageGroups != null)
			{
				pageGroups.yI(d);
			}
			d.fH();
		}
		/// <summary>
		/// Tries every pair k &lt; n of the sorted candidates; like MergeNeighborPages it restarts
		/// from a fresh candidate list after each merge.
		/// </summary>
		private void MergePairs(bool horizontal, double threshold, double ratio, Rt target)
		{
			Rt candidates = CollectSmallPages(horizontal, threshold, target);
			bool changed = true;
			while (changed)
			{
				if (candidates.Empty)
				{
					return;
				}
				changed = false;
				for (int k = 0; !changed && k < candidates.Count - 1; k++)
				{
					RW first = (RW)candidates.f(k);
					for (int n = k + 1; !changed && n < candidates.Count; n++)
					{
						RW second = (RW)candidates.f(n);
						RW combined = TryCombine(first, second, horizontal, ratio);
						if (combined != null)
						{
							RemovePage(first, target);
							RemovePage(second, target);
							target.Add(combined);
							changedPages.Add(combined);
							changed = true;
						}
					}
				}
				candidates = CollectSmallPages(horizontal, threshold, target);
			}
		}
		/// <summary>
		/// The summed length plus a 50 gap must fit the page, and the smaller-to-larger ratio of
		/// the other dimension must reach minRatio. E.g. widths 400 and 500 give 950, which fits
		/// 1000; heights 300 and 400 give .75, rejected at .8 and accepted at 0.
		/// </summary>
		private RW TryCombine(RW d, RW e, bool horizontal, double minRatio)
		{
			if (horizontal)
			{
				double width = GetWidth(d) + GetWidth(e) + 50d;
				if (!(width <= maxPageSize.q))
				{
					return null;
				}
				// Dividing the smaller value by the larger keeps the ratio in [0, 1] whichever
				// page is smaller.
				double ratio = GetHeight(d) < GetHeight(e) ? GetHeight(d) / GetHeight(e) : GetHeight(e) / GetHeight(d);
				if (!(ratio >= minRatio))
				{
					return null;
				}
				return Combine(d, e, horizontal);
			}
			else
			{
				double height = GetHeight(d) + GetHeight(e) + 50d;
				if (!(height <= maxPageSize.Y))
				{
					return null;
				}
				double ratio = GetWidth(d) < GetWidth(e) ? GetWidth(d) / GetWidth(e) : GetWidth(e) / GetWidth(d);
				if (!(ratio >= minRatio))
				{
					return null;
				}
				return Combine(d, e, horizontal);
			}
		}
		/// <summary>
		/// Calls Lp.d on d with its negated origin and copies it into a new bG, then calls Lp.d on
		/// e with offset minus its own origin and copies it too; the offset is d's height plus 50
		/// (stacked) or d's width plus 50 (side by side), passed through YbO.Fxl.s. Group info from
		/// both pages is moved over, and the computed size is cached as the new page's bounds.
		/// </summary>
		private RW Combine(RW d, RW e, bool horizontal)
		{
			RW combined = new bG();
			// keepIds true, so copied elements keep their ids in context.
			Gz copier = new Gz(new CopyFactory(this, true));
			Yb origin = GetOrigin(d);
			Lp.d(d, d.fu(), -origin.bt, -origin.Y);
			copier.by(d, combined);
			Yb secondOrigin = GetOrigin(e);
			Yb offset;
			Rp size;
			if (!horizontal)
			{
				offset = new Yb(0d, YbO.Fxl.s(GetHeight(d) + 50d, '\u0086', 218));
				size = new Rp(0, 0, RO.HC(YbO.Fxl.s(Ybi.FSm.h(GetWidth(d), GetWidth(e), 93, 47), 'Ð', 140)), RO.HC(YbO.Fxl.s(GetHeight(d) + GetHeight(e) + 50d, 'ʑ', 717)));
			}
			else
			{
				offset = new Yb(YbO.Fxl.s(GetWidth(d) + 50d, '&', 122), 0d);
				size = new Rp(0, 0, RO.HC(YbO.Fxl.s(GetWidth(d) + GetWidth(e) + 50d, 'ū', 311)), RO.HC(YbO.Fxl.s(Ybi.FSm.h(GetHeight(d), GetHeight(e), 271, 381), '̀', 796)));
			}
			Lp.d(e, e.fu(), offset.bt - secondOrigin.bt, offset.Y - secondOrigin.Y);
			copier.by(e, combined);
			TransferGroups(combined, d, e);
			boundsCache.U(combined, size);
			return combined;
		}
		/// <summary>
		/// Returns the cached bounds or computes them with Lp.l over all nodes and edges and caches
		/// them.
		/// </summary>
		private Yn GetBounds(RW d)
		{
			Yn e = (Yn)boundsCache.yv(d);
			if (e == null)
			{
				e = Lp.l(d, d.fu(), d.fp(), true);
				boundsCache.U(d, e);
			}
			return e;
		}
		private Yb GetOrigin(RW d)
		{
			Yn e = GetBounds(d);
			return new Yb(e.C, e.X);
		}
		private double GetWidth(RW d)
		{
			return GetBounds(d).H;
		}
		private double GetHeight(RW d)
		{
			return GetBounds(d).I;
		}
		/// <summary>
		/// A page qualifies when its size divided by the page limit is below threshold, e.g. width
		/// 700 on a 1000 page gives .7, below .8.
		/// </summary>
		private Rt CollectSmallPages(bool horizontal, double threshold, Rt source)
		{
			Rt result = new Rt();
			for (int i = 0; i < source.Count; i++)
			{
				RW page = (RW)source.f(i);
				if (horizontal)
				{
					if (GetWidth(page) / maxPageSize.q < threshold)
					{
						result.Add(page);
					}
				}
				else
				{
					if (GetHeight(page) / maxPageSize.Y < threshold)
					{
						result.Add(page);
					}
				}
			}
			bs.w(result, new PageSizeComparer(this, horizontal));
			return result;
		}
		/// <summary>
		/// Follows referencingId from each node of d to the page holding the referenced node; keeps
		/// pages that are candidates, differ from d and are not yet listed, and sorts them with
		/// NeighborSizeComparer.
		/// </summary>
		private Rt CollectNeighborPages(RW d, bool horizontal, bU candidates, bool connectorsOnly)
		{
			bU seen = new bU();
			Rt result = new Rt();
			for (RR k = d.fu(); k.h; k.G())
			{
				RL node = k.d;
				NodeInfo info = (NodeInfo)context.qG(node);
				RL referenced = context.Cl(info.referencingId);
				if (referenced == null)
				{
					continue;
				}
				if (connectorsOnly && info.Type != YYV.i)
				{
					continue;
				}
				zaldaNia.jalsaTro.Algorithms.Graph neighbor = referenced.w;
				if (neighbor == d || !candidates.Contains(neighbor) || seen.Contains(neighbor))
				{
					continue;
				}
				result.Add(neighbor);
				seen.Add(neighbor);
			}
			bs.w(result, new NeighborSizeComparer(this, horizontal));
			return result;
		}
		/// <summary>
		/// For each input node that is not of type YYV.f, builds a page holding a copy of the node,
		/// connectors for its edges and its groups, and lays it out. A page that fits goes to
		/// pages, or to its cluster's list if the node has a clusterId. Otherwise the page is split
		/// around the node, and the parts are merged back where possible. After all nodes,
		/// connectors are paired across pages and each cluster is merged on its own before joining
		/// pages.
		/// </summary>
		private void DistributeNodes()
		{
			Yf clusterIds = new Yf();
			Rz clusters = new Rz();
			Gz copier = new Gz(new CopyFactory(this, true));
			Rt allPages = new Rt();
			for (RR i = graph.fu(); i.h; i.G())
			{
				RL node = i.d;
				NodeInfo info = (NodeInfo)context.qG(node);
				// Nodes of type YYV.f get no page of their own here.
				if (info.Type == YYV.f)
				{
					continue;
				}
				RW page = CopyNodeGraph(node, copier);
				CreateConnectors(page);
				InsertGroupNodes(page);
				LayoutPage(page);
				if (FitsOnPage(page))
				{
					if (info.clusterId == null)
					{
						pages.Add(page);
					}
					else
					{
						if (!clusters.yn(info.clusterId))
						{
							clusters.U(info.clusterId, new Rt());
							clusterIds.Add(info.clusterId);
						}
						((Rt)clusters.yv(info.clusterId)).Add(page);
					}
					allPages.Add(page);
					continue;
				}
				RL root = context.Cl(info.Id);
				NodeInfo rootInfo = (NodeInfo)context.qG(root);
				// Depth 0 marks the root copy, so BuildMergedPage later keeps this copy over
				// deeper ones with the same represented id.
				rootInfo.depth = 0;
				RL connector = SplitAtNode(page, root);
				Rt parts = new Rt();
				// connector.w is the graph holding the connector that SplitAtNode returned, i.e.
				// the page that took the other nodes.
				parts.x(SplitAtConnectors((RW)connector.w, root, context.Ca(connector)));
				InsertGroupNodes(page);
				LayoutPage(page);
				// The root page is split further only after group nodes are rebuilt and it has
				// been laid out again.
				parts.x(SplitAtReferences(page, info.Id));
				if (info.clusterId != null)
				{
					RW rootPage = (RW)context.Cl(info.Id).w;
					allPages.Add(rootPage);
					// For a clustered node the root page leaves parts and goes to its cluster, so
					// only the cluster loop below adds it to pages.
					parts.Remove(rootPage);
					if (!clusters.yn(info.clusterId))
					{
						clusters.U(info.clusterId, new Rt());
						clusterIds.Add(info.clusterId);
					}
					((Rt)clusters.yv(info.clusterId)).Add(rootPage);
				}
				if (HasTimeLeft())
				{
					MergeClusters(parts, long.MaxValue, false, false, 2);
				}
				if (additionalPass && HasTimeLeft())
				{
					MergeClusters(parts, long.MaxValue, true, false, 2);
				}
				pages.x(parts);
				allPages.x(parts);
			}
			// Must run after all pages exist, because partner connectors may be on pages built for
			// later nodes.
			PairConnectors(allPages);
			Rk s = clusterIds.y();
			while (s.H)
			{
				Rt cluster = (Rt)clusters.yv(s.M());
				// Cluster pages go through merges with mode 4, then 2, then pairwise, then
				// neighbour, dimension and connector-pair compaction, all sharing the remaining
				// budget.
				MergeClusters(cluster, GetRemainingTime(), false, false, 4);
				MergeClusters(cluster, GetRemainingTime(), false, false, 2);
				MergeClusters(cluster, GetRemainingTime(), true, false, 2);
				MergeNeighbors(false, cluster);
				MergeAlongDimensions(cluster);
				ResolveConnectorPairs(cluster, GetRemainingTime());
				pages.x(cluster);
			}
		}
		/// <summary>
		/// Deals nodes alternately into two lists, starting with index 1: nodes with positive k
		/// first, then the rest. E.g. a, b, c with positive k and d without: a to [1], b to [0], c
		/// to [1], d to [0].
		/// </summary>
		private RY[] SplitAlternately(RY d)
		{
			RY[] e = new RY[2];
			e[0] = new RY();
			e[1] = new RY();
			RY connected = new RY();
			RY isolated = new RY();
			for (RR i = d.H(); i.h; i.G())
			{
				RL node = i.d;
				if (node.k <= 0)
				{
					isolated.Add(node);
				}
				else
				{
					connected.Add(node);
				}
			}
			int k = 1;
			for (RR m = connected.H(); m.h; m.G())
			{
				e[k % 2].Add(m.d);
				k++;
			}
			for (RR n = isolated.H(); n.h; n.G())
			{
				e[k % 2].Add(n.d);
				k++;
			}
			return e;
		}
		/// <summary>
		/// Flattens groups, then moves every node except e to a new page: a connector standing for
		/// e and a proxy are created, each other node's edges are re-created from the connector,
		/// and the connector plus the others are copied with ids kept, laid out, and deleted from
		/// d. d keeps e, the proxy and the proxy-to-e edge. Returns the node that context.Cl yields
		/// for the connector's id after the copy.
		/// </summary>
		private RL SplitAtNode(RW d, RL e)
		{
			RemoveGroupNodes(d);
			RY others = new RY();
			for (RR g = d.fu(); g.h; g.G())
			{
				RL node = g.d;
				if (node == e)
				{
					continue;
				}
				others.Add(node);
			}
			RL connector = CreateConnectorNode(d, e);
			RL proxy = CreateProxyNode(d, connector);
			for (RR n = others.H(); n.h; n.G())
			{
				RL other = n.d;
				// Iterates a copy of the edge list, because CreateRedirectedEdge adds edges to the
				// same node during the loop.
				for (Rq p = new RU(other.ye()).A(); p.h; p.G())
				{
					Yh edge = p.S;
					CreateRedirectedEdge(d, connector, other, edge, e);
				}
			}
			others.Add(connector);
			CreateConnectorEdge(d, proxy, e, connector);
			RW part = CopySubgraph(d, others, true);
			InsertGroupNodes(part);
			LayoutPage(part);
			for (RR s = others.H(); s.h; s.G())
			{
				d.t(s.d);
			}
			return context.Cl(connector);
		}
		/// <summary>
		/// Returns d alone when it fits. Otherwise the connectors on d are split into two halves:
		/// the first keeps the node referenced by f, the second gets a new connector, with
		/// redirected edges for its nodes and a proxy plus proxy edge on e's page. Both halves are
		/// copied, laid out and split again; the second half uses the new connector as its
		/// reference. E.g. with one connector c, the halves are {referenced} and {c, connector},
		/// and both pass FitsOnPage by node count.
		/// </summary>
		private Rt SplitAtConnectors(RW d, RL e, object f)
		{
			if (FitsOnPage(d))
			{
				Rt single = new Rt();
				single.Add(d);
				return single;
			}
			RemoveGroupNodes(d);
			RY connectors = new RY();
			for (RR j = d.fu(); j.h; j.G())
			{
				NodeInfo info = (NodeInfo)context.qG(j.d);
				if (info.Type == YYV.i)
				{
					connectors.Add(info.node);
				}
			}
			RW ownerPage = (RW)e.w;
			RL referenced = context.Cl(f);
			RL connector = CreateConnectorNode(d, referenced);
			RL proxy = CreateProxyNode(ownerPage, connector);
			RY[] halves = SplitAlternately(connectors);
			halves[0].Add(referenced);
			for (RR r = halves[1].H(); r.h; r.G())
			{
				RL node = r.d;
				for (Rq v = new RU(node.ye()).A(); v.h; v.G())
				{
					Yh edge = v.S;
					CreateRedirectedEdge(d, connector, node, edge, referenced);
				}
			}
			halves[1].Add(connector);
			CreateConnectorEdge(ownerPage, proxy, e, connector);
			Rt result = new Rt();
			RW first = CopySubgraph(d, halves[0], true);
			InsertGroupNodes(first);
			LayoutPage(first);
			result.x(SplitAtConnectors(first, e, f));
			RW second = CopySubgraph(d, halves[1], true);
			InsertGroupNodes(second);
			LayoutPage(second);
			result.x(SplitAtConnectors(second, e, (object)connector));
			return result;
		}
		/// <summary>
		/// Works like SplitAtConnectors but splits on nodes of type YYV.i or YYV.D, keeps the proxy
		/// on d's first half, and gives the new connector the referenced node's depth plus one, so
		/// BuildMergedPage prefers shallower copies.
		/// </summary>
		private Rt SplitAtReferences(RW d, object e)
		{
			if (FitsOnPage(d))
			{
				Rt single = new Rt();
				single.Add(d);
				return single;
			}
			RemoveGroupNodes(d);
			RY references = new RY();
			for (RR i = d.fu(); i.h; i.G())
			{
				RL node = i.d;
				YYW info = context.qG(node);
				if (info.q == YYV.i || info.q == YYV.D)
				{
					references.Add(node);
				}
			}
			RL referenced = context.Cl(e);
			RL connector = CreateConnectorNode(d, referenced);
			RL proxy = CreateProxyNode(d, connector);
			int depth = ((NodeInfo)context.qG(referenced)).depth;
			((NodeInfo)context.qG(connector)).depth = depth + 1;
			RY[] halves = SplitAlternately(references);
			halves[0].Add(referenced);
			halves[0].Add(proxy);
			for (RR r = halves[1].H(); r.h; r.G())
			{
				RL node = r.d;
				for (Rq v = new RU(node.ye()).A(); v.h; v.G())
				{
					Yh edge = v.S;
					CreateRedirectedEdge(d, connector, node, edge, referenced);
				}
			}
			halves[1].Add(connector);
			CreateConnectorEdge(d, proxy, referenced, connector);
			Rt result = new Rt();
			RW first = CopySubgraph(d, halves[0], true);
			InsertGroupNodes(first);
			LayoutPage(first);
			result.x(SplitAtReferences(first, e));
			RW second = CopySubgraph(d, halves[1], true);
			InsertGroupNodes(second);
			LayoutPage(second);
			result.x(SplitAtReferences(second, (object)connector));
			return result;
		}
		/// <summary>
		/// The first node of type YYV.i with a given bundleKey waits in open; the next one with an
		/// equal key (BundleKey.Equals and GetHashCode) is linked to it through each other's Id,
		/// and the key is freed, so a third equal connector starts a new pair.
		/// </summary>
		private void PairConnectors(Rt d)
		{
			Rz open = new Rz();
			for (int f = 0; f < d.Count; f++)
			{
				RW page = (RW)d.f(f);
				for (RR i = page.fu(); i.h; i.G())
				{
					NodeInfo info = (NodeInfo)context.qG(i.d);
					if (info.Type != YYV.i)
					{
						continue;
					}
					RL partner = (RL)open.yv(info.bundleKey);
					if (partner == null)
					{
						open.U(info.bundleKey, info.node);
						continue;
					}
					open.yI(info.bundleKey);
					NodeInfo partnerInfo = (NodeInfo)context.qG(partner);
					partnerInfo.referencingId = info.Id;
					info.referencingId = partnerInfo.Id;
				}
			}
		}
		/// <summary>
		/// True only when all four id providers are registered and the base check H(d) also passes.
		/// </summary>
		public override bool bb(RW d)
		{
			if (d.yT(b) != null && d.yT(L) != null && d.yT(P) != null && d.yT(R) != null)
			{
				return H(d);
			}
			return false;
		}
		public virtual Yp l
		{
			get
			{
				return maxPageSize;
			}
			set
			{
				maxPageSize = value;
			}
		}
		/// <summary>
		/// True only if a hierarchy exists (iM.lP) and at least one node is flagged by the UR.v
		/// provider.
		/// </summary>
		private bool HasGroups(RW d)
		{
			if (!iM.lP(d))
			{
				return false;
			}
			Yx groupFlags = d.yT(UR.v);
			for (RR f = d.fu(); f.h; f.G())
			{
				if (groupFlags.V(f.d))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// For every input node, records its parent's id (or null) and, for parents, the UR.b value
		/// of the parent node. Nothing is recorded when groupMode is 0 or there are no group nodes;
		/// the maps then stay null and group handling is off for the run.
		/// </summary>
		private void InitializeGroups()
		{
			if (groupMode != 0 && HasGroups(graph))
			{
				groupParents = new Rz();
				groupData = new Rz();
				pageGroups = new Rz();
				iM hierarchy = new iM(graph);
				Yx nodeData = graph.yT(UR.b);
				for (RR f = graph.fu(); f.h; f.G())
				{
					RL node = f.d;
					object id = context.Ca(node);
					RL parent = hierarchy.Y(node);
					object parentId = null;
					if (parent != null)
					{
						parentId = context.Ca(parent);
					}
					groupParents.U(id, parentId);
					if (parentId != null)
					{
						Rn data = null;
						if (nodeData != null)
						{
							data = (Rn)nodeData.j(parent);
						}
						groupData.U(parentId, data);
					}
				}
				hierarchy.xs();
				return;
			}
			groupParents = null;
			groupData = null;
			pageGroups = null;
		}
		/// <summary>
		/// Goes negative once the budget is spent, e.g. maxDuration 5000 and 6000 elapsed gives
		/// -1000; callers then get a non-positive duration, which IsWithinTime rejects.
		/// </summary>
		private long GetRemainingTime()
		{
			if (maxDuration == long.MaxValue)
			{
				return long.MaxValue;
			}
			return maxDuration - (RO.H() - startTime);
		}
		private bool HasTimeLeft()
		{
			return IsWithinTime(startTime, maxDuration);
		}
		/// <summary>
		/// Strict comparison, so a duration of 0 is already expired.
		/// </summary>
		private bool IsWithinTime(long start, long duration)
		{
			long elapsed = RO.H() - start;
			return elapsed < duration;
		}
		internal int GetWeight(RW d)
		{
			int weight = 0;
			for (RR f = d.fu(); f.h; f.G())
			{
				RL node = f.d;
				NodeInfo info = (NodeInfo)context.qG(node);
				if (info.Type == YYV.i || info.Type == YYV.H)
				{
					weight += node.I;
				}
				else if (info.Type == YYV.D)
				{
					RL referenced = context.Cl(info.referencingId);
					weight += referenced.I;
				}
			}
			return weight;
		}
		/// <summary>
		/// Counts the group ids two pages share by walking the smaller set; passes f and 25 points
		/// per shared group to Yjd.t. Returns 0 when grouping is off.
		/// </summary>
		internal int GetGroupOverlapScore(zaldaNia.jalsaTro.Algorithms.Graph d, zaldaNia.jalsaTro.Algorithms.Graph e, int f)
		{
			if (pageGroups == null)
			{
				return 0;
			}
			bU first = (bU)pageGroups.yv(d);
			bU second = (bU)pageGroups.yv(e);
			bU smaller = first.Count < second.Count ? first : second;
			bU larger = first.Count < second.Count ? second : first;
			int shared = 0;
			Rk n = smaller.y();
			while (n.H)
			{
				if (larger.Contains(n.M()))
				{
					shared++;
				}
			}
			return Yjd.t(f, shared * 25, 277, 'ę');
		}
		/// <summary>
		/// Computes f * 2 * d / e in double before the helpers, e.g. 10, 40 and 100 give 50; e of 0
		/// makes the double division give infinity or NaN rather than throw.
		/// </summary>
		internal static int GetScaledRatio(int d, int e, int f)
		{
			return RO.HC(YbO.Fxl.s(f * 2.0 * d / e, 'ˌ', 656));
		}
		/// <summary>
		/// Queues every page with at most maxNodes nodes. Each queued page is tried against the
		/// pages its connectors point to, with its own nodes held fixed. The first neighbour that
		/// gives a page which fits and has no overlap within 5 replaces both pages. remaining lets
		/// stale queue entries be skipped, and a result that is still small is queued again.
		/// </summary>
		private void MergeSmallPages(int maxNodes, long duration)
		{
			long start = RO.H();
			Yf queue = new Yf();
			Rk i = pages.y();
			while (i.H)
			{
				RW page = (RW)i.M();
				if (page.a <= maxNodes)
				{
					queue.Add(page);
				}
			}
			bU remaining = new bU((RE)queue);
			while (!queue.l)
			{
				if (!IsWithinTime(start, duration))
				{
					return;
				}
				RW current = (RW)queue.n();
				if (!remaining.Contains(current))
				{
					continue;
				}
				Yf neighbors = new Yf();
				// Holds current's nodes; CopyFactory adds each copy of a node in this set to the
				// same set, so the fixed-node provider also matches the copies in the combined
				// page.
				bU fixedNodes = new bU();
				for (RR p = current.fu(); p.h; p.G())
				{
					NodeInfo info = (NodeInfo)context.qG(p.d);
					if (info.Type == YYV.i)
					{
						RL referenced = context.Cl(info.referencingId);
						neighbors.Add(referenced.w);
					}
					fixedNodes.Add(info.node);
				}
				Rk s = neighbors.y();
				while (s.H)
				{
					RW neighbor = (RW)s.M();
					// Pages that share a group are not combined here.
					if (ShareGroup(neighbor, current))
					{
						continue;
					}
					RY removed = new RY();
					RW combined = CombineTwo(neighbor, current, fixedNodes, removed);
					context.p(combined);
					Yb(combined, new FixedNodeProvider(fixedNodes), context);
					if (!FitsOnPage(combined))
					{
						continue;
					}
					if (HasOverlap(combined, fixedNodes, 5d))
					{
						continue;
					}
					RemovePage(neighbor, pages);
					remaining.Remove(neighbor);
					RemovePage(current, pages);
					remaining.Remove(current);
					pages.Add(combined);
					changedPages.Add(combined);
					if (combined.a <= maxNodes)
					{
						queue.Add(combined);
						remaining.Add(combined);
					}
					// Ids are reapplied only after the old pages are gone, because BuildMergedPage
					// copied without ids.
					RestoreIds(combined);
					for (RR r = removed.H(); r.h; r.G())
					{
						RL node = r.d;
						// Nodes that BuildMergedPage could not delete on the merged page are
						// deleted from their own graphs only after the merge was accepted.
						node.w.t(node);
					}
					break;
				}
			}
		}
		/// <summary>
		/// Override hook for laying out a combined page; the default lays out around the fixed
		/// nodes with no fixed edges.
		/// </summary>
		protected virtual void Yb(RW d, Yx e, YYj f)
		{
			LayoutWithinPage(d, e, null);
		}
		/// <summary>
		/// Reapplies each node's and edge's stored id through context.sf, e.g. after a copy made
		/// with keepIds false.
		/// </summary>
		private void RestoreIds(RW d)
		{
			for (RR e = d.fu(); e.h; e.G())
			{
				NodeInfo info = (NodeInfo)context.qG(e.d);
				context.sf(info.node, info.id);
			}
			for (Rq g = d.fp(); g.h; g.G())
			{
				EdgeInfo info = (EdgeInfo)context.qh(g.S);
				context.sf(info.edge, info.Id);
			}
		}
		/// <summary>
		/// Bounds from Lp.l over the nodes that are not fixed and the edges that are neither fixed
		/// nor attached to a fixed node; a null provider means nothing of that kind is fixed.
		/// </summary>
		private Yn GetLayoutBounds(RW d, Yx fixedNodes, Yx fixedEdges)
		{
			RY nodes = new RY();
			for (RR i = d.fu(); i.h; i.G())
			{
				RL node = i.d;
				if (fixedNodes == null || !fixedNodes.V(node))
				{
					nodes.Add(node);
				}
			}
			RU edges = new RU();
			for (Rq m = d.fp(); m.h; m.G())
			{
				Yh edge = m.S;
				if (fixedEdges != null && fixedEdges.V(edge))
				{
					continue;
				}
				if (fixedNodes != null && (fixedNodes.V(edge.R) || fixedNodes.V(edge.e)))
				{
					continue;
				}
				edges.Add(edge);
			}
			return Lp.l(d, nodes.H(), edges.A(), true);
		}
		/// <summary>
		/// Adds a temporary frame node (d.S with maxPageSize, d.F with the bounds' k, i point) and
		/// wraps the group, id and parent providers so the frame is a group enclosing every
		/// top-level node. It then runs a YRq layouter with the fixed-node and fixed-edge
		/// providers, restores or removes the original providers and deletes the frame.
		/// </summary>
		private void LayoutWithinPage(RW d, Yx fixedNodes, Yx fixedEdges)
		{
			Yn bounds = GetLayoutBounds(d, fixedNodes, fixedEdges);
			Yb location = new Yb(bounds.k, bounds.i);
			RL frame = d.p();
			d.S(frame, maxPageSize);
			d.F(frame, location);
			// The originals must be read before the wrappers replace them, so they can be put back
			// afterwards.
			Yx parents = d.yT(UR.e);
			Yx groupFlags = d.yT(UR.v);
			Yx ids = d.yT(UR.R);
			((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.v, (Yx)new FrameGroupProvider(frame, groupFlags));
			((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.R, (Yx)new FrameIdProvider(frame, ids));
			((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.e, (Yx)new FrameParentProvider(frame, parents));
			YRq layouter = new YRq();
			layouter.U = 10;
			layouter.j = true;
			layouter.f = YRY.t;
			layouter.W = YRR.l;
			tL coreLayouter = x as tL;
			// Uses the core layouter's x value when x is a tL, otherwise -1 cast to iC.
			iC orientation = coreLayouter != null ? coreLayouter.x : (iC)(-1);
			layouter.a = (YRb)(sbyte)orientation;
			// A constant-false provider stands in when nothing is fixed, so YRq always finds a
			// provider under bor and bos.
			if (fixedNodes != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)d).l(YRq.bor, fixedNodes);
			}
			else
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)d).l(YRq.bor, bW.nu((object)false));
			}
			if (fixedEdges != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)d).l(YRq.bos, fixedEdges);
			}
			else
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)d).l(YRq.bos, bW.nu((object)false));
			}
			layouter.bL(d);
			// A provider that did not exist before is removed rather than left behind as the
			// wrapper.
			if (groupFlags != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.v, groupFlags);
			}
			else
			{
				d.kR(UR.v);
			}
			if (ids != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.R, ids);
			}
			else
			{
				d.kR(UR.R);
			}
			if (parents != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.e, parents);
			}
			else
			{
				d.kR(UR.e);
			}
			d.kR(YRq.bor);
			d.kR(YRq.bos);
			d.t(frame);
		}
		/// <summary>
		/// For each node in nodes, the bounds are widened by margin on every side, e.g. 10, 10, 20,
		/// 20 with margin 5 becomes 5, 5, 30, 30. The method returns true as soon as Yd.X accepts
		/// any other node's bounds against that box, including other nodes of the set.
		/// </summary>
		private bool HasOverlap(RW d, bU nodes, double margin)
		{
			for (RR g = d.fu(); g.h; g.G())
			{
				RL node = g.d;
				if (!nodes.Contains(node))
				{
					continue;
				}
				Yd bounds = d.lQ(node);
				Yd enlarged = new Yd(bounds.H - margin, bounds.da - margin, bounds.q + 2.0 * margin, ((Yp)bounds).Y + 2.0 * margin);
				for (RR m = d.fu(); m.h; m.G())
				{
					RL other = m.d;
					if (other == node)
					{
						continue;
					}
					Yd otherBounds = d.lQ(other);
					if (Yd.X(otherBounds, enlarged))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// True if any group id of d also occurs in e's set; false when grouping is off.
		/// </summary>
		private bool ShareGroup(RW d, RW e)
		{
			if (pageGroups == null)
			{
				return false;
			}
			bU first = (bU)pageGroups.yv(d);
			bU second = (bU)pageGroups.yv(e);
			Rk i = first.y();
			while (i.H)
			{
				if (second.Contains(i.M()))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Assigns x to the stage before each run, so a changed core layouter is always used.
		/// </summary>
		private void LayoutPage(RW d)
		{
			if (stageEnabled)
			{
				h.x = x;
				h.bL(d);
				return;
			}
			x.bL(d);
		}
		private void MergeClusters(Rt d, long duration, bool pairwise, bool checkFull, int mode)
		{
			long start = RO.H();
			Yf queue = new Yf((RE)d);
			Rz cells = new Rz();
			for (Yi cell = queue.U; cell != null; cell = cell.H())
			{
				RW page = (RW)cell.C;
				cells.U(page, cell);
			}
			d.Clear();
			// Pairwise mode always uses mode 2, since exactly two pages (members 0 and 1) are
			// combined.
			FJI merger = new FJI(this, queue, checkFull, pairwise ? 2 : mode);
			while (IsWithinTime(start, duration))
			{
				FJh cluster = merger.l();
				if (cluster == null)
				{
					break;
				}
				Rt members = cluster.GetPages();
				RY removed = new RY();
				bU fixedNodes;
				RW combined;
				if (pairwise)
				{
					RW first = (RW)members.f(0);
					RW second = (RW)members.f(1);
					if (ShareGroup(first, second))
					{
						// Sharing a group skips the pair without rejecting it in the merger.
						continue;
					}
					RW smaller = first.I < second.I ? first : second;
					fixedNodes = new bU((RE)new RY(smaller.fu()));
					combined = BuildMergedPage(members, fixedNodes, removed);
					LayoutWithinPage(combined, new FixedSubsetProvider(fixedNodes), null);
				}
				else
				{
					fixedNodes = null;
					combined = BuildMergedPage(members, null, removed);
					LayoutPage(combined);
				}
				if (!FitsOnPage(combined) || (pairwise && HasOverlap(combined, fixedNodes, 5d)))
				{
					merger.RejectCluster(cluster);
					continue;
				}
				merger.AcceptMerge(cluster, combined);
				RestoreIds(combined);
				for (RR r = removed.H(); r.h; r.G())
				{
					RL node = r.d;
					node.w.t(node);
				}
				Rk it = members.y();
				while (it.H)
				{
					RW old = (RW)it.M();
					Yi oldCell = (Yi)cells.yv(old);
					queue.tt(oldCell);
					// null list, because the page is tracked only in queue, which tt already
					// updated.
					RemovePage(old, null);
				}
				Yi added = queue.Y(combined);
				cells.U(combined, added);
			}
			Rk rest = queue.y();
			while (rest.H)
			{
				RW page = (RW)rest.M();
				d.Add(page);
			}
		}
		/// <summary>
		/// True when the page covers more than 70% of the page area, or more than 90% of its width
		/// or its height. E.g. 800 by 900 on 1000 by 1000 covers .72 of the area.
		/// </summary>
		internal bool IsNearlyFull(RW d)
		{
			double width = GetWidth(d);
			double height = GetHeight(d);
			double area = height * width;
			double pageArea = maxPageSize.q * maxPageSize.Y;
			if (area / pageArea > .7)
			{
				return true;
			}
			if (width / maxPageSize.q > .9)
			{
				return true;
			}
			return height / maxPageSize.Y > .9;
		}
		/// <summary>
		/// Copies the given nodes of d into a new graph through Gz.by; keepIds decides whether the
		/// copies keep their ids in context.
		/// </summary>
		private RW CopySubgraph(RW d, RY nodes, bool keepIds)
		{
			Gz copier = new Gz(new CopyFactory(this, keepIds));
			RW copy = (RW)copier.by(d, nodes.H());
			return copy;
		}
		private RW CopyGraph(RW d)
		{
			Gz copier = new Gz(new CopyFactory(this, false));
			RW copy = (RW)copier.u(d);
			return copy;
		}
		/// <summary>
		/// Copies the single node d out of its graph w, keeping ids when copier was made with
		/// keepIds true.
		/// </summary>
		private RW CopyNodeGraph(RL d, Gz copier)
		{
			return (RW)copier.by(d.w, new RY(d).H());
		}
		/// <summary>
		/// Without group handling, returns every node; otherwise only the nodes hierarchy.ll
		/// rejects, so merges copy pages without their group nodes and InsertGroupNodes rebuilds
		/// them.
		/// </summary>
		private RR GetLeafNodes(RW d)
		{
			if (groupParents == null)
			{
				return d.fu();
			}
			RY leaves = new RY();
			iM hierarchy = new iM(d);
			for (RR g = d.fu(); g.h; g.G())
			{
				RL node = g.d;
				if (!hierarchy.ll(node))
				{
					leaves.Add(node);
				}
			}
			hierarchy.xs();
			return leaves.H();
		}
		private RW CombineTwo(RW d, RW e, bU fixedNodes, RY removed)
		{
			Rt i = new Rt();
			i.Add(d);
			i.Add(e);
			return BuildMergedPage(i, fixedNodes, removed);
		}
		/// <summary>
		/// Replaces two connector nodes of one bundle with direct edges between the nodes at their
		/// far ends (d.yg().d and e.yg().d). Each edge at e gives one new edge in the same
		/// direction, with the original id as Id, type 0 and e's edge labels; deleting both
		/// connectors then removes their old edges.
		/// </summary>
		private RU JoinConnectors(RL d, RL e, RW page, bool keepIds)
		{
			RL first = d.yg().d;
			RL second = e.yg().d;
			Rz originals = new Rz();
			for (Rq m = d.ye(); m.h; m.G())
			{
				EdgeInfo info = (EdgeInfo)context.qh(m.S);
				originals.U(info.originalId, info.edge);
			}
			RU created = new RU();
			for (Rq p = e.ye(); p.h; p.G())
			{
				Yh edge = p.S;
				// An edge whose target (e) is the connector e runs from second to first, keeping
				// the original direction.
				Yh joined = edge.e == e ? page.o(second, first) : page.o(first, second);
				object originalId = ((EdgeInfo)context.qh(edge)).originalId;
				context.sT(joined, new EdgeInfo(joined, originalId, (sbyte)0, context));
				if (keepIds)
				{
					context.sf(joined, originalId);
				}
				created.Add(joined);
				RU path = new RU(edge);
				Yh original = (Yh)originals.yv(originalId);
				if (edge.e != e)
				{
					path.u((object)original);
				}
				else
				{
					path.Y((object)original);
				}
				context.p(page);
				CopyEdgeLabels(edge, joined, context);
			}
			page.t(d);
			page.t(e);
			return created;
		}
		/// <summary>
		/// Copies the leaf nodes of every page into one graph; returns null for an empty list.
		/// Connector pairs that meet on the merged page are joined. For a represented id with at
		/// least two copies, the copy with the smallest depth (the earlier one on ties) takes all
		/// edges of the others. The other copies are deleted, along with the nodes that refer to
		/// them. Group nodes are inserted last.
		/// </summary>
		private RW BuildMergedPage(Rt d, bU fixedNodes, RY removed)
		{
			if (d.Empty)
			{
				return null;
			}
			Gz copier = new Gz(new CopyFactory(this, false, fixedNodes));
			RW first = (RW)d.f(0);
			RW merged = (RW)copier.by(first, GetLeafNodes(first));
			for (int k = 1; k < d.Count; k++)
			{
				RW page = (RW)d.f(k);
				copier.o(page, GetLeafNodes(page), merged);
			}
			Rz bundles = new Rz();
			RL[] nodes = merged.fq();
			Yf representedIds = new Yf();
			Rz copiesById = new Rz();
			Rz nodesById = new Rz();
			for (int r = 0; r < nodes.Length; r++)
			{
				RL node = nodes[r];
				NodeInfo info = (NodeInfo)context.qG(node);
				nodesById.U(info.Id, node);
				// Only nodes of type YYV.H or 0 can be duplicates of the same represented element.
				if (info.Type == YYV.H || info.Type == 0)
				{
					if (!copiesById.yn(info.representedId))
					{
						copiesById.U(info.representedId, new RY(node));
						representedIds.Add(info.representedId);
					}
					else
					{
						((RY)copiesById.yv(info.representedId)).Add(node);
					}
				}
				else if (info.Type == YYV.i)
				{
					object key = info.bundleKey;
					RL partner = (RL)bundles.yv(key);
					if (partner == null)
					{
						bundles.U(key, node);
					}
					else
					{
						bundles.yI(key);
						JoinConnectors(partner, node, merged, false);
					}
				}
			}
			Rk ab = representedIds.y();
			while (ab.H)
			{
				RY copies = (RY)copiesById.yv(ab.M());
				if (copies.C < 2)
				{
					continue;
				}
				NodeInfo best = (NodeInfo)context.qG(copies.e());
				for (RR ae = copies.H(); ae.h; ae.G())
				{
					NodeInfo candidate = (NodeInfo)context.qG(ae.d);
					if (candidate.depth < best.depth)
					{
						best = candidate;
					}
				}
				RL target = best.node;
				for (RR ah = copies.H(); ah.h; ah.G())
				{
					RL copy = ah.d;
					if (copy == target)
					{
						continue;
					}
					for (Rq aj = new RU(copy.yK()).A(); aj.h; aj.G())
					{
						Yh inEdge = aj.S;
						// Edges already ending at target are skipped; they are deleted together
						// with copy.
						if (inEdge.R != target)
						{
							merged.I(inEdge, inEdge.R, target);
						}
					}
					for (Rq al = new RU(copy.yI()).A(); al.h; al.G())
					{
						Yh outEdge = al.S;
						if (outEdge.e != target)
						{
							merged.I(outEdge, target, outEdge.e);
						}
					}
					merged.t(copy);
					NodeInfo copyInfo = (NodeInfo)context.qG(copy);
					RL referencing = (RL)nodesById.yv(copyInfo.referencingId);
					// A referencing node that is not on the merged page lives in another graph; it
					// is returned in removed, so the caller can delete it only once the merge is
					// accepted.
					if (referencing == null)
					{
						referencing = context.Cl(copyInfo.referencingId);
						removed.Add(referencing);
					}
					else
					{
						merged.t(referencing);
					}
				}
			}
			InsertGroupNodes(merged);
			return merged;
		}
		/// <summary>
		/// Installs fresh group-flag, parent and data providers and an identity id provider, then
		/// walks the nodes: each node's parent id from groupParents gets one group node per id.
		/// Group nodes join the work list, so their own parents are created too and nested groups
		/// are rebuilt. The group ids used are stored in pageGroups for d.
		/// </summary>
		private void InsertGroupNodes(RW d)
		{
			if (groupParents == null)
			{
				return;
			}
			Rb groupFlags = bE.H();
			((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.v, (Yx)groupFlags);
			Rb parents = bE.H();
			((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.e, (Yx)parents);
			Rb nodeData = bE.H();
			((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.b, (Yx)nodeData);
			((zaldaNia.jalsaTro.Algorithms.Graph)d).l(UR.R, (Yx)new GroupIdentityProvider());
			Rz created = new Rz();
			bU groupIds = new bU();
			pageGroups.U(d, groupIds);
			RY queue = new RY(d.fu());
			while (!queue.l)
			{
				RL node = queue.Y();
				NodeInfo info = (NodeInfo)context.qG(node);
				// Unless groupMode is 2, only nodes of Type 0 or YYV.f get a group parent.
				if (groupMode != 2 && info.Type != 0 && info.Type != YYV.f)
				{
					continue;
				}
				object parentId = groupParents.yv(info.representedId);
				if (parentId == null)
				{
					continue;
				}
				RL groupNode = (RL)created.yv(parentId);
				if (groupNode == null)
				{
					groupNode = CreateGroupNode(d, context.Cq(parentId));
					groupIds.Add(parentId);
					created.U(parentId, groupNode);
					nodeData.j(groupNode, groupData.yv(parentId));
					groupFlags.V(groupNode, true);
				}
				parents.j(node, groupNode);
				queue.Add(groupNode);
			}
		}
		/// <summary>
		/// Moves the group info of both source pages onto the combined page d.
		/// </summary>
		private void TransferGroups(RW d, RW e, RW f)
		{
			TransferGroupInfo(e, d);
			TransferGroupInfo(f, d);
		}
		/// <summary>
		/// Copies group flags, group data and parent links from d to the matching nodes of e,
		/// matching e's NodeInfo.Id with YYW.u of d's nodes, and adds d's group ids to e's set. If
		/// e has no hierarchy yet, new providers and an identity id provider are installed first.
		/// Nothing happens when grouping is off or d has no hierarchy.
		/// </summary>
		private void TransferGroupInfo(RW d, RW e)
		{
			if (groupParents == null || !iM.lP(d))
			{
				return;
			}
			Rb groupFlags;
			Rb parents;
			Rb nodeData;
			if (iM.lP(e))
			{
				groupFlags = (Rb)e.yT(UR.v);
				parents = (Rb)e.yT(UR.e);
				nodeData = (Rb)e.yT(UR.b);
			}
			else
			{
				groupFlags = bE.H();
				((zaldaNia.jalsaTro.Algorithms.Graph)e).l(UR.v, (Yx)groupFlags);
				parents = bE.H();
				((zaldaNia.jalsaTro.Algorithms.Graph)e).l(UR.e, (Yx)parents);
				nodeData = bE.H();
				((zaldaNia.jalsaTro.Algorithms.Graph)e).l(UR.b, (Yx)nodeData);
				((zaldaNia.jalsaTro.Algorithms.Graph)e).l(UR.R, (Yx)new PageIdentityProvider());
			}
			bU groups = (bU)pageGroups.yv(d);
			if (pageGroups.yn(e))
			{
				((bU)pageGroups.yv(e)).x(groups);
			}
			else
			{
				pageGroups.U(e, groups);
			}
			Rz copies = new Rz();
			for (RR n = e.fu(); n.h; n.G())
			{
				NodeInfo info = (NodeInfo)context.qG(n.d);
				copies.U(info.Id, info.node);
			}
			Yx sourceFlags = d.yT(UR.v);
			Yx sourceParents = d.yT(UR.e);
			Yx sourceData = d.yT(UR.b);
			for (RR s = d.fu(); s.h; s.G())
			{
				RL node = s.d;
				YYW info = context.qG(node);
				RL copy = (RL)copies.yv(info.u);
				bool isGroup = sourceFlags.V(node);
				groupFlags.V(copy, isGroup);
				if (isGroup && sourceData != null)
				{
					nodeData.j(copy, sourceData.j(node));
				}
				RL parent = (RL)sourceParents.j(node);
				if (parent != null)
				{
					YYW parentInfo = context.qG(parent);
					RL parentCopy = (RL)copies.yv(parentInfo.u);
					parents.j(copy, parentCopy);
				}
			}
		}
		/// <summary>
		/// Deletes every node hierarchy.ll accepts and drops the four UR providers, so splitting
		/// works on flat pages; InsertGroupNodes rebuilds the groups afterwards.
		/// </summary>
		private void RemoveGroupNodes(RW d)
		{
			if (groupParents == null)
			{
				return;
			}
			iM hierarchy = new iM(d);
			for (RR f = d.fu(); f.h; f.G())
			{
				RL node = f.d;
				if (hierarchy.ll(node))
				{
					d.t(node);
				}
			}
			hierarchy.xs();
			d.kR(UR.v);
			d.kR(UR.b);
			d.kR(UR.e);
			d.kR(UR.R);
		}
		/// <summary>
		/// For each page node tied to an input node (Cq), the input node's edges to nodes not on
		/// this page are grouped by BundleKey. Each group gets one connector, and each of its edges
		/// a bundled edge from the connector to the page node, marked reversed when the input edge
		/// targets the input node.
		/// </summary>
		private void CreateConnectors(RW d)
		{
			bU pageIds = new bU();
			for (RR f = d.fu(); f.h; f.G())
			{
				object id = context.Ca(f.d);
				if (id != null)
				{
					pageIds.Add(id);
				}
			}
			for (RR j = d.fu(); j.h; j.G())
			{
				NodeInfo info = (NodeInfo)context.qG(j.d);
				RL original = context.Cq(info.Id);
				if (original == null)
				{
					continue;
				}
				// keys records bundles in first-seen order for the creation loop below.
				Yf keys = new Yf();
				Rz bundles = new Rz();
				for (Rq p = original.ye(); p.h; p.G())
				{
					Yh edge = p.S;
					object oppositeId = context.Ca(edge.H(original));
					if (pageIds.Contains(oppositeId))
					{
						continue;
					}
					BundleKey key = new BundleKey(this, edge);
					if (!bundles.yn(key))
					{
						keys.Add(key);
						bundles.U(key, new RU());
					}
					((RU)bundles.yv(key)).Add(edge);
				}
				Rk v = keys.y();
				while (v.H)
				{
					RU bundle = (RU)bundles.yv(v.M());
					Yh firstEdge = bundle.t();
					RL opposite = firstEdge.e == original ? firstEdge.R : firstEdge.e;
					RL connector = CreateBundleConnector(d, bundle, opposite);
					for (Rq ad = bundle.A(); ad.h; ad.G())
					{
						Yh edge = ad.S;
						CreateBundledEdge(d, connector, info.node, edge, edge.e == original);
					}
				}
			}
		}
		/// <summary>
		/// Like GetWeight, but sums per page that the referenced nodes live on; FJI uses the sums
		/// as reference weights between pages.
		/// </summary>
		internal Rz GetReferenceWeights(zaldaNia.jalsaTro.Algorithms.Graph d)
		{
			Rz weights = new Rz();
			for (RR f = d.fu(); f.h; f.G())
			{
				RL node = f.d;
				NodeInfo info = (NodeInfo)context.qG(node);
				RL referenced = context.Cl(info.referencingId);
				if (referenced == null)
				{
					continue;
				}
				zaldaNia.jalsaTro.Algorithms.Graph target = referenced.w;
				int weight = weights.yn(target) ? RO.HI((IConvertible)weights.yv(target)) : 0;
				if (info.Type == YYV.i || info.Type == YYV.H)
				{
					weight += node.I;
				}
				else if (info.Type == YYV.D)
				{
					weight += referenced.I;
				}
				weights.U(target, (object)weight);
			}
			return weights;
		}
		/// <summary>
		/// For each non-reserved key on d's graph whose provider is an OverlayDataProvider holding
		/// a non-null override for d, writes that value under the same key for e. e's graph must
		/// hold an OverlayDataProvider under the same key, which CopyFactory.f installs.
		/// </summary>
		internal static void CopyOverriddenValues(object d, object e)
		{
			object[] keys = GetOwnerGraph(d).f;
			for (int g = 0; g < keys.Length; g++)
			{
				if (reservedKeys.Contains(keys[g]))
				{
					continue;
				}
				Yx provider = GetOwnerGraph(d).yT(keys[g]);
				if (!(provider is OverlayDataProvider))
				{
					continue;
				}
				object value = ((OverlayDataProvider)provider).GetOverride(d);
				if (value == null)
				{
					continue;
				}
				((OverlayDataProvider)GetOwnerGraph(e).yT(keys[g])).j(e, value);
			}
		}
		/// <summary>
		/// Nodes yield w, edges yield u, anything else null.
		/// </summary>
		private static zaldaNia.jalsaTro.Algorithms.Graph GetOwnerGraph(object d)
		{
			if (d is RL)
			{
				return ((RL)d).w;
			}
			if (d is Yh)
			{
				return ((Yh)d).u;
			}
			return null;
		}
		internal sealed class PortInfo : YYE
		{
			private readonly Ub port;
			private readonly object id;
			internal PortInfo(Ub d, object e)
			{
				port = d;
				id = e;
			}
			/// <summary>
			/// Takes the id from the source info's R.
			/// </summary>
			internal PortInfo(Ub d, YYE e) : this(d, e.R)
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
		/// Info kept per edge in context; Type comes from an explicit sbyte, from the originalId
		/// constructor (1), or from the copied info.
		/// </summary>
		internal sealed class EdgeInfo : YYp
		{
			internal Yh edge;
			private object id;
			internal object originalId;
			private sbyte type;
			private YYj context;
			/// <summary>
			/// This constructor leaves originalId null.
			/// </summary>
			internal EdgeInfo(Yh d, object e, sbyte g, YYj i)
			{
				originalId = null;
				edge = d;
				id = e;
				type = g;
				context = i;
			}
			internal EdgeInfo(Yh d, object e, object g, YYj i)
			{
				originalId = null;
				edge = d;
				id = e;
				originalId = g;
				context = i;
				type = 1;
			}
			internal EdgeInfo(Yh d, YYp e)
			{
				originalId = null;
				EdgeInfo source = (EdgeInfo)e;
				edge = d;
				id = source.id;
				type = source.type;
				context = source.context;
				originalId = source.originalId;
			}
			public YYt Type
			{
				get
				{
					return (YYt)type;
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
			/// Looked up through context.CE on each read, so it follows the current mapping.
			/// </summary>
			public Yh RepresentedEdge
			{
				get
				{
					return context.CE(originalId);
				}
			}
		}
		internal sealed class LabelInfo : YYM
		{
			private jG label;
			private object id;
			internal LabelInfo(jG d, object e)
			{
				label = d;
				id = e;
			}
			internal LabelInfo(jG d, YYM e)
			{
				id = e.q;
				label = d;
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
		/// Info kept per node in context. pageNo is -1 until FinalizePages runs, and depth starts
		/// at int.MaxValue, so any copy with an assigned depth wins in BuildMergedPage.
		/// </summary>
		internal sealed class NodeInfo : YYW
		{
			private sbyte type;
			internal RL node;
			internal object referencingId;
			internal object id;
			internal object representedId;
			internal object bundleKey;
			internal object clusterId;
			private YYj context;
			internal int pageNo = -1;
			internal int depth = 2147483647;
			/// <summary>
			/// Used for proxies: the referencingId points at the connector.
			/// </summary>
			internal NodeInfo(RL d, object e, object f, sbyte g, YYj i)
			{
				referencingId = null;
				representedId = null;
				bundleKey = null;
				clusterId = null;
				node = d;
				id = e;
				referencingId = f;
				type = g;
				context = i;
			}
			/// <summary>
			/// Used for connectors: no referencing node yet, plus the represented id.
			/// </summary>
			internal NodeInfo(RL d, object e, object f, object g, sbyte i, YYj j)
			{
				referencingId = null;
				representedId = null;
				bundleKey = null;
				clusterId = null;
				node = d;
				id = e;
				referencingId = f;
				representedId = g;
				type = i;
				context = j;
			}
			/// <summary>
			/// Bundle connectors: always type 4 with a bundle key.
			/// </summary>
			internal NodeInfo(RL d, object e, object f, object g, YYj i)
			{
				referencingId = null;
				representedId = null;
				bundleKey = null;
				clusterId = null;
				node = d;
				id = e;
				bundleKey = f;
				representedId = g;
				type = 4;
				context = i;
			}
			/// <summary>
			/// f selects type 1 or 0; the node represents its own id and carries a clusterId.
			/// </summary>
			internal NodeInfo(RL d, object e, bool f, object g, YYj i)
			{
				referencingId = null;
				representedId = null;
				bundleKey = null;
				clusterId = null;
				node = d;
				id = e;
				representedId = e;
				clusterId = g;
				context = i;
				if (f)
				{
					type = 1;
				}
				else
				{
					type = 0;
				}
			}
			/// <summary>
			/// Type 1 with a represented id, as used for group nodes.
			/// </summary>
			internal NodeInfo(RL d, object e, object f, YYj g)
			{
				referencingId = null;
				representedId = null;
				bundleKey = null;
				clusterId = null;
				node = d;
				id = e;
				representedId = f;
				type = 1;
				context = g;
			}
			/// <summary>
			/// Copies every field including pageNo and depth, so copies keep their split depth.
			/// </summary>
			internal NodeInfo(RL d, YYW e)
			{
				referencingId = null;
				representedId = null;
				bundleKey = null;
				clusterId = null;
				NodeInfo source = (NodeInfo)e;
				node = d;
				id = source.id;
				clusterId = source.clusterId;
				type = source.type;
				bundleKey = source.bundleKey;
				referencingId = source.referencingId;
				pageNo = source.pageNo;
				depth = source.depth;
				representedId = source.representedId;
				context = source.context;
			}
			public RL RepresentedNode
			{
				get
				{
					return context.Cq(representedId);
				}
			}
			public int PageNo
			{
				get
				{
					return pageNo;
				}
			}
			public YYV Type
			{
				get
				{
					return (YYV)type;
				}
			}
			public object Id
			{
				get
				{
					return id;
				}
			}
			public RL ReferencingNode
			{
				get
				{
					return context.Cl(referencingId);
				}
			}
		}
		/// <summary>
		/// Reads return a stored override when there is one, otherwise the inner provider's value
		/// for the original element. Writes only ever go to overrides, created on the first write.
		/// Wrapping another overlay takes its inner provider, so wrappers do not nest; the wrapped
		/// overlay's overrides are not carried over.
		/// </summary>
		internal sealed class OverlayDataProvider : Yx, bY
		{
			private Rh overrides;
			private readonly Yx inner;
			private readonly YYj context;
			internal OverlayDataProvider(YYk d, Yx e)
			{
				context = d.context;
				if (e is OverlayDataProvider)
				{
					inner = ((OverlayDataProvider)e).inner;
					return;
				}
				inner = e;
				overrides = null;
			}
			internal object GetOverride(object d)
			{
				if (overrides == null)
				{
					return null;
				}
				return ((Yx)overrides).j(d);
			}
			public void V(object d, bool e)
			{
				if (overrides == null)
				{
					overrides = bE.u();
				}
				((bY)overrides).V(d, e);
			}
			public void T(object d, int e)
			{
				if (overrides == null)
				{
					overrides = bE.u();
				}
				((bY)overrides).T(d, e);
			}
			public void A(object d, double e)
			{
				if (overrides == null)
				{
					overrides = bE.u();
				}
				((bY)overrides).A(d, e);
			}
			public void j(object d, object e)
			{
				if (overrides == null)
				{
					overrides = bE.u();
				}
				((bY)overrides).j(d, e);
			}
			public object j(object d)
			{
				if (HasOverride(d))
				{
					return ((Yx)overrides).j(d);
				}
				return inner.j(MapToOriginal(d));
			}
			/// <summary>
			/// Presence is tested through the object getter, so an override counts only when j
			/// returns non-null.
			/// </summary>
			private bool HasOverride(object d)
			{
				return overrides != null && ((Yx)overrides).j(d) != null;
			}
			protected object ToOriginalElement(object d)
			{
				object e = context.CE(d);
				if (e == null)
				{
					e = context.Cq(d);
				}
				return e;
			}
			protected object GetId(object d)
			{
				if (d is RL)
				{
					return context.Ca((RL)d);
				}
				if (d is Yh)
				{
					return context.qh((Yh)d).H;
				}
				return null;
			}
			public int T(object d)
			{
				if (HasOverride(d))
				{
					return ((Yx)overrides).T(d);
				}
				return inner.T(MapToOriginal(d));
			}
			public double A(object d)
			{
				if (HasOverride(d))
				{
					return ((Yx)overrides).A(d);
				}
				return inner.A(MapToOriginal(d));
			}
			public bool V(object d)
			{
				if (HasOverride(d))
				{
					return ((Yx)overrides).V(d);
				}
				return inner.V(MapToOriginal(d));
			}
			/// <summary>
			/// Maps an element to its id, follows context.Y when it yields a value, then resolves
			/// the id as an edge (CE) and, failing that, as a node (Cq).
			/// </summary>
			private object MapToOriginal(object d)
			{
				object e = GetId(d);
				if (context.Y(e) != null)
				{
					e = context.Y(e);
				}
				return ToOriginalElement(e);
			}
		}
		/// <summary>
		/// Equality key for edge bundles. Endpoints must match in the same direction when bit 2 is
		/// set, otherwise in either direction; bit 4 also requires the same D value and bit 1 the
		/// same edge.
		/// </summary>
		private sealed class BundleKey
		{
			private object edgeType;
			private Yh edge;
			private readonly YYk owner;
			public BundleKey(YYk d, Yh e)
			{
				owner = d;
				edge = e;
				Yx types = e.u.yT(YYk.D);
				object type;
				if (types == null)
				{
					type = null;
				}
				else
				{
					type = types.j(e);
				}
				edgeType = type;
			}
			public override bool Equals(object d)
			{
				if (ReferenceEquals(this, d))
				{
					return true;
				}
				if (d == null)
				{
					return false;
				}
				if (!ReferenceEquals(RU.x<object>(this, 480, 392), RU.x<object>(d, 718, 679)))
				{
					return false;
				}
				BundleKey other = (BundleKey)d;
				RL source = other.edge.R;
				RL target = other.edge.e;
				if ((owner.edgeBundleMask & 2) != 0)
				{
					if (source != edge.R || target != edge.e)
					{
						return false;
					}
				}
				else if (!(source == edge.R && target == edge.e) && !(source == edge.e && target == edge.R))
				{
					return false;
				}
				if ((owner.edgeBundleMask & 4) != 0)
				{
					bool typeDiffers = edgeType != null ? !UW.YS.l<object, object>(edgeType, other.edgeType, 174, 'Ô') : other.edgeType != null;
					if (typeDiffers)
					{
						return false;
					}
				}
				if ((owner.edgeBundleMask & 1) != 0)
				{
					bool edgeDiffers = edge != null ? !UW.YS.l<object, object>(edge, other.edge, 896, 'Ϻ') : other.edge != null;
					if (edgeDiffers)
					{
						return false;
					}
				}
				return true;
			}
			/// <summary>
			/// Mirrors Equals: with bit 2 the endpoints hash in source-target order, otherwise
			/// ordered by their U values, so A to B and B to A hash alike. Type and edge only add
			/// to the hash when their bits are set.
			/// </summary>
			public override int GetHashCode()
			{
				int hash;
				if ((owner.edgeBundleMask & 2) != 0)
				{
					hash = YRC.I<object>(edge.R, 1012, 'ϋ');
					hash = 31 * hash + YRC.I<object>(edge.e, 124, 'C');
				}
				else
				{
					bool sourceFirst = edge.R.U < edge.e.U;
					hash = sourceFirst ? YRC.I<object>(edge.R, 932, 'Λ') : YRC.I<object>(edge.e, 869, '͚');
					hash = 31 * hash + (sourceFirst ? YRC.I<object>(edge.e, 138, 'µ') : YRC.I<object>(edge.R, 373, 'Ŋ'));
				}
				hash = 31 * hash + (edgeType != null && (owner.edgeBundleMask & 4) != 0 ? YRC.I<object>(edgeType, 534, 'ȩ') : 0);
				hash = 31 * hash + (edge != null && (owner.edgeBundleMask & 1) != 0 ? edge.GetHashCode() : 0);
				return hash;
			}
		}
		/// <summary>
		/// Boolean provider that accepts exactly the members of the given set.
		/// </summary>
		private sealed class MemberProvider : bR
		{
			private readonly bU members;
			public MemberProvider(bU d)
			{
				members = d;
			}
			public override bool V(object d)
			{
				return members.Contains(d);
			}
		}
		private sealed class MemberSetProvider : bR
		{
			private readonly bU members;
			public MemberSetProvider(bU d)
			{
				members = d;
			}
			public override bool V(object d)
			{
				return members.Contains(d);
			}
		}
		/// <summary>
		/// Compares by height or width with the arguments in reverse order (second, first).
		/// </summary>
		private sealed class PageSizeComparer : System.Collections.IComparer
		{
			private readonly bool byHeight;
			private readonly YYk owner;
			public PageSizeComparer(YYk d, bool e)
			{
				owner = d;
				byHeight = e;
			}
			public int Compare(object d, object e)
			{
				RW first = (RW)d;
				RW second = (RW)e;
				if (byHeight)
				{
					return YM.F(owner.GetHeight(second), owner.GetHeight(first));
				}
				return YM.F(owner.GetWidth(second), owner.GetWidth(first));
			}
		}
		private sealed class NeighborSizeComparer : System.Collections.IComparer
		{
			private readonly bool byHeight;
			private readonly YYk owner;
			public NeighborSizeComparer(YYk d, bool e)
			{
				owner = d;
				byHeight = e;
			}
			public int Compare(object d, object e)
			{
				RW first = (RW)d;
				RW second = (RW)e;
				if (byHeight)
				{
					return YM.F(owner.GetHeight(second), owner.GetHeight(first));
				}
				return YM.F(owner.GetWidth(second), owner.GetWidth(first));
			}
		}
		private sealed class FixedNodeProvider : bR
		{
			private readonly bU nodes;
			public FixedNodeProvider(bU d)
			{
				nodes = d;
			}
			public override bool V(object d)
			{
				return nodes.Contains(d);
			}
		}
		/// <summary>
		/// Marks the frame as a group and defers to the original provider, or false without one,
		/// for every other node.
		/// </summary>
		private sealed class FrameGroupProvider : bR
		{
			private readonly RL frame;
			private readonly Yx fallback;
			public FrameGroupProvider(RL d, Yx e)
			{
				frame = d;
				fallback = e;
			}
			public override bool V(object d)
			{
				if (ReferenceEquals(d, frame))
				{
					return true;
				}
				if (fallback == null)
				{
					return false;
				}
				return fallback.V(d);
			}
		}
		/// <summary>
		/// Gives the frame itself as its id, and each node itself when there is no original
		/// provider.
		/// </summary>
		private sealed class FrameIdProvider : bR
		{
			private readonly RL frame;
			private readonly Yx fallback;
			public FrameIdProvider(RL d, Yx e)
			{
				frame = d;
				fallback = e;
			}
			public override object j(object d)
			{
				if (ReferenceEquals(d, frame))
				{
					return frame;
				}
				if (fallback == null)
				{
					return d;
				}
				return fallback.j(d);
			}
		}
		/// <summary>
		/// The frame has no parent; every node without a parent gets the frame, so it encloses the
		/// whole page.
		/// </summary>
		private sealed class FrameParentProvider : bR
		{
			private readonly RL frame;
			private readonly Yx fallback;
			public FrameParentProvider(RL d, Yx f)
			{
				frame = d;
				fallback = f;
			}
			public override object j(object d)
			{
				if (ReferenceEquals(d, frame))
				{
					return null;
				}
				if (fallback == null)
				{
					return frame;
				}
				object parent = fallback.j(d);
				if (parent == null)
				{
					return frame;
				}
				return parent;
			}
		}
		private sealed partial class FJh
		{
			/// <summary>
			/// A cluster of cluster-graph nodes. The edge constructor starts it with the edge's two
			/// endpoints; pageProvider maps each node back to its page.
			/// </summary>
			private readonly Yx pageProvider;
			private readonly bU nodeSet;
			private readonly YYk owner;
			internal FJh(YYk d, Yh e, Yx f)
			{
				owner = d;
				pageProvider = f;
				w = new RY(e.R);
				w.Add(e.e);
				nodeSet = new bU((RE)w);
			}
			internal FJh(YYk d, RY e, bU f, Yx g)
			{
				owner = d;
				pageProvider = g;
				w = e;
				nodeSet = f;
			}
			internal bool Contains(RL d)
			{
				return nodeSet.Contains(d);
			}
			internal Rt GetPages()
			{
				Rt d = new Rt();
				for (RR e = w.H(); e.h; e.G())
				{
					d.Add(pageProvider.j(e.d));
				}
				return d;
			}
			internal RY GetNodes()
			{
				return w;
			}
			private RU GetInnerEdges()
			{
				RU d = new RU();
				for (RR e = w.H(); e.h; e.G())
				{
					RL node = e.d;
					for (Rq g = node.yI(); g.h; g.G())
					{
						Yh edge = g.S;
						if (nodeSet.Contains(edge.e))
						{
							d.Add(edge);
						}
					}
				}
				return d;
			}
			/// <summary>
			/// Sum of node weights minus twice the weight of each edge inside the cluster, e.g.
			/// nodes 10 and 8 with one inner edge of 3 give 12.
			/// </summary>
			internal int GetWeight(Rb d, Yz e)
			{
				int weight = 0;
				for (RR g = w.H(); g.h; g.G())
				{
					weight += d.T(g.d);
				}
				for (Rq i = GetInnerEdges().A(); i.h; i.G())
				{
					weight -= 2 * e.T(i.S);
				}
				return weight;
			}
		}
		private sealed partial class FJI
		{
			/// <summary>
			/// Cluster graph over pages: one node per page weighted by GetWeight, and an edge
			/// wherever one page references another or they share groups, with priority 200 minus
			/// the score. Accepted merges replace their nodes with one node for the new page.
			/// </summary>
			private readonly YYz edgePriorities;
			private readonly zaldaNia.jalsaTro.Algorithms.Graph clusterGraph;
			private readonly bool checkFull;
			private readonly int mode;
			private Rb pageOf;
			private Rb weights;
			private YYz nodeHeap;
			private RL lastNode;
			private Yz edgeWeights;
			private readonly YYk owner;
			internal FJI(YYk d, Yf e, bool f, int g)
			{
				owner = d;
				Yz map = bE.t();
				// Capacity is the square of the page count, enough for an edge between every pair.
				edgePriorities = new YYz(e.C * e.C, map, map);
				checkFull = f;
				clusterGraph = BuildClusterGraph(e);
				mode = g;
				if (owner.useNodeHeap)
				{
					Rb heapMap = bE.H();
					// Each node is keyed by node.I.
					nodeHeap = new YYz(clusterGraph.I, heapMap, heapMap);
					for (RR k = clusterGraph.fu(); k.h; k.G())
					{
						RL node = k.d;
						nodeHeap.H(node, node.I);
					}
					lastNode = (RL)nodeHeap.H();
				}
			}
			public int Mode
			{
				get
				{
					return mode;
				}
			}
			private zaldaNia.jalsaTro.Algorithms.Graph BuildClusterGraph(Yf d)
			{
				zaldaNia.jalsaTro.Algorithms.Graph result = new zaldaNia.jalsaTro.Algorithms.Graph();
				pageOf = bE.H();
				weights = bE.H();
				for (Yk f = d.v(); f.h; f.G())
				{
					RW page = (RW)f.U;
					RL node = result.p();
					pageOf.j(node, page);
					weights.T(node, owner.GetWeight(page));
				}
				RL[] nodes = result.fq();
				edgeWeights = bE.t();
				// Reference weights are taken from page k toward page o only, so only references
				// leaving the earlier page count.
				for (int k = 0; k < nodes.Length - 1; k++)
				{
					zaldaNia.jalsaTro.Algorithms.Graph first = (zaldaNia.jalsaTro.Algorithms.Graph)pageOf.j(nodes[k]);
					Rz references = owner.GetReferenceWeights(first);
					for (int o = k + 1; o < nodes.Length; o++)
					{
						zaldaNia.jalsaTro.Algorithms.Graph second = (zaldaNia.jalsaTro.Algorithms.Graph)pageOf.j(nodes[o]);
						int referenceWeight = references.yn(second) ? RO.HI((IConvertible)references.yv(second)) : 0;
						int groupScore = owner.GetGroupOverlapScore(first, second, 100);
						if (referenceWeight > 0 || groupScore > 0)
						{
							Yh edge = result.o(nodes[k], nodes[o]);
							edgeWeights.T(edge, referenceWeight);
							int combinedWeight = weights.T(edge.R) + weights.T(edge.e);
							// E.g. reference weight 10 and page weights 20 and 20 give
							// GetScaledRatio(10, 40, 100), 50 before its helpers, plus the group
							// score; a higher score yields a lower priority value.
							int score = YYk.GetScaledRatio(referenceWeight, combinedWeight, 100) + groupScore;
							SetEdgePriority(edge, 200 - score);
						}
					}
				}
				return result;
			}
			/// <summary>
			/// With checkFull, nodes of nearly full pages leave the cluster graph; the others get
			/// their heap key reset to node.I.
			/// </summary>
			public void RejectCluster(YYk.FJh d)
			{
				for (RR e = d.GetNodes().H(); e.h; e.G())
				{
					RL node = e.d;
					RW page = (RW)pageOf.j(node);
					if (checkFull && owner.IsNearlyFull(page))
					{
						RemoveClusterNode(node);
						continue;
					}
					if (nodeHeap.H(node))
					{
						nodeHeap.p(node, node.I);
					}
				}
			}
			/// <summary>
			/// Updates the priority of an edge already in the queue, otherwise inserts it.
			/// </summary>
			public void SetEdgePriority(Yh d, int e)
			{
				if (edgePriorities.H(d))
				{
					edgePriorities.p(d, e);
					return;
				}
				edgePriorities.H(d, e);
			}
			private RU GetSortedEdges(RL d)
			{
				RU e = new RU(d.ye());
				e.ts(new EdgePriorityComparer(this));
				return e;
			}
			/// <summary>
			/// Adds a node for the merged page weighted by the cluster's GetWeight. Each edge from
			/// a member to an outside node is passed to clusterGraph.I with that node and the
			/// merged node; if merged already has an edge to that outside node, the two reference
			/// weights are summed on the existing edge instead. Both cases recompute the priority,
			/// after which the members are removed.
			/// </summary>
			public RL AcceptMerge(YYk.FJh d, RW e)
			{
				RL merged = clusterGraph.p();
				pageOf.j(merged, e);
				int weight = d.GetWeight(weights, edgeWeights);
				weights.T(merged, weight);
				for (RR i = d.GetNodes().H(); i.h; i.G())
				{
					RL node = i.d;
					RU edges = new RU(node.ye());
					for (Rq m = edges.A(); m.h; m.G())
					{
						Yh edge = m.S;
						RL opposite = edge.H(node);
						if (d.Contains(opposite))
						{
							continue;
						}
						zaldaNia.jalsaTro.Algorithms.Graph oppositePage = (zaldaNia.jalsaTro.Algorithms.Graph)pageOf.j(opposite);
						Yh existing = merged.l(opposite);
						int combinedWeight = weights.T(opposite) + weight;
						if (existing == null)
						{
							int score = YYk.GetScaledRatio(edgeWeights.T(edge), combinedWeight, 100) + owner.GetGroupOverlapScore(e, oppositePage, 100);
							SetEdgePriority(edge, 200 - score);
							clusterGraph.I(edge, opposite, merged);
						}
						else
						{
							int referenceWeight = edgeWeights.T(edge) + edgeWeights.T(existing);
							edgeWeights.T(existing, referenceWeight);
							int score = YYk.GetScaledRatio(referenceWeight, combinedWeight, 100) + owner.GetGroupOverlapScore(e, oppositePage, 100);
							SetEdgePriority(existing, 200 - score);
						}
					}
					RemoveClusterNode(node);
				}
				lastNode = merged;
				return merged;
			}
			/// <summary>
			/// Drops the node's edges from the priority queue and the node from the heap before
			/// deleting it, so neither structure keeps stale entries.
			/// </summary>
			private void RemoveClusterNode(RL d)
			{
				for (Rq e = d.ye(); e.h; e.G())
				{
					edgePriorities.Y(e.S);
				}
				if (owner.useNodeHeap && nodeHeap.H(d))
				{
					nodeHeap.Y(d);
				}
				clusterGraph.t(d);
			}
			private sealed class EdgePriorityComparer : System.Collections.IComparer
			{
				private readonly YYk.FJI merger;
				public EdgePriorityComparer(YYk.FJI d)
				{
					merger = d;
				}
				/// <summary>
				/// Compares priorities with the arguments in reverse order (second, first).
				/// </summary>
				public int Compare(object d, object e)
				{
					int first = merger.edgePriorities.u(d);
					int second = merger.edgePriorities.u(e);
					return YM.h(second, first);
				}
			}
		}
		private sealed class FixedSubsetProvider : bR
		{
			private readonly bU nodes;
			public FixedSubsetProvider(bU d)
			{
				nodes = d;
			}
			public override bool V(object d)
			{
				return nodes.Contains(d);
			}
		}
		private sealed class GroupIdentityProvider : bR
		{
			public GroupIdentityProvider()
			{
			}
			public override object j(object d)
			{
				return d;
			}
		}
		private sealed class PageIdentityProvider : bR
		{
			public PageIdentityProvider()
			{
			}
			public override object j(object d)
			{
				return d;
			}
		}
		/// <summary>
		/// Graph-copy hooks that carry info objects, ids (when keepIds is true), overridden values
		/// and tracked-node membership over to each copied element.
		/// </summary>
		private sealed class CopyFactory : xM
		{
			private bool keepIds;
			private bU trackedNodes;
			private readonly YYk owner;
			public CopyFactory(YYk d, bool e) : this(d, e, (bU)null)
			{
			}
			public CopyFactory(YYk d, bool e, bU g)
			{
				owner = d;
				keepIds = e;
				trackedNodes = g;
			}
			public override RL k(zaldaNia.jalsaTro.Algorithms.Graph d, RL e)
			{
				RL copy = base.k(d, e);
				// A tracked original adds its copy to the same set, so fixed-node checks also
				// match the copies.
				if (trackedNodes != null && trackedNodes.Contains(e))
				{
					trackedNodes.Add(copy);
				}
				YYW info = owner.context.qG(e);
				owner.context.sT(copy, new NodeInfo(copy, info));
				if (keepIds)
				{
					owner.context.sf(copy, info.u);
				}
				YYk.CopyOverriddenValues(e, copy);
				return copy;
			}
			protected override Ub qW(Ub d)
			{
				Ub copy = base.qW(d);
				YYE info = owner.context.qO(d);
				owner.context.sT(copy, new PortInfo(copy, info));
				return copy;
			}
			protected override jG qj(jG d)
			{
				jG copy = base.qj(d);
				YYM info = owner.context.qE(d);
				owner.context.sT(copy, new LabelInfo(copy, info));
				return copy;
			}
			public override Yh s(zaldaNia.jalsaTro.Algorithms.Graph d, RL e, RL g, Yh i)
			{
				Yh copy = base.s(d, e, g, i);
				YYp info = owner.context.qh(i);
				owner.context.sT(copy, new EdgeInfo(copy, info));
				if (keepIds)
				{
					owner.context.sf(copy, info.H);
				}
				YYk.CopyOverriddenValues(i, copy);
				return copy;
			}
			/// <summary>
			/// Wraps every non-reserved provider of the source graph in an OverlayDataProvider on
			/// the target, so later per-element writes stay on the copy and CopyOverriddenValues
			/// finds the expected type.
			/// </summary>
			public override void f(zaldaNia.jalsaTro.Algorithms.Graph d, zaldaNia.jalsaTro.Algorithms.Graph e)
			{
				base.f(d, e);
				object[] keys = d.f;
				for (int i = 0; i < keys.Length; i++)
				{
					if (YYk.reservedKeys.Contains(keys[i]))
					{
						continue;
					}
					Yx provider = d.yT(keys[i]);
					e.l(keys[i], (Yx)new OverlayDataProvider(owner, provider));
				}
			}
		}
	}
}
