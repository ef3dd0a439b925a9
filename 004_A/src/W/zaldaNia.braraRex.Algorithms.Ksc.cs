/*
 * Splits one input graph into page-sized subgraphs and returns them as a KsB. LL checks the
 * required id providers. Initialize then resets all per-run state, and RB and Partition run.
 * Arrange merges small or related pages and rejoins connector pairs that share a page, and
 * FinishPages lays out changed pages again and numbers every node by its page. Every page element
 * carries a record from the nested Off, Ofq, OfO or OfJ classes in the shared context, and
 * PageCopyFactory carries these records along whenever a page is copied.
 */
namespace W
{
	using System;
	using System.Collections;
	using Hd = W.Hd;
	using Ke = W.Ke;
	using KsH = W.KsH;
	using KsY = W.KsY;
	using Kz = W.Kz;
	using lM = W.lM;
	using wT = W.wT;
	public partial class Ksc : iY
	{
		/// <summary>
		/// Keys for the data providers a caller registers on the input graph. LL and HU require W,
		/// R, a and X. EdgeKey reads bvb for an edge's type. All six keys are in PreservableKeys,
		/// so copied pages never wrap them in Ofp.
		/// </summary>
		public static readonly object D = "y.layout.multipage.MultiPageLayouter.NODE_CLUSTER_ID_DPKEY";
		
		public static readonly object W = "y.layout.multipage.MultiPageLayouter.NODE_ID_DPKEY";
		
		public static readonly object R = "y.layout.multipage.MultiPageLayouter.EDGE_ID_DPKEY";
		
		public static readonly object X = "y.layout.multipage.MultiPageLayouter.EDGE_LABEL_ID_DPKEY";
		
		public static readonly object a = "y.layout.multipage.MultiPageLayouter.NODE_LABEL_ID_DPKEY";
		
		public static readonly object bvb = "y.layout.multipage.MultiPageLayouter.EDGE_TYPE_DPKEY";
		
		/// <summary>
		/// Holds the five HQ grouping keys plus the six keys above. rJ and PageCopyFactory.b skip
		/// providers under these keys. Every other provider on a copied page is wrapped in an Ofp,
		/// so values set per element on the copy go to that wrapper's overrides.
		/// </summary>
		private static readonly cX PreservableKeys;
		
		/// <summary>
		/// Page extent. Throughout this class d serves as the width and f as the height, for
		/// example in TryMerge, SelectSmallPages, FitsOnPage and L.
		/// </summary>
		private KQ pageSize;
		
		/// <summary>
		/// Budget compared against differences of sf.F() readings. Int64.MaxValue makes
		/// RemainingTime report an unbounded budget instead of subtracting the elapsed time.
		/// </summary>
		private long maxDuration;
		
		/// <summary>
		/// 0 disables grouping in InitializeGrouping. With 2, AddGroupNodes gives a parent to every
		/// node type, including group nodes. With any other nonzero value only KsY.d nodes get
		/// parents.
		/// </summary>
		private sbyte groupingMode;
		
		private bool optionFlag;
		
		/// <summary>
		/// Bit field read by EdgeKey on every comparison. Bit 2 makes bundling direction-sensitive,
		/// bit 4 separates edges with different bvb types, and bit 1 also compares the edges
		/// themselves.
		/// </summary>
		private int edgeBundlingMode;
		
		private bool useCustomLayouter;
		
		private Hp customLayouter;
		
		/// <summary>
		/// Chooses the ClusterBuilder strategy. False takes two-page clusters from the edge queue;
		/// true grows clusters breadth-first from a node taken from its node queue.
		/// </summary>
		private bool seedByDegree;
		
		private Ksp elementFactory;
		
		private Ksl resultListener;
		
		/// <summary>
		/// Set by Initialize. HasTimeLeft and RemainingTime measure elapsed time from this value,
		/// so the budget covers the whole run.
		/// </summary>
		private long startTime;
		
		/// <summary>
		/// Working page list. FinishPages replaces it with the final ordered list, which LL hands
		/// to KsB before setting this field to null.
		/// </summary>
		private su pages;
		
		private sv inputGraph;
		
		private KsK context;
		
		/// <summary>
		/// Per page, the set of original group ids placed on it. It is null when grouping is off;
		/// then GroupOverlapPenalty returns 0 and SharesGroups returns false.
		/// </summary>
		private cK groupIdsByPage;
		
		/// <summary>
		/// Pages whose content changed after they were laid out. FinishPages copies and lays out
		/// exactly these again, and DisposePage removes entries for discarded pages.
		/// </summary>
		private cX modifiedPages;
		
		/// <summary>
		/// Cache behind GetBounds, keyed by page. FitsOnPage and Merge write entries directly and
		/// DisposePage removes them; nothing else refreshes an entry once it is stored.
		/// </summary>
		private cK pageBounds;
		
		/// <summary>
		/// Maps an original node id to its parent group id, with null for top-level nodes. A null
		/// map means grouping is off; AddGroupNodes, CopyGrouping, RemoveGroupNodes and
		/// GetRegularNodes all test it for that.
		/// </summary>
		private cK parentIds;
		
		/// <summary>
		/// Maps a parent group id to the insets read from the HQ.P provider of the input graph, or
		/// to null when that provider is absent.
		/// </summary>
		private cK groupInsets;
		
		static Ksc()
		{
			PreservableKeys = new cX();
			PreservableKeys.Add(HQ.Y);
			PreservableKeys.Add(HQ.j);
			PreservableKeys.Add(HQ.F);
			PreservableKeys.Add(HQ.P);
			PreservableKeys.Add(HQ.R);
			PreservableKeys.Add(D);
			PreservableKeys.Add(W);
			PreservableKeys.Add(R);
			PreservableKeys.Add(X);
			PreservableKeys.Add(a);
			PreservableKeys.Add(bvb);
		}
		
		public virtual bool l
		{
			get
			{
				return useCustomLayouter;
			}
			
			set
			{
				useCustomLayouter = value;
			}
		}
		
		/// <summary>
		/// Default element factory. The c getter calls this on first read and again whenever the
		/// factory was set to null, so assigning null to c restores the default on the next read.
		/// </summary>
		protected virtual Ksp A()
		{
			return new Kss();
		}
		
		public virtual Ksp c
		{
			get
			{
				if (elementFactory == null)
				{
					elementFactory = A();
				}
				return elementFactory;
			}
			
			set
			{
				elementFactory = value;
			}
		}
		
		/// <summary>
		/// Receives the result in Hf; when it is null, the result of Hf is discarded. LL itself
		/// never calls the listener.
		/// </summary>
		public virtual Ksl n
		{
			get
			{
				return resultListener;
			}
			
			set
			{
				resultListener = value;
			}
		}
		
		public virtual Ksw q
		{
			get
			{
				return (Ksw) edgeBundlingMode;
			}
			
			set
			{
				edgeBundlingMode = (sbyte) value;
			}
		}
		
		public virtual Kse g
		{
			get
			{
				return (Kse) groupingMode;
			}
			
			set
			{
				groupingMode = (sbyte) value;
			}
		}
		
		/// <summary>
		/// Specifies the maximum time in milliseconds available to the algorithm.
		/// </summary>
		public virtual long MaximumDuration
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
		/// Used by LayoutPage instead of M when l is true. LayoutPage assigns this instance's M to
		/// the custom layouter's M before calling its Hf.
		/// </summary>
		public virtual Hp w
		{
			get
			{
				return customLayouter;
			}
			
			set
			{
				customLayouter = value;
			}
			
		}

		/// <summary>
		/// Resets per-run state in the order later steps rely on. The start time comes first so the
		/// budget counts from here. The context comes next because InitializeGrouping uses it to
		/// map nodes to ids.
		/// </summary>
		private void Initialize(sv graph)
		{
			startTime = sf.F();
			inputGraph = graph;
			context = new KsK(graph, this);
			modifiedPages = new cX();
			pages = new su();
			pageBounds = new cK();
			InitializeGrouping();
		}
		
		/// <summary>
		/// Spends the budget in two stages, each skipped once time is gone. C gets 0.7 of the time
		/// left, passed through sf.CS, and rQ gets 0.5 of what remains after C. With a 10000 ms
		/// budget and C using its full 7000 ms, rQ is offered 1500 ms.
		/// </summary>
		private void Partition()
		{
			if (HasTimeLeft())
			{
				C(pages, sf.CS(RemainingTime() * 0.7), false, true, 2);
			}
			
			if (HasTimeLeft())
			{
				rQ(6, sf.CS(RemainingTime() * 0.5));
			}
		}
		
		/// <summary>
		/// Runs related-page merging, then small-page merging, then the joining of connector pairs,
		/// each only while time is left. The last step receives whatever remains of the budget.
		/// </summary>
		private void Arrange()
		{
			if (HasTimeLeft())
			{
				MergeRelatedPages(true, pages);
			}
			
			if (HasTimeLeft())
			{
				MergeSmallPages(pages);
			}
			
			if (HasTimeLeft())
			{
				RouteCrossPageEdges(pages, RemainingTime());
			}
		}
		
		/// <summary>
		/// Builds an edge between an edge-group node and a page node for one original edge. This
		/// Ofq form takes the new edge as its id and the original edge's G value as its reference,
		/// with type 1. The reversed flag is passed on to the factory.
		/// </summary>
		private Kz CreateBundledEdge(sv page, sH source, sH target, Kz original, bool reversed)
		{
			context.v(page);
			object id = context.Ei(original).G;
			Kz edge = c.i(context, source, target, id, reversed);
			context.Xk(edge, new Ksc.Ofq(edge, edge, id, context));
			context.Xi(edge, edge);
			return edge;
		}
		
		/// <summary>
		/// Builds the node standing for a bundle of original edges on the far side. Its Off record
		/// has type KsY.E and the new node as id. Its equivalent is the far original node's id, and
		/// its referencing key is an EdgeKey built from edges.u().
		/// </summary>
		private sH CreateEdgeGroupNode(sv page, se edges, sH node)
		{
			context.v(page);
			object id = context.u(node);
			sH groupNode = c.pE(context, CollectEdgeIds(edges), id);
			Ksc.EdgeKey key = new Ksc.EdgeKey(this, edges.u());
			context.Xk(groupNode, new Ksc.Off(groupNode, groupNode, key, id, context));
			context.Xi(groupNode, groupNode);
			return groupNode;
		}
		
		private KY CollectEdgeIds(se edges)
		{
			KY ids = new KY();
			sK cursor = edges.d();
			while (cursor.W)
			{
				Ksf data = context.Ei(cursor.D);
				ids.Add(data.G);
				cursor.V();
			}
			
			return ids;
		}
		
		/// <summary>
		/// Creates a connector for splitNode. Its Off record has type 2 and the connector itself as
		/// id. Its equivalent is the split node's own id when the split node has type KsY.d, and
		/// otherwise the id held in the split node's W.
		/// </summary>
		private sH CreateConnectorNode(sv page, sH node)
		{
			context.v(page);
			Ksc.Off data = (Ksc.Off) context.EV(node);
			sH connector = c.Xb(context, data.W);
			object id = data.Type == KsY.d ? data.Id : data.W;
			Ksc.Off connectorData = new Ksc.Off(connector, connector, null, id, (sbyte) 2, context);
			context.Xk(connector, connectorData);
			context.Xi(connector, connector);
			return connector;
		}
		
		/// <summary>
		/// Group node for one original parent on this page, made directly on the page rather than
		/// through the factory c. The four-argument Off constructor gives it type KsY.u and the
		/// parent's id as W; AddGroupNodes reads that W to find the next parent up.
		/// </summary>
		private sH CreateGroupNode(sv page, sH original)
		{
			sH groupNode = page.q();
			page.A(groupNode, 30d, 30d);
			object id = context.u(original);
			context.Xk(groupNode, new Ksc.Off(groupNode, groupNode, id, context));
			context.Xi(groupNode, groupNode);
			return groupNode;
		}
		
		/// <summary>
		/// Edge from the proxy to the split node. Its Ofq has type 2 and the new edge as id, while
		/// the factory receives the id of node.
		/// </summary>
		private Kz CreateConnectorEdge(sv page, sH source, sH target, sH node)
		{
			context.v(page);
			object id = context.u(node);
			Kz edge = c.Hi(context, source, target, id);
			context.Xk(edge, new Ksc.Ofq(edge, edge, (sbyte) 2, context));
			context.Xi(edge, edge);
			return edge;
		}
		
		/// <summary>
		/// Copies an original edge so that it runs from the connector to node. The new Ofq takes
		/// every field of the original's record except the edge itself, so the persistent id and
		/// the reference carry over.
		/// </summary>
		private Kz CreateCopiedEdge(sv page, sH source, sH target, Kz original, sH node)
		{
			context.v(page);
			Ksf data = context.Ei(original);
			object id = context.u(node);
			Kz edge = c.k(context, source, target, data.G, id);
			context.Xk(edge, new Ksc.Ofq(edge, data));
			context.Xi(edge, edge);
			return edge;
		}
		
		/// <summary>
		/// Creates the proxy that stays on the split node's page. Its Off has type 3 and the
		/// connector's id as reference. The connector's R is then set to the proxy node, so each of
		/// the two leads to the other.
		/// </summary>
		private sH CreateProxyNode(sv page, sH connector)
		{
			context.v(page);
			object id = context.u(connector);
			sH proxy = c.XE(context, id);
			context.Xk(proxy, new Ksc.Off(proxy, proxy, id, (sbyte) 3, context));
			context.Xi(proxy, proxy);
			Ksc.Off data = (Ksc.Off) context.EV(connector);
			data.R = proxy;
			return proxy;
		}
		
		/// <summary>
		/// Copies the bends of source onto target one at a time. Four fields of each bend go into a
		/// new zH. The bend's KsX record, when there is one, is wrapped in an OfJ, and
		/// pageContext.q receives the bend with target. Nothing happens when HT returns null or an
		/// empty array.
		/// </summary>
		internal static void u(Kz source, Kz target, KsK pageContext)
		{
			np[] bends = ((sv) source.y).HT(source);
			if (bends != null && bends.Length != 0)
			{
				int index = 0;
				while (index < bends.Length)
				{
					zH bend = new zH();
					bend.y = bends[index].y;
					bend.A = bends[index].A;
					bend.t = bends[index].H;
					bend.m = bends[index].m;
					KsX data = pageContext.EE(bends[index]);
					if (data != null)
					{
						pageContext.Xk(bend, new Ksc.OfJ(bend, data));
					}
					
					pageContext.q(bend, target);
					index++;
				}
				
			}
		}

		/// <summary> Performs the layout algorithm and passes the result to the registered listener.</summary>
		public override void Hf(sv graph)
		{
			// Runs LL and passes the result to the listener set through n, if there is one.
			// Exceptions from LL propagate to the caller.
			KsB result = LL(graph);
			Ksl listener = n;
			if (listener != null)
			{
				listener.l(result);
			}
		}
		
		/// <summary>
		/// Throws ArgumentException when any of the four id providers is missing, before any state
		/// is touched. A graph for which graph.F holds yields an empty KsB without running any
		/// phase.
		/// </summary>
		public virtual KsB LL(sv graph)
		{
			if (graph.Hj(W) == null)
			{
				throw new System.ArgumentException("DataProvider NODE_ID_DPKEY is not registered!");
			}
			
			if (graph.Hj(R) == null)
			{
				throw new System.ArgumentException("DataProvider EDGE_ID_DPKEY is not registered!");
			}
			
			if (graph.Hj(a) == null)
			{
				throw new System.ArgumentException("DataProvider NODE_LABEL_ID_DPKEY is not registered!");
			}
			
			if (graph.Hj(X) == null)
			{
				throw new System.ArgumentException("DataProvider EDGE_LABEL_ID_DPKEY is not registered!");
			}
			
			if (graph.F)
			{
				return new KsB();
			}
			
			// Initialize sets the start time and the context that every later step reads.
			// FinishPages must run last because it clears the grouping maps, pageBounds and
			// modifiedPages that the earlier steps use.
			Initialize(graph);
			RB();
			Partition();
			Arrange();
			FinishPages();
			
			KsB result = new KsB(pages, context);
			// Cleared so that this instance keeps no reference to the result; the next call builds
			// fresh state in Initialize.
			pages = null;
			context = null;
			return result;
		}
		
		/// <summary>
		/// Builds the final page list in the current order. Untouched pages are kept as they are. A
		/// page in modifiedPages is copied without id registration, given its grouping and laid
		/// out; the copy replaces the original only if FitsOnPage accepts it, and only then are its
		/// ids registered. Either way every node's G becomes the page's index, so page numbers
		/// match positions.
		/// </summary>
		private void FinishPages()
		{
			su result = new su();
			for (int pageNo = 0; pageNo < pages.Count; pageNo++)
			{
				sv page = (sv) pages.s(pageNo);
				if (!modifiedPages.Contains(page))
				{
					result.Add(page);
					for (sc nodes = page.S(); nodes.W; nodes.V())
					{
						((Ksc.Off) context.EV(nodes.I)).G = pageNo;
					}
				}
				else
				{
					// Working on a copy keeps the original page and its earlier layout available
					// if the new layout turns out too large.
					sv copy = CopyGraph(page);
					CopyGrouping(page, copy);
					LayoutPage(copy);
					if (FitsOnPage(copy))
					{
						result.Add(copy);
						for (sc nodes = copy.S(); nodes.W; nodes.V())
						{
							Ksc.Off data = (Ksc.Off) context.EV(nodes.I);
							context.Xi(data.O, data.Id);
							data.G = pageNo;
						}
						
						for (sK edges = copy.A(); edges.W; edges.V())
						{
							Ksc.Ofq data = (Ksc.Ofq) context.Ei(edges.D);
							context.Xi(data.s, data.Id);
						}
					}
					else
					{
						// The laid-out copy is dropped, and the original page takes this slot.
						result.Add(page);
						for (sc nodes = page.S(); nodes.W; nodes.V())
						{
							((Ksc.Off) context.EV(nodes.I)).G = pageNo;
						}
					}
				}
			}
			
			// The grouping maps, the bounds cache and the modified set only serve a run and are
			// released here.
			pages = result;
			groupIdsByPage = null;
			modifiedPages = null;
			pageBounds = null;
			parentIds = null;
			groupInsets = null;
		}
		
		/// <summary>
		/// Removes group nodes for which grouping.N(node).h holds. Pages without grouping data are
		/// left alone, and grouping.B() is called after the scan.
		/// </summary>
		private void RemoveEmptyGroupNodes(sv page)
		{
			if (wT.I(page))
			{
				wT grouping = new wT(page);
				sc nodes = page.S();
				while (nodes.W)
				{
					sH node = nodes.I;
					if (grouping.t(node))
					{
						if (grouping.N(node).h)
						{
							page.q(node);
						}
					}
					
					nodes.V();
				}
				
				grouping.B();
			}
		}
		
		/// <summary>
		/// Joins KsY.u nodes whose R leads to a partner on the same page. visitedPage stores
		/// pageIndex + 1 per node, so the default 0 means not seen. A node on page 2 is stored as
		/// 3, and its partner on page 2 finds 3 == 2 + 1 and triggers L. The budget is checked
		/// after each KsY.u node. On timeout the current page is still cleaned with
		/// RemoveEmptyGroupNodes if it changed.
		/// </summary>
		private void RouteCrossPageEdges(su pageList, long duration)
		{
			long start = sf.F();
			si visitedPage = cJ.h();
			
			for (int pageIndex = 0; pageIndex < pageList.Count; pageIndex++)
			{
				sv page = (sv) pageList.s(pageIndex);
				bool changed = false;
				// Iterates over a snapshot of the node list because L removes both joined nodes
				// from the page.
				sc nodes = new ss(page.S()).F();
				while (nodes.W)
				{
					sH node = nodes.I;
					Ksc.Off data = (Ksc.Off) context.EV(node);
					if (data.Type == KsY.u)
					{
						sH referenced = context.B(data.R);
						if (visitedPage.U(referenced) == pageIndex + 1)
						{
							context.v(page);
							// L as defined here always returns true, so every join marks the page
							// for FinishPages. An override returning false leaves the page
							// unmarked.
							bool joined = L(referenced, node, CollectIncidentEdgeIds(node), context);
							if (joined)
							{
								modifiedPages.Add(page);
								changed = true;
							}
						}
						
						visitedPage.T(node, pageIndex + 1);
						if (!IsWithinTime(start, duration))
						{
							if (changed)
							{
								RemoveEmptyGroupNodes(page);
							}
							return;
						}
					}
					
					nodes.V();
				}
				
				if (changed)
				{
					RemoveEmptyGroupNodes(page);
				}
			}
		}
		
		/// <summary>
		/// Collects the S reference of each incident edge's Ofq, in the order node.K() yields the
		/// edges.
		/// </summary>
		private KY CollectIncidentEdgeIds(sH node)
		{
			KY ids = new KY();
			sK cursor = node.K();
			while (cursor.W)
			{
				Ksc.Ofq data = (Ksc.Ofq) context.Ei(cursor.D);
				ids.Add(data.S);
				cursor.V();
			}
			
			return ids;
		}
		
		/// <summary>
		/// Replaces two connectors on one page with direct edges between their neighbours. It then
		/// calls hh with those edges selected and a page-sized rectangle centred on the point
		/// (bounds.k, bounds.F). With that point at (400, 300) and an 800 x 600 page, the rectangle
		/// is (0, 0, 800, 600).
		/// </summary>
		protected virtual bool L(sH first, sH second, KY edgeIds, KsK pageContext)
		{
			sv page = pageContext.c;
			se joined = JoinEdges(first, second, page, true);
			cX joinedSet = new cX((sr) joined);
			// The new edges are left out of the bounds, so only elements that existed before the
			// join decide where the rectangle lies.
			KM bounds = CalculateBounds(page, null, new Ksc.ExcludedElements(joinedSet));
			Ki center = new Ki(bounds.k, bounds.F);
			KT pageRect = new KT(center.L - pageSize.d * 0.5, center.t - pageSize.f * 0.5, pageSize.d, pageSize.f);
			Kg selection = new Ksc.SelectedElements(joinedSet);
			context.v(page);
			hh(page, selection, pageRect);
			return true;
		}
		
		/// <summary>
		/// Accepts a page without measuring it when at most two nodes have a Ksn.G other than
		/// KsY.d, or exactly three do and one of them is KsY.E. The scan stops once a fourth such
		/// node is counted. Otherwise the page is measured with HM.J, the result is cached, and the
		/// page needs width Q &lt;= d and height p &lt;= f. Bounds of 750 x 650 fail on an 800 x
		/// 600 page.
		/// </summary>
		private bool FitsOnPage(sv page)
		{
			int count = 0;
			int edgeGroups = 0;
			sc nodes = page.S();
			
			while (nodes.W && count <= 3)
			{
				Ksn data = context.EV(nodes.I);
				if (data.G != KsY.d)
				{
					count++;
					if (data.G == KsY.E)
					{
						edgeGroups++;
					}
				}
				
				nodes.V();
			}
			
			if (count <= 2 || (count == 3 && edgeGroups > 0))
			{
				return true;
			}
			
			KM bounds = HM.J(page, page.S(), page.A(), true);
			pageBounds.D(page, bounds);
			if (!(bounds.Q <= pageSize.d))
			{
				return false;
			}
			
			return bounds.p <= pageSize.f;
		}
		
		/// <summary>
		/// Runs four passes of pair merging. The first two, vertical then horizontal, need an
		/// extent ratio of at least 0.8; the last two use 0.0, which accepts any ratio. Each pass
		/// considers only pages under 80 percent of the page extent along the merge direction.
		/// </summary>
		private void MergeSmallPages(su pageList)
		{
			MergePagesInDirection(false, 0.8, 0.8, pageList);
			MergePagesInDirection(true, 0.8, 0.8, pageList);
			MergePagesInDirection(false, 0.8, 0.0, pageList);
			MergePagesInDirection(true, 0.8, 0.0, pageList);
		}
		
		/// <summary>
		/// Runs related-page merging vertically, then horizontally, with no similarity requirement.
		/// restrictive is passed through to u.
		/// </summary>
		private void MergeRelatedPages(bool restrictive, su pageList)
		{
			MergeRelatedPagesInDirection(false, 0.8, 0.0, restrictive, pageList);
			MergeRelatedPagesInDirection(true, 0.8, 0.0, restrictive, pageList);
		}
		
		/// <summary>
		/// Repeats until a full pass finds no merge. Each pass takes the sorted candidates and, for
		/// every candidate except the last, tries the pages u returns for it. The first successful
		/// TryMerge disposes both inputs, appends the result to pageList, marks it modified, and
		/// starts a new pass with freshly selected candidates.
		/// </summary>
		private void MergeRelatedPagesInDirection(bool horizontal, double sizeRatio, double similarity, bool restrictive, su pageList)
		{
			su candidates = SelectSmallPages(horizontal, sizeRatio, pageList);
			cX candidateSet = new cX((sr) candidates);
			bool merged = true;
			while (merged && !candidates.Empty)
			{
				merged = false;
				for (int index = 0; !merged && index < candidates.Count - 1; index++)
				{
					sv page = (sv) candidates.s(index);
					su related = u(page, horizontal, candidateSet, restrictive);
					for (int other = 0; !merged && other < related.Count; other++)
					{
						sv relatedPage = (sv) related.s(other);
						sv result = TryMerge(page, relatedPage, horizontal, similarity);
						if (result != null)
						{
							DisposePage(page, pageList);
							DisposePage(relatedPage, pageList);
							pageList.Add(result);
							modifiedPages.Add(result);
							merged = true;
						}
					}
				}
				
				candidates = SelectSmallPages(horizontal, sizeRatio, pageList);
				candidateSet = new cX((sr) candidates);
			}
		}
		
		/// <summary>
		/// Detaches a merged-away page. It clears the context records of its nodes, node labels,
		/// edges and bends. It then removes the page from pageList (when given), modifiedPages,
		/// pageBounds and groupIdsByPage, and finally calls page.v(). Callers run this only after
		/// Merge has copied the page, because the copy reads those records.
		/// </summary>
		private void DisposePage(sv page, su pageList)
		{
			for (sc nodes = page.S(); nodes.W; nodes.V())
			{
				sH node = nodes.I;
				context.Xk(nodes.I, (Ksn) null);
				Hd[] labels = page.Hk(node);
				for (int index = 0; index < labels.Length; index++)
				{
					context.Xk(labels[index], (Ksi) null);
				}
			}
			
			for (sK edges = page.A(); edges.W; edges.V())
			{
				Kz edge = edges.D;
				context.Xk(edge, (Ksf) null);
				np[] bends = page.HT(edge);
				for (int index = 0; index < bends.Length; index++)
				{
					context.Xk(bends[index], (KsX) null);
				}
			}
			
			if (pageList != null)
			{
				pageList.Remove(page);
			}
			
			modifiedPages.Remove(page);
			pageBounds.HO(page);
			if (groupIdsByPage != null)
			{
				groupIdsByPage.HO(page);
			}
			
			page.v();
		}
		
		/// <summary>
		/// Uses the same loop as MergeRelatedPagesInDirection, but tries every pair in the sorted
		/// candidate list with the first page before the second, so each pair is tried once per
		/// pass.
		/// </summary>
		private void MergePagesInDirection(bool horizontal, double sizeRatio, double similarity, su pageList)
		{
			su candidates = SelectSmallPages(horizontal, sizeRatio, pageList);
			bool merged = true;
			while (merged && !candidates.Empty)
			{
				merged = false;
				for (int first = 0; !merged && first < candidates.Count - 1; first++)
				{
					sv firstPage = (sv) candidates.s(first);
					for (int second = first + 1; !merged && second < candidates.Count; second++)
					{
						sv secondPage = (sv) candidates.s(second);
						sv result = TryMerge(firstPage, secondPage, horizontal, similarity);
						if (result != null)
						{
							DisposePage(firstPage, pageList);
							DisposePage(secondPage, pageList);
							pageList.Add(result);
							modifiedPages.Add(result);
							merged = true;
						}
					}
				}
				
				candidates = SelectSmallPages(horizontal, sizeRatio, pageList);
			}
		}
		
		/// <summary>
		/// Returns the merged page or null. Side by side, both widths plus a 50-unit gap must fit
		/// the page width, and the smaller height divided by the larger must reach similarity.
		/// Stacked, the same holds with the axes swapped. Widths 300 and 400 give 750, which fits
		/// 800, and heights 200 and 250 give 0.8, which meets 0.8.
		/// </summary>
		private sv TryMerge(sv first, sv second, bool horizontal, double similarity)
		{
			if (horizontal)
			{
				double width = GetWidth(first) + GetWidth(second) + 50d;
				if (!(width <= pageSize.d))
				{
					return null;
				}
				
				double ratio = GetHeight(first) < GetHeight(second) ? GetHeight(first) / GetHeight(second) : GetHeight(second) / GetHeight(first);
				if (ratio >= similarity)
				{
					return Merge(first, second, horizontal);
				}
			}
			else
			{
				double height = GetHeight(first) + GetHeight(second) + 50d;
				if (!(height <= pageSize.f))
				{
					return null;
				}
				
				double ratio = GetWidth(first) < GetWidth(second) ? GetWidth(first) / GetWidth(second) : GetWidth(second) / GetWidth(first);
				if (ratio >= similarity)
				{
					return Merge(first, second, horizontal);
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Copies both pages into one new graph with id registration. The first page is moved so
		/// that its bounds origin lands at 0. The second page is moved to an offset built from the
		/// first page's extent plus the 50-unit gap. These moves change the source pages themselves
		/// before they are copied.
		/// </summary>
		private sv Merge(sv first, sv second, bool horizontal)
		{
			sv merged = new cT();
			lM copier = new lM(new Ksc.PageCopyFactory(this, true));
			Ki firstOrigin = GetOrigin(first);
			HM.m(first, first.S(), -firstOrigin.L, -firstOrigin.t);
			copier.pp(first, merged);
			Ki secondOrigin = GetOrigin(second);
			Ki offset;
			sQ size;
			if (horizontal)
			{
				offset = new Ki(Kw.O(GetWidth(first) + 50d, 559, 583), 0d);
				size = new sQ(0, 0, sf.Ce(Kw.O(GetWidth(first) + GetWidth(second) + 50d, 567, 607)), sf.Ce(Kw.O(Qf.aI.m(GetHeight(first), GetHeight(second), '\u00B7', 1001), 898, 1002)));
			}
			else
			{
				offset = new Ki(0d, Kw.O(GetHeight(first) + 50d, 746, 642));
				size = new sQ(0, 0, sf.Ce(Kw.O(Qf.aI.m(GetWidth(first), GetWidth(second), '\u0215', 635), 372, 284)), sf.Ce(Kw.O(GetHeight(first) + GetHeight(second) + 50d, 474, 434)));
			}
			
			HM.m(second, second.S(), offset.L - secondOrigin.L, offset.t - secondOrigin.t);
			copier.pp(second, merged);
			CopyGroupingToMerged(merged, first, second);
			pageBounds.D(merged, size);
			return merged;
		}
		
		/// <summary>
		/// Returns the cached bounds of a page, measuring with HM.J and caching only on the first
		/// request for that page.
		/// </summary>
		private KM GetBounds(sv page)
		{
			KM bounds = (KM) pageBounds.HG(page);
			if (bounds == null)
			{
				bounds = HM.J(page, page.S(), page.A(), true);
				pageBounds.D(page, bounds);
			}
			
			return bounds;
		}
		
		/// <summary>
		/// The point (m, c) of the bounds, which Merge subtracts to move a page to the origin.
		/// </summary>
		private Ki GetOrigin(sv page)
		{
			KM bounds = GetBounds(page);
			return new Ki(bounds.m, bounds.c);
		}
		
		private double GetWidth(sv page)
		{
			return GetBounds(page).Q;
		}
		
		private double GetHeight(sv page)
		{
			return GetBounds(page).p;
		}
		
		/// <summary>
		/// Keeps pages whose width (horizontal) or height (otherwise) is below ratio of the page
		/// extent. With width 800 and ratio 0.8, a 600-wide page (0.75) qualifies and a 640-wide
		/// one (0.8) does not. PageExtentComparer then orders them largest first, by height when
		/// horizontal is set.
		/// </summary>
		private su SelectSmallPages(bool horizontal, double ratio, su pageList)
		{
			su result = new su();
			for (int index = 0; index < pageList.Count; index++)
			{
				sv page = (sv) pageList.s(index);
				if (horizontal)
				{
					if (GetWidth(page) / pageSize.d < ratio)
					{
						result.Add(page);
					}
				}
				else if (GetHeight(page) / pageSize.f < ratio)
				{
					result.Add(page);
				}
			}
			
			cQ.J(result, new Ksc.PageExtentComparer(this, horizontal));
			return result;
		}
		
		private ss[] SplitAlternating(ss nodeList)
		{
			ss[] parts = new ss[2];
			parts[0] = new ss();
			parts[1] = new ss();
			ss connected = new ss();
			ss isolated = new ss();
			for (sc cursor = nodeList.F(); cursor.W; cursor.V())
			{
				sH node = cursor.I;
				if (node.I <= 0)
				{
					isolated.Add(node);
				}
				else
				{
					connected.Add(node);
				}
			}
			
			int index = 1;
			for (sc cursor = connected.F(); cursor.W; cursor.V())
			{
				parts[index % 2].Add(cursor.I);
				index++;
			}
			
			for (sc cursor = isolated.F(); cursor.W; cursor.V())
			{
				parts[index % 2].Add(cursor.I);
				index++;
			}
			
			return parts;
		}
		
		/// <summary>
		/// Moves every node except splitNode off the page. A connector and its proxy are created,
		/// every edge of the other nodes is copied so it runs from the connector, and a
		/// proxy-to-split-node edge is added. The other nodes plus the connector become a new
		/// laid-out subgraph and are then deleted here, leaving splitNode and the proxy.
		/// </summary>
		private sH SplitAtNode(sv page, sH splitNode)
		{
			RemoveGroupNodes(page);
			ss others = new ss();
			sc nodes = page.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				if (node != splitNode)
				{
					others.Add(node);
				}
				
				nodes.V();
			}
			
			ss kept = new ss(splitNode);
			sH connector = CreateConnectorNode(page, splitNode);
			sH proxy = CreateProxyNode(page, connector);
			kept.Add(proxy);
			sc cursor = others.F();
			while (cursor.W)
			{
				sH node = cursor.I;
				// A snapshot of the edges, because CreateCopiedEdge adds edges at this node during
				// the loop.
				sK edges = new se(node.K()).d();
				while (edges.W)
				{
					CreateCopiedEdge(page, connector, node, edges.D, splitNode);
					edges.V();
				}
				
				cursor.V();
			}
			
			others.Add(connector);
			CreateConnectorEdge(page, proxy, splitNode, connector);
			// Copied with id registration, so the copies are passed to context.Xi together with
			// their ids.
			sv part = CreateSubgraph(page, others, true);
			AddGroupNodes(part);
			LayoutPage(part);
			sc removed = others.F();
			while (removed.W)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph) page).q(removed.I);
				removed.V();
			}
			
			return context.B(connector);
		}
		
		/// <summary>
		/// Recursively cuts a page until each piece passes FitsOnPage, which ends the recursion.
		/// The KsY.u and KsY.E nodes are dealt into two halves. The node found under id stays in
		/// the first half with the new proxy, and the second half gets the connector plus copied
		/// edges from it. Each half is copied, given group nodes, laid out, and split again, the
		/// first around id and the second around the connector.
		/// </summary>
		private su SplitPage(sv page, object id)
		{
			if (FitsOnPage(page))
			{
				su single = new su();
				single.Add(page);
				return single;
			}
			
			RemoveGroupNodes(page);
			ss connectors = new ss();
			sc nodes = page.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				Ksn data = context.EV(node);
				if (data.G == KsY.u || data.G == KsY.E)
				{
					connectors.Add(node);
				}
				
				nodes.V();
			}
			
			sH splitNode = context.B(id);
			sH connector = CreateConnectorNode(page, splitNode);
			sH proxy = CreateProxyNode(page, connector);
			// The connector's U is one more than the split node's. Int32.MaxValue, the initial
			// value of U, is kept as it is rather than overflowing to Int32.MinValue.
			int minPage = ((Ksc.Off) context.EV(splitNode)).U;
			((Ksc.Off) context.EV(connector)).U = minPage == System.Int32.MaxValue ? minPage : minPage + 1;
			ss[] parts = SplitAlternating(connectors);
			parts[0].Add(splitNode);
			parts[0].Add(proxy);
			sc secondPart = parts[1].F();
			while (secondPart.W)
			{
				sH node = secondPart.I;
				sK edges = new se(node.K()).d();
				while (edges.W)
				{
					CreateCopiedEdge(page, connector, node, edges.D, splitNode);
					edges.V();
				}
				
				secondPart.V();
			}
			
			parts[1].Add(connector);
			CreateConnectorEdge(page, proxy, splitNode, connector);
			su result = new su();
			sv first = CreateSubgraph(page, parts[0], true);
			AddGroupNodes(first);
			LayoutPage(first);
			result.W(SplitPage(first, id));
			sv second = CreateSubgraph(page, parts[1], true);
			AddGroupNodes(second);
			LayoutPage(second);
			result.W(SplitPage(second, connector));
			return result;
		}
		
		/// <summary>
		/// Pairs KsY.u nodes that share a bvq key across pages. The first node seen under a key is
		/// remembered, and each later one exchanges ids with it through R. Because the map keeps
		/// the first node, a third node under the same key pairs with the first again and
		/// overwrites its R.
		/// </summary>
		private void LinkReferences(su pageList)
		{
			cK nodesByReference = new cK();
			for (int index = 0; index < pageList.Count; index++)
			{
				sv page = (sv) pageList.s(index);
				for (sc nodes = page.S(); nodes.W; nodes.V())
				{
					Ksc.Off data = (Ksc.Off) context.EV(nodes.I);
					if (data.Type != KsY.u)
					{
						continue;
					}
					
					sH partner = (sH) nodesByReference.HG(data.bvq);
					if (partner == null)
					{
						nodesByReference.D(data.bvq, data.O);
					}
					else
					{
						Ksc.Off partnerData = (Ksc.Off) context.EV(partner);
						partnerData.R = data.Id;
						data.R = partnerData.Id;
					}
				}
			}
		}
		
		/// <summary> Checks whether the required data providers are registered.</summary>
		public override bool HU(sv graph)
		{
			// Performs the same four provider checks as LL without throwing, combined with what
			// d(graph) reports.
			return graph.Hj(W) != null && graph.Hj(R) != null && graph.Hj(a) != null && graph.Hj(X) != null && d(graph);
		}
		
		public virtual KQ d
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
		
		/// <summary> Returns true, if the graph contains at least one group node.</summary>
		private bool HasGroupNodes(sv graph)
		{
			// Scans only graphs for which wT.I holds, and stops at the first node that the HQ.Y
			// provider flags.
			if (wT.I(graph))
			{
				Kg groupFlags = graph.Hj(HQ.Y);
				sc nodes = graph.S();
				while (nodes.W)
				{
					sH node = nodes.I;
					if (groupFlags.C(node))
					{
						return true;
					}
					
					nodes.V();
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Builds the grouping maps only when groupingMode is nonzero and the input has group
		/// nodes; otherwise all three maps are null, which turns grouping off everywhere. For each
		/// node it records its parent's id, or null at top level. For each parent it records the
		/// HQ.P insets, written again for every child with the same value.
		/// </summary>
		private void InitializeGrouping()
		{
			if (groupingMode != 0 && HasGroupNodes(inputGraph))
			{
				parentIds = new cK();
				groupInsets = new cK();
				groupIdsByPage = new cK();
				wT grouping = new wT(inputGraph);
				Kg insets = inputGraph.Hj(HQ.P);
				sc nodes = inputGraph.S();
				while (nodes.W)
				{
					sH node = nodes.I;
					object id = context.u(node);
					sH parent = grouping.L(node);
					object parentId = null;
					if (parent != null)
					{
						parentId = context.u(parent);
					}
					
					parentIds.D(id, parentId);
					if (parentId != null)
					{
						sM parentInsets;
						if (insets == null)
						{
							parentInsets = null;
						}
						else
						{
							parentInsets = (sM) insets.D(parent);
						}
						
						groupInsets.D(parentId, parentInsets);
					}
					
					nodes.V();
				}
				
				grouping.B();
			}
			else
			{
				parentIds = null;
				groupInsets = null;
				groupIdsByPage = null;
			}
		}

		/// <summary>
		/// Budget left, in the units of sf.F(). With maxDuration 5000 and 1200 elapsed it returns
		/// 3800, and it goes negative once the budget is spent.
		/// </summary>
		private long RemainingTime()
		{
			if (maxDuration == System.Int64.MaxValue)
			{
				return System.Int64.MaxValue;
			}
			
			return maxDuration - (sf.F() - startTime);
		}
		
		private bool HasTimeLeft()
		{
			return IsWithinTime(startTime, maxDuration);
		}
		
		/// <summary>
		/// True while elapsed time is strictly less than duration, so a zero or negative duration
		/// is never within time. A MaximumDuration of 0 therefore skips every budgeted step.
		/// </summary>
		private bool IsWithinTime(long start, long duration)
		{
			long elapsed = sf.F() - start;
			return elapsed < duration;
		}
		
		/// <summary>
		/// Page weight for ClusterBuilder. Every KsY.u or KsY.p node adds its A value, and every
		/// KsY.E node adds the A value of the node found through its R. Other types add nothing,
		/// and an empty page weighs 0.
		/// </summary>
		internal int Lo(sv page)
		{
			int weight = 0;
			sc nodes = page.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				Ksc.Off data = (Ksc.Off) context.EV(node);
				if (data.Type == KsY.u || data.Type == KsY.p)
				{
					weight += node.A;
				}
				else if (data.Type == KsY.E)
				{
					sH referenced = context.B(data.R);
					weight += referenced.A;
				}
				
				nodes.V();
			}
			
			return weight;
		}
		
		/// <summary>
		/// Returns 0 when grouping is off. Otherwise it walks the smaller of the two pages' group
		/// id sets and counts the ids also found in the larger. It then passes maximum and 25 per
		/// shared id to Yv.J, and ClusterBuilder adds the result to an edge's score.
		/// </summary>
		internal int GroupOverlapPenalty(zaldaNia.jalsaTro.Algorithms.Graph first, zaldaNia.jalsaTro.Algorithms.Graph second, int maximum)
		{
			if (groupIdsByPage == null)
			{
				return 0;
			}
			
			cX firstIds = (cX) groupIdsByPage.HG(first);
			cX secondIds = (cX) groupIdsByPage.HG(second);
			cX smaller = firstIds.Count < secondIds.Count ? firstIds : secondIds;
			cX larger = firstIds.Count < secondIds.Count ? secondIds : firstIds;
			int shared = 0;
			sB cursor = smaller.H();
			while (cursor.g)
			{
				if (larger.Contains(cursor.Y()))
				{
					shared++;
				}
			}
			
			return Yv.J(maximum, shared * 25, 502, 438);
		}
		
		/// <summary>
		/// Computes the connection score as scale * 2 * count / size in double arithmetic, passed
		/// through Kw.O and then sf.Ce. For count 3, size 12 and scale 100, the inner value is 50.
		/// </summary>
		internal static int I(int count, int size, int scale)
		{
			return sf.Ce(Kw.O(scale * 2d * count / size, 511, 407));
		}
		
		/// <summary>
		/// Delegates to hm with null as the third argument; pageContext is not passed on.
		/// </summary>
		protected virtual void v(sv graph, Kg selection, KsK pageContext)
		{
			hm(graph, selection, null);
		}
		
		/// <summary>
		/// Hands every node and edge of the page to context.Xi together with the id kept in its
		/// record: Q for nodes and Id for edges.
		/// </summary>
		private void RestoreIds(sv page)
		{
			sc nodes = page.S();
			while (nodes.W)
			{
				Ksc.Off data = (Ksc.Off) context.EV(nodes.I);
				context.Xi(data.O, data.Q);
				nodes.V();
			}
			
			sK edges = page.A();
			while (edges.W)
			{
				Ksc.Ofq data = (Ksc.Ofq) context.Ei(edges.D);
				context.Xi(data.s, data.Id);
				edges.V();
			}
		}
		
		/// <summary>
		/// Bounds from HM.J over the nodes not in excludedNodes and the edges not in excludedEdges.
		/// An edge is also dropped when either of its ends is excluded, and a null filter excludes
		/// nothing of its kind.
		/// </summary>
		private KM CalculateBounds(sv page, Kg excludedNodes, Kg excludedEdges)
		{
			ss nodes = new ss();
			for (sc cursor = page.S(); cursor.W; cursor.V())
			{
				sH node = cursor.I;
				if (excludedNodes == null || !excludedNodes.C(node))
				{
					nodes.Add(node);
				}
			}
			
			se edges = new se();
			for (sK cursor = page.A(); cursor.W; cursor.V())
			{
				Kz edge = cursor.D;
				if ((excludedEdges == null || !excludedEdges.C(edge)) && (excludedNodes == null || (!excludedNodes.C(edge.F) && !excludedNodes.C(edge.j))))
				{
					edges.Add(edge);
				}
			}
			
			return HM.J(page, nodes.F(), edges.d(), true);
		}
		
		/// <summary>
		/// True as soon as any selected node's box, grown by margin on every side, meets another
		/// node's box according to KT.C. A box at (100, 100) sized 40 x 30 with margin 10 is tested
		/// as (90, 90) sized 60 x 50. Unselected nodes are only compared against, never grown.
		/// </summary>
		private bool OverlapsOthers(sv page, cX selected, double margin)
		{
			sc nodes = page.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				if (selected.Contains(node))
				{
					KT box = page.F(node);
					KT enlarged = new KT(box.dy - margin, box.S - margin, box.d + 2 * margin, box.f + 2 * margin);
					sc others = page.S();
					while (others.W)
					{
						sH other = others.I;
						if (other != node)
						{
							KT otherBox = page.F(other);
							if (KT.C(otherBox, enlarged))
							{
								return true;
							}
						}
						
						others.V();
					}
				}
				
				nodes.V();
			}
			
			return false;
		}
		
		/// <summary>
		/// False when grouping is off. Otherwise it becomes true once an id from the first page's
		/// group set is also in the second page's set.
		/// </summary>
		private bool SharesGroups(sv first, sv second)
		{
			if (groupIdsByPage == null)
			{
				return false;
			}
			
			cX firstIds = (cX) groupIdsByPage.HG(first);
			cX secondIds = (cX) groupIdsByPage.HG(second);
			sB cursor = firstIds.H();
			
			while (cursor.g)
			{
				if (secondIds.Contains(cursor.Y()))
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Runs the custom layouter w when l is set, after giving it this instance's M; otherwise
		/// runs M directly.
		/// </summary>
		private void LayoutPage(sv page)
		{
			if (useCustomLayouter)
			{
				w.M = this.M;
				w.Hf(page);
			}
			else
			{
				this.M.Hf(page);
			}
		}
		
		/// <summary>
		/// Treats a page as full when its bounds cover over 70 percent of the page area, or over 90
		/// percent of the page width or height. On an 800 x 600 page, bounds of 500 x 500 reach
		/// 0.52 of the area, 0.625 of the width and 0.83 of the height, so the page is not full.
		/// </summary>
		internal bool LJ(sv page)
		{
			double width = GetWidth(page);
			double height = GetHeight(page);
			double area = height * width;
			double pageArea = pageSize.d * pageSize.f;
			if (area / pageArea > 0.7 || width / pageSize.d > 0.9)
			{
				return true;
			}
			
			return height / pageSize.f > 0.9;
		}
		
		private sv CreateSubgraph(sv page, ss nodes, bool registerIds)
		{
			lM copier = new lM(new Ksc.PageCopyFactory(this, registerIds));
			sv subgraph = (sv) copier.pp(page, nodes.F());
			return subgraph;
		}
		
		/// <summary>
		/// Copies a whole page without registering ids, so FinishPages can decide afterwards
		/// whether the copy or the original gets them.
		/// </summary>
		private sv CopyGraph(sv page)
		{
			lM copier = new lM(new Ksc.PageCopyFactory(this, false));
			sv copy = (sv) copier.N(page);
			return copy;
		}
		
		/// <summary>
		/// With grouping active, returns the nodes that wT does not treat as group nodes; without
		/// grouping, returns every node.
		/// </summary>
		private sc GetRegularNodes(sv page)
		{
			if (parentIds != null)
			{
				ss result = new ss();
				wT grouping = new wT(page);
				sc nodes = page.S();
				while (nodes.W)
				{
					sH node = nodes.I;
					if (!grouping.t(node))
					{
						result.Add(node);
					}
					
					nodes.V();
				}
				
				grouping.B();
				return result.F();
			}
			
			return page.S();
		}
		
		private sv MergeTwo(sv first, sv second, cX filter, ss references)
		{
			su pageList = new su();
			pageList.Add(first);
			pageList.Add(second);
			return MergePages(pageList, filter, references);
		}
		
		/// <summary>
		/// Replaces connectors first and second with direct edges between the nodes reached through
		/// their JC(). first's edges are indexed by their S reference. Each edge at second yields a
		/// new edge of type 0 that keeps the edge's direction and uses its S as id, registered only
		/// when registerIds is set. Bends are copied through u, and both connectors are removed at
		/// the end.
		/// </summary>
		private se JoinEdges(sH first, sH second, sv page, bool registerIds)
		{
			sH firstOpposite = first.JC().I;
			sH secondOpposite = second.JC().I;
			cK edgesById = new cK();
			sK firstEdges = first.K();
			while (firstEdges.W)
			{
				Ksc.Ofq data = (Ksc.Ofq) context.Ei(firstEdges.D);
				edgesById.D(data.S, data.s);
				firstEdges.V();
			}
			
			se result = new se();
			sK secondEdges = second.K();
			while (secondEdges.W)
			{
				Kz edge = secondEdges.D;
				Kz joined;
				// When second is the edge's target, the new edge runs from second's neighbour to
				// first's neighbour.
				if (edge.j == second)
				{
					joined = page.c(secondOpposite, firstOpposite);
				}
				else
				{
					joined = page.c(firstOpposite, secondOpposite);
				}
				
				object id = ((Ksc.Ofq) context.Ei(edge)).S;
				context.Xk(joined, new Ksc.Ofq(joined, id, (sbyte) 0, context));
				if (registerIds)
				{
					context.Xi(joined, id);
				}
				
				result.Add(joined);
				se chain = new se(edge);
				Kz partner = (Kz) edgesById.HG(id);
				if (edge.j != second)
				{
					chain.b(partner);
				}
				else
				{
					chain.h(partner);
				}
				
				context.v(page);
				u(edge, joined, context);
				secondEdges.V();
			}
			
			((zaldaNia.jalsaTro.Algorithms.Graph) page).q(first);
			((zaldaNia.jalsaTro.Algorithms.Graph) page).q(second);
			return result;
		}
		
		/// <summary>
		/// Combines pages into one graph and returns null for an empty list. Non-group nodes are
		/// copied, with filter gaining the copies of nodes it already holds. KsY.u nodes sharing a
		/// bvq key are then joined, and copies of one original (KsY.p or KsY.d with equal W) are
		/// collapsed into one. Group nodes are rebuilt last.
		/// </summary>
		private sv MergePages(su pageList, cX filter, ss references)
		{
			if (pageList.Empty)
			{
				return null;
			}
			
			lM copier = new lM(new Ksc.PageCopyFactory(this, false, filter));
			sv page = (sv) pageList.s(0);
			sv merged = (sv) copier.pp(page, GetRegularNodes(page));
			for (int index = 1; index < pageList.Count; index++)
			{
				page = (sv) pageList.s(index);
				copier.J(page, GetRegularNodes(page), merged);
			}
			
			cK connectorsByReference = new cK();
			sH[] nodes = merged.r();
			KY groupIds = new KY();
			cK nodesByGroup = new cK();
			cK nodesById = new cK();
			for (int index = 0; index < nodes.Length; index++)
			{
				sH node = nodes[index];
				Ksc.Off data = (Ksc.Off) context.EV(node);
				nodesById.D(data.Id, node);
				// Copies of one original are grouped by W, and groupIds keeps the order in which
				// the W values are first seen.
				if (data.Type == KsY.p || data.Type == KsY.d)
				{
					if (nodesByGroup.HR(data.W))
					{
						((ss) nodesByGroup.HG(data.W)).Add(node);
					}
					else
					{
						nodesByGroup.D(data.W, new ss(node));
						groupIds.Add(data.W);
					}
				}
				else if (data.Type == KsY.u)
				{
					object reference = data.bvq;
					sH connector = (sH) connectorsByReference.HG(reference);
					if (connector == null)
					{
						connectorsByReference.D(reference, node);
					}
					else
					{
						// The second KsY.u node with a given key meets its partner here and is
						// joined without id registration.
						JoinEdges(connector, node, merged, false);
					}
				}
			}
			
			sB groups = groupIds.H();
			while (groups.g)
			{
				ss members = (ss) nodesByGroup.HG(groups.Y());
				// A single copy needs no collapsing.
				if (members.W < 2)
				{
					continue;
				}
				
				// The copy with the smallest U becomes the representative; on ties the earliest
				// candidate wins because the comparison is strict.
				Ksc.Off representative = (Ksc.Off) context.EV(members.P());
				for (sc candidates = members.F(); candidates.W; candidates.V())
				{
					Ksc.Off candidate = (Ksc.Off) context.EV(candidates.I);
					if (candidate.U < representative.U)
					{
						representative = candidate;
					}
				}
				
				sH target = representative.O;
				for (sc others = members.F(); others.W; others.V())
				{
					sH other = others.I;
					if (other == target)
					{
						continue;
					}
					
					for (sK incoming = new se(other.Jl()).d(); incoming.W; incoming.V())
					{
						Kz edge = incoming.D;
						// Edges already touching the representative are not redirected, since they
						// would become self-loops.
						if (edge.F != target)
						{
							merged.p(edge, edge.F, target);
						}
					}
					
					for (sK outgoing = new se(other.JJ()).d(); outgoing.W; outgoing.V())
					{
						Kz edge = outgoing.D;
						if (edge.j != target)
						{
							merged.p(edge, target, edge.j);
						}
					}
					
					((zaldaNia.jalsaTro.Algorithms.Graph) merged).q(other);
					Ksc.Off otherData = (Ksc.Off) context.EV(other);
					sH referenced = (sH) nodesById.HG(otherData.R);
					// The node named by the removed copy's R is deleted from the merged graph when
					// it is there. Otherwise it is looked up through context.B and reported to the
					// caller in references.
					if (referenced == null)
					{
						referenced = context.B(otherData.R);
						references.Add(referenced);
					}
					else
					{
						((zaldaNia.jalsaTro.Algorithms.Graph) merged).q(referenced);
					}
				}
			}
			
			AddGroupNodes(merged);
			return merged;
		}
		
		/// <summary>
		/// Builds group nodes on a page from parentIds with a worklist, and does nothing when
		/// grouping is off. Each processed node gets one group node per parent id on this page,
		/// created on first need with its stored insets and a group flag. That group node is then
		/// queued, so its own parent is handled in turn. Outside mode 2 only KsY.d nodes are
		/// processed, so only one level is built.
		/// </summary>
		private void AddGroupNodes(sv page)
		{
			if (parentIds == null)
			{
				return;
			}
			
			si groupFlags = cJ.h();
			page.S(HQ.Y, groupFlags);
			si parents = cJ.h();
			page.S(HQ.j, parents);
			si insets = cJ.h();
			page.S(HQ.P, insets);
			// HQ.F maps each node to itself.
			page.S(HQ.F, new Ksc.IdentityMapping());
			cK groupNodes = new cK();
			cX groupIds = new cX();
			groupIdsByPage.D(page, groupIds);
			// Starts with all page nodes, and the queue grows with the group nodes created while
			// it drains.
			ss queue = new ss(page.S());
			while (!queue.h)
			{
				sH node = queue.g();
				Ksc.Off data = (Ksc.Off) context.EV(node);
				if (groupingMode != 2 && data.Type != KsY.d)
				{
					continue;
				}
				
				object parentId = parentIds.HG(data.W);
				if (parentId == null)
				{
					continue;
				}
				
				sH groupNode = (sH) groupNodes.HG(parentId);
				if (groupNode == null)
				{
					groupNode = CreateGroupNode(page, context.F(parentId));
					groupIds.Add(parentId);
					groupNodes.D(parentId, groupNode);
					insets.V(groupNode, groupInsets.HG(parentId));
					groupFlags.i(groupNode, true);
				}
				
				parents.V(node, groupNode);
				queue.Add(groupNode);
			}
		}
		
		private void CopyGroupingToMerged(sv merged, sv first, sv second)
		{
			CopyGrouping(first, merged);
			CopyGrouping(second, merged);
		}
		
		/// <summary>
		/// Mirrors source's grouping onto target. target must already contain a copy of every
		/// source node, matched by comparing each source node's Ksn.h with the Id of the target's
		/// nodes. Target providers are reused when present and created otherwise. The source's
		/// group ids are added to target's set, or stored as target's set when it has none.
		/// </summary>
		private void CopyGrouping(sv source, sv target)
		{
			if (parentIds == null || !wT.I(source))
			{
				return;
			}
			
			si groupFlags;
			si parents;
			si insets;
			if (!wT.I(target))
			{
				groupFlags = cJ.h();
				target.S(HQ.Y, groupFlags);
				parents = cJ.h();
				target.S(HQ.j, parents);
				insets = cJ.h();
				target.S(HQ.P, insets);
				target.S(HQ.F, new Ksc.IdentityProvider());
			}
			else
			{
				groupFlags = (si) target.Hj(HQ.Y);
				parents = (si) target.Hj(HQ.j);
				insets = (si) target.Hj(HQ.P);
			}
			
			cX ids = (cX) groupIdsByPage.HG(source);
			if (groupIdsByPage.HR(target))
			{
				((cX) groupIdsByPage.HG(target)).W(ids);
			}
			else
			{
				groupIdsByPage.D(target, ids);
			}
			
			cK nodesById = new cK();
			for (sc nodes = target.S(); nodes.W; nodes.V())
			{
				Ksc.Off data = (Ksc.Off) context.EV(nodes.I);
				nodesById.D(data.Id, data.O);
			}
			
			Kg sourceGroupFlags = source.Hj(HQ.Y);
			Kg sourceParents = source.Hj(HQ.j);
			Kg sourceInsets = source.Hj(HQ.P);
			for (sc nodes = source.S(); nodes.W; nodes.V())
			{
				sH node = nodes.I;
				Ksn data = context.EV(node);
				sH copy = (sH) nodesById.HG(data.h);
				bool isGroup = sourceGroupFlags.C(node);
				groupFlags.i(copy, isGroup);
				if (isGroup && sourceInsets != null)
				{
					insets.V(copy, sourceInsets.D(node));
				}
				
				sH parent = (sH) sourceParents.D(node);
				if (parent != null)
				{
					Ksn parentData = context.EV(parent);
					sH parentCopy = (sH) nodesById.HG(parentData.h);
					parents.V(copy, parentCopy);
				}
			}
		}
		
		/// <summary>
		/// Deletes all group nodes and the four grouping providers from a page, so it can be split
		/// or copied without hierarchy. AddGroupNodes rebuilds the hierarchy afterwards.
		/// </summary>
		private void RemoveGroupNodes(sv page)
		{
			if (parentIds != null && wT.I(page))
			{
				wT grouping = new wT(page);
				sc nodes = page.S();
				while (nodes.W)
				{
					sH node = nodes.I;
					if (grouping.t(node))
					{
						page.q(node);
					}
					
					nodes.V();
				}
				
				grouping.B();
				
				page.Op(HQ.Y);
				page.Op(HQ.P);
				page.Op(HQ.j);
				page.Op(HQ.F);
			}
		}
		
		/// <summary>
		/// For each page node that has an original in the input, groups the original's edges to
		/// nodes not on this page by EdgeKey, in first-seen order. Each bundle gets one KsY.E node
		/// for the far side and one bundled edge per original edge to the page node. reversed is
		/// set when the original node was the edge's target.
		/// </summary>
		private void BundleEdges(sv page)
		{
			cX pageIds = new cX();
			for (sc nodes = page.S(); nodes.W; nodes.V())
			{
				object id = context.u(nodes.I);
				if (id != null)
				{
					pageIds.Add(id);
				}
			}
			
			for (sc nodes = page.S(); nodes.W; nodes.V())
			{
				Ksc.Off data = (Ksc.Off) context.EV(nodes.I);
				sH original = context.F(data.Id);
				if (original == null)
				{
					continue;
				}
				
				KY keys = new KY();
				cK edgesByKey = new cK();
				for (sK edges = original.K(); edges.W; edges.V())
				{
					Kz edge = edges.D;
					object oppositeId = context.u(edge.g(original));
					// Edges to nodes already on this page need no bundle. An opposite without an
					// id gives null, which is never in pageIds, so such an edge is bundled.
					if (pageIds.Contains(oppositeId))
					{
						continue;
					}
					
					Ksc.EdgeKey key = new Ksc.EdgeKey(this, edge);
					if (!edgesByKey.HR(key))
					{
						keys.Add(key);
						edgesByKey.D(key, new se());
					}
					
					((se) edgesByKey.HG(key)).Add(edge);
				}
				
				sB keyCursor = keys.H();
				while (keyCursor.g)
				{
					se bundle = (se) edgesByKey.HG(keyCursor.Y());
					Kz first = bundle.u();
					sH opposite = first.j == original ? first.F : first.j;
					sH groupNode = CreateEdgeGroupNode(page, bundle, opposite);
					for (sK bundled = bundle.d(); bundled.W; bundled.V())
					{
						Kz edge = bundled.D;
						CreateBundledEdge(page, groupNode, data.O, edge, edge.j == original);
					}
				}
			}
		}
		
		/// <summary>
		/// For each provider key outside PreservableKeys, copies source's override to target. This
		/// happens only when the source provider is an Ofp holding a non-null override for source,
		/// and the value goes to the Ofp under the same key on target's graph, found through Li.
		/// </summary>
		internal static void rJ(object source, object target)
		{
			object[] keys = Li(source).x;
			int index = 0;
			while (index < keys.Length)
			{
				if (!PreservableKeys.Contains(keys[index]))
				{
					Kg provider = Li(source).Hj(keys[index]);
					if (provider is Ksc.Ofp)
					{
						object value = ((Ksc.Ofp) provider).F(source);
						if (value != null)
						{
							((Ksc.Ofp) Li(target).Hj(keys[index])).V(target, value);
						}
					}
				}
				
				index++;
			}
		}
		
		/// <summary>
		/// Label record that keeps the label and its persistent id; the second constructor takes
		/// the id from another record's G.
		/// </summary>
		internal sealed class OfO:Ksi
		{
			public object Id
			{
				get
				{
					return id;
				}
				
			}
			private readonly Hd label;
			private readonly object id;
			
			internal OfO(Hd label, object id)
			{
				this.label = label;
				this.id = id;
			}
			
			internal OfO(Hd label, Ksi data):this(label, data.G)
			{
			}
		}
		
		/// <summary>
		/// Edge record. s is the edge on the page, id its persistent id, S the id of the edge it
		/// represents (resolved by RepresentedEdge through the context), and type its kind. The Ksf
		/// copy form keeps everything except s.
		/// </summary>
		internal sealed class Ofq:Ksf
		{
			public KsH Type
			{
				get
				{
					return (KsH) type;
				}
				
			}
			public object Id
			{
				get
				{
					return id;
				}
				
			}
			public Kz RepresentedEdge
			{
				get
				{
					return context.K(S);
				}
				
			}
			internal Kz s;
			private object id;
			internal object S;
			private sbyte type;
			private KsK context;
			
			/// <summary>
			/// S stays null in this form, which is used for connector edges and joined edges.
			/// </summary>
			internal Ofq(Kz edge, object id, sbyte type, KsK context)
			{
				S = null;
				s = edge;
				this.id = id;
				this.type = type;
				this.context = context;
			}
			
			/// <summary>
			/// Type 1 form that carries a reference; CreateBundledEdge uses it.
			/// </summary>
			internal Ofq(Kz edge, object id, object reference, KsK context)
			{
				S = null;
				s = edge;
				this.id = id;
				S = reference;
				this.context = context;
				type = 1;
			}
			
			internal Ofq(Kz edge, Ksf data)
			{
				S = null;
				Ksc.Ofq other = (Ksc.Ofq) data;
				s = edge;
				id = other.id;
				type = other.type;
				context = other.context;
				S = other.S;
			}
		}
		
		/// <summary>
		/// Bend record that keeps the bend and its persistent id; the copying form takes the id
		/// from another record's O.
		/// </summary>
		internal sealed class OfJ:KsX
		{
			public object Id
			{
				get
				{
					return id;
				}
				
			}
			/// <summary>The edge bend.</summary>
			private np bend;
			/// <summary>The id for persistency.</summary>
			private object id;
			
			internal OfJ(np bend, object id)
			{
				this.bend = bend;
				this.id = id;
			}
			
			internal OfJ(np bend, KsX data)
			{
				id = data.O;
				this.bend = bend;
			}
		}
		
		/// <summary>
		/// Node record. O is the node on the page and Q its persistent id. R holds the id or node
		/// it is paired with, W the id of the input node it stands for, bvq a referencing key and M
		/// an extra value. G is the page number and U the value that MergePages and SplitPage
		/// compare.
		/// </summary>
		internal sealed class Off:Ksn
		{
			public sH RepresentedNode
			{
				get
				{
					return context.F(this.W);
				}
				
			}
			public int PageNo
			{
				get
				{
					return G;
				}
				
			}
			public KsY Type
			{
				get
				{
					return (KsY) type;
				}
				
			}
			public object Id
			{
				get
				{
					return Q;
				}
				
			}
			public sH ReferencingNode
			{
				get
				{
					return context.B(R);
				}
				
			}
			internal sH O;
			internal object R;
			
			internal object Q;
			
			internal object W;
			
			internal object bvq;
			
			internal object M;
			
			private sbyte type;
			private KsK context;
			internal int G = - 1;	// the page number of this element
			
			/// <summary>
			/// Starts at Int32.MaxValue. SplitPage sets each new connector one above its split
			/// node, and MergePages keeps the copy with the smallest value.
			/// </summary>
			internal int U = System.Int32.MaxValue;
			
			/// <summary>
			/// General form with an explicit reference and type; W stays null.
			/// </summary>
			internal Off(sH node, object id, object reference, sbyte type, KsK context)
			{
				R = null;
				W = null;
				bvq = null;
				M = null;
				O = node;
				Q = id;
				R = reference;
				this.type = type;
				this.context = context;
			}
			
			internal Off(sH node, object id, object reference, object equivalent, sbyte type, KsK context)
			{
				R = null;
				W = null;
				bvq = null;
				M = null;
				O = node;
				Q = id;
				R = reference;
				W = equivalent;
				this.type = type;
				this.context = context;
			}
			
			/// <summary>
			/// Edge-group node form, always of type KsY.E.
			/// </summary>
			internal Off(sH node, object id, object referencing, object equivalent, KsK context)
			{
				R = null;
				W = null;
				bvq = null;
				M = null;
				O = node;
				Q = id;
				bvq = referencing;
				W = equivalent;
				type = (sbyte) KsY.E;
				this.context = context;
			}
			
			/// <summary>
			/// Uses id as both the persistent id and the equivalent. The type is KsY.u for a
			/// connector and KsY.d otherwise.
			/// </summary>
			internal Off(sH node, object id, bool connector, object extra, KsK context)
			{
				R = null;
				W = null;
				bvq = null;
				M = null;
				O = node;
				Q = id;
				W = id;
				M = extra;
				this.context = context;
				if (connector)
				{
					type = (sbyte) KsY.u;
				}
				else
				{
					type = (sbyte) KsY.d;
				}
			}
			
			/// <summary>
			/// Always of type KsY.u; CreateGroupNode uses this form.
			/// </summary>
			internal Off(sH node, object id, object equivalent, KsK context)
			{
				R = null;
				W = null;
				bvq = null;
				M = null;
				O = node;
				Q = id;
				W = equivalent;
				type = (sbyte) KsY.u;
				this.context = context;
			}
			
			/// <summary>
			/// Copy used by PageCopyFactory. Everything except the node comes from data, which must
			/// be an Off.
			/// </summary>
			internal Off(sH node, Ksn data)
			{
				R = null;
				W = null;
				bvq = null;
				M = null;
				Ksc.Off other = (Ksc.Off) data;
				O = node;
				Q = other.Q;
				M = other.M;
				type = other.type;
				bvq = other.bvq;
				R = other.R;
				G = other.G;
				U = other.U;
				W = other.W;
				context = other.context;
			}
		}
		
		/// <summary>
		/// Provider for copied pages. Values written for an element go to an override map created
		/// on the first write. Reads return a stored non-null override; otherwise they translate
		/// the element to its counterpart and ask the wrapped provider.
		/// </summary>
		internal sealed class Ofp:Kg, cH
		{
			private sz overrides;
			private readonly Kg fallback;
			private readonly KsK context;
			
			/// <summary>
			/// Wrapping an Ofp reuses that wrapper's fallback, so the chain stays one level deep.
			/// The wrapped Ofp's overrides are not carried over.
			/// </summary>
			internal Ofp(Ksc owner, Kg provider)
			{
				context = owner.context;
				if (provider is Ksc.Ofp)
				{
					fallback = ((Ksc.Ofp) provider).fallback;
				}
				else
				{
					fallback = provider;
					overrides = null;
				}
			}
			
			/// <summary>
			/// Returns only the override for key, or null; rJ uses this to copy values set on one
			/// copy to another.
			/// </summary>
			internal object F(object key)
			{
				if (overrides == null)
				{
					return null;
				}
				
				return overrides.D(key);
			}

			public void i(object key, bool value)
			{
				if (overrides == null)
				{
					overrides = cJ.S();
				}

				overrides.i(key, value);
			}

			public void T(object key, int value)
			{
				if (overrides == null)
				{
					overrides = cJ.S();
				}

				overrides.T(key, value);
			}

			public void k(object key, double value)
			{
				if (overrides == null)
				{
					overrides = cJ.S();
				}

				overrides.k(key, value);
			}

			public void V(object key, object value)
			{
				if (overrides == null)
				{
					overrides = cJ.S();
				}

				overrides.V(key, value);
			}

			public object D(object key)
			{
				if (HasOverride(key))
				{
					return overrides.D(key);
				}
				return fallback.D(Translate(key));
			}

			private bool HasOverride(object key)
			{
				return overrides != null && overrides.D(key) != null;
			}

			protected object ResolveElement(object id)
			{
				object element;
				if ((element = context.K(id)) == null)
				{
					element = context.F(id);
				}
				
				return element;
			}

			protected object GetElementId(object element)
			{
				if (element is sH)
				{
					return context.u((sH) element);
				}
				
				if (element is Kz)
				{
					return context.Ei((Kz) element).G;
				}
				
				return null;
			}

			public int U(object key)
			{
				if (HasOverride(key))
				{
					return overrides.U(key);
				}

				return fallback.U(Translate(key));
			}
			
			public double f(object key)
			{
				if (HasOverride(key))
				{
					return overrides.f(key);
				}

				return fallback.f(Translate(key));
			}
			
			public bool C(object key)
			{
				if (HasOverride(key))
				{
					return overrides.C(key);
				}

				return fallback.C(Translate(key));
			}
			/// <summary>
			/// Maps an element on a page to the element it derives from. It takes the element's id
			/// from the context and replaces it with context.o(id) when that is not null. It then
			/// resolves the id as an edge through K or, failing that, as a node through F. Anything
			/// other than a node or edge yields a null id.
			/// </summary>
			private object Translate(object key)
			{
				object id = GetElementId(key);
				if (context.o(id) != null)
				{
					id = context.o(id);
				}

				return ResolveElement(id);
			}
		}
		
		/// <summary>
		/// Key under which BundleEdges groups edges. Equality and hash read the owner's
		/// edgeBundlingMode on every call, so changing the mode changes how existing keys compare.
		/// </summary>
		private sealed class EdgeKey
		{
			private object edgeType;
			
			private Kz edge;
			private readonly Ksc owner;
			
			public EdgeKey(Ksc owner, Kz edge)
			{
				this.owner = owner;
				this.edge = edge;
				// The type comes from the bvb provider of the edge's graph and stays null when no
				// provider is registered.
				Kg types = edge.y.Hj(Ksc.bvb);
				this.edgeType = types == null ? null : types.D(edge);
			}
			
			public override bool Equals(object other)
			{
				if (this == other)
				{
					return true;
				}
				
				if (other == null || (object) JH.K<object>(this, 28, '/') != (object) lM.Kp.w<object>(other, '>', 125))
				{
					return false;
				}
				
				Ksc.EdgeKey key = (Ksc.EdgeKey) other;
				sH source = key.edge.F;
				sH target = key.edge.j;
				// With bit 2 the endpoints must match in order; otherwise a→b and b→a compare
				// equal.
				if ((owner.edgeBundlingMode & 2) != 0)
				{
					if (source != edge.F || target != edge.j)
					{
						return false;
					}
				}
				else if (!(source == edge.F && target == edge.j) && !(source == edge.j && target == edge.F))
				{
					return false;
				}
				
				// With bit 4 the types must match as Ke.v decides, and two null types count as
				// equal.
				if ((owner.edgeBundlingMode & 4) != 0 && (edgeType != null ? !Ke.v<object, object>(edgeType, key.edgeType, 44, 3) : key.edgeType != null))
				{
					return false;
				}
				
				if ((owner.edgeBundlingMode & 1) != 0 && (edge != null ? !Ke.v<object, object>(edge, key.edge, 18, 61) : key.edge != null))
				{
					return false;
				}
				
				return true;
			}
			
			/// <summary>
			/// Mirrors Equals. With bit 2 the hash takes source then target; otherwise the endpoint
			/// with the smaller X goes first, so both orientations hash alike. Type and edge
			/// contribute only when their bits are set.
			/// </summary>
			public override int GetHashCode()
			{
				int hash;
				if ((owner.edgeBundlingMode & 2) != 0)
				{
					hash = Qf.aO.J<object>(edge.F, 85, 111);
					hash = 31 * hash + Qf.aO.J<object>(edge.j, 726, 748);
				}
				else
				{
					bool sourceFirst = edge.F.X < edge.j.X;
					hash = sourceFirst ? Qf.aO.J<object>(edge.F, 1015, 973) : Qf.aO.J<object>(edge.j, 805, 799);
					hash = 31 * hash + (sourceFirst ? Qf.aO.J<object>(edge.j, 115, 73) : Qf.aO.J<object>(edge.F, 785, 811));
				}
				
				hash = 31 * hash + (edgeType != null && (owner.edgeBundlingMode & 4) != 0 ? Qf.aO.J<object>(edgeType, 940, 918) : 0);
				hash = 31 * hash + (edge != null && (owner.edgeBundlingMode & 1) != 0 ? edge.GetHashCode() : 0);
				return hash;
			}
		}
		
		/// <summary>
		/// Set membership test; L uses it to keep the joined edges out of CalculateBounds.
		/// </summary>
		private sealed class ExcludedElements:cY
		{
			private readonly cX elements;
			public ExcludedElements(cX elements)
			{
				this.elements = elements;
			}
			public override bool C(object item)
			{
				return elements.Contains(item);
			}
		}
		
		/// <summary>
		/// Set membership test that L passes to hh as the selection.
		/// </summary>
		private sealed class SelectedElements:cY
		{
			private readonly cX elements;
			public SelectedElements(cX elements)
			{
				this.elements = elements;
			}
			public override bool C(object item)
			{
				return elements.Contains(item);
			}
		}
		
		/// <summary>
		/// Orders pages largest first, by height when byHeight is set and by width otherwise.
		/// </summary>
		private sealed class PageExtentComparer: System.Collections.IComparer
		{
			private readonly bool byHeight;
			private readonly Ksc owner;
			public PageExtentComparer(Ksc owner, bool byHeight)
			{
				this.owner = owner;
				this.byHeight = byHeight;
			}
			public int Compare(object first, object second)
			{
				sv firstPage = (sv) first;
				sv secondPage = (sv) second;
				if (byHeight)
				{
					return Kd.N(owner.GetHeight(secondPage), owner.GetHeight(firstPage));
				}
				
				return Kd.N(owner.GetWidth(secondPage), owner.GetWidth(firstPage));
			}
		}
		
		/// <summary>
		/// Gives the same ordering as PageExtentComparer.
		/// </summary>
		private sealed class PageSizeComparer: System.Collections.IComparer
		{
			private readonly bool byHeight;
			private readonly Ksc owner;
			public PageSizeComparer(Ksc owner, bool byHeight)
			{
				this.owner = owner;
				this.byHeight = byHeight;
			}
			public int Compare(object first, object second)
			{
				sv firstPage = (sv) first;
				sv secondPage = (sv) second;
				if (byHeight)
				{
					return Kd.N(owner.GetHeight(secondPage), owner.GetHeight(firstPage));
				}
				
				return Kd.N(owner.GetWidth(secondPage), owner.GetWidth(firstPage));
			}
		}
		
		private sealed class ContainedElements:cY
		{
			private readonly cX elements;
			public ContainedElements(cX elements)
			{
				this.elements = elements;
			}
			public override bool C(object item)
			{
				return elements.Contains(item);
			}
		}
		
		/// <summary>
		/// True for the given node and for anything marked reports as true; with marked null, only
		/// the node qualifies.
		/// </summary>
		private sealed class NodeOrMarked:cY
		{
			private readonly sH node;
			private readonly Kg marked;
			public NodeOrMarked(sH node, Kg marked)
			{
				this.node = node;
				this.marked = marked;
			}
			public override bool C(object item)
			{
				if (item == node || (marked != null && marked.C(item)))
				{
					return true;
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Maps the given node to itself, and anything else through mapping, or to itself when
		/// mapping is null.
		/// </summary>
		private sealed class NodeMapping:cY
		{
			private readonly sH node;
			private readonly Kg mapping;
			public NodeMapping(sH node, Kg mapping)
			{
				this.node = node;
				this.mapping = mapping;
			}
			public override object D(object item)
			{
				if (item == node)
				{
					return node;
				}
				
				if (mapping == null)
				{
					return item;
				}
				
				return mapping.D(item);
			}
		}
		
		/// <summary>
		/// Maps the given node to null. Anything else goes through mapping, falling back to the
		/// given node when mapping is null or yields null.
		/// </summary>
		private sealed class FallbackNodeMapping:cY
		{
			private readonly sH node;
			private readonly Kg mapping;
			public FallbackNodeMapping(sH node, Kg mapping)
			{
				this.node = node;
				this.mapping = mapping;
			}
			public override object D(object item)
			{
				if (item == node)
				{
					return null;
				}
				
				if (mapping == null)
				{
					return node;
				}
				
				object mapped = mapping.D(item);
				if (mapped == null)
				{
					return node;
				}
				
				return mapped;
			}
		}
		
		/// <summary>
		/// A set of cluster-graph nodes, each standing for a page through graphOf. The members are
		/// kept both as a list for order and as a set for lookup.
		/// </summary>
		private sealed class NodeCluster
		{
			private readonly Kg graphOf;
			private readonly cX nodeSet;
			private readonly Ksc owner;
			private readonly ss nodes;
			
			internal NodeCluster(Ksc owner, Kz edge, Kg graphOf)
			{
				this.owner = owner;
				this.graphOf = graphOf;
				nodes = new ss(edge.F);
				nodes.Add(edge.j);
				nodeSet = new cX((sr) nodes);
			}
			
			internal NodeCluster(Ksc owner, ss nodes, cX nodeSet, Kg graphOf)
			{
				this.owner = owner;
				this.graphOf = graphOf;
				this.nodes = nodes;
				this.nodeSet = nodeSet;
			}

			internal bool Contains(sH node)
			{
				return nodeSet.Contains(node);
			}

			internal su GetGraphs()
			{
				su graphs = new su();
				sc cursor = nodes.F();
				while (cursor.W)
				{
					graphs.Add(graphOf.D(cursor.I));
					cursor.V();
				}
				
				return graphs;
			}
			
			internal ss GetNodes()
			{
				return nodes;
			}
			
			/// <summary>
			/// Only outgoing edges are scanned, so each edge between two members is counted once.
			/// </summary>
			private se GetInnerEdges()
			{
				se edges = new se();
				sc cursor = nodes.F();
				while (cursor.W)
				{
					sH node = cursor.I;
					sK outgoing = node.JJ();
					while (outgoing.W)
					{
						Kz edge = outgoing.D;
						if (nodeSet.Contains(edge.j))
						{
							edges.Add(edge);
						}
						
						outgoing.V();
					}
					
					cursor.V();
				}
				
				return edges;
			}
			
			/// <summary>
			/// Sum of the member weights minus twice each inner edge's weight. Members weighing 10
			/// and 8 joined by an edge of weight 3 give 18 - 6 = 12.
			/// </summary>
			internal int GetWeight(si nodeWeights, sp edgeWeights)
			{
				int weight = 0;
				sc cursor = nodes.F();
				while (cursor.W)
				{
					weight += nodeWeights.U(cursor.I);
					cursor.V();
				}
				
				se edges = GetInnerEdges();
				sK edgeCursor = edges.d();
				while (edgeCursor.W)
				{
					weight -= 2 * edgeWeights.U(edgeCursor.D);
					edgeCursor.V();
				}
				
				return weight;
			}
		}
		
		/// <summary>
		/// Groups pages on a cluster graph with one node per page. Edges join pages that have
		/// connections or shared groups, and are queued by 200 minus a score. NextCluster picks
		/// members, Contract replaces them with a single node for the merged page and recomputes
		/// its edges, and RemoveOversized drops pages that are already full.
		/// </summary>
		private sealed class ClusterBuilder
		{
			private readonly Ksr edgeQueue;

			private readonly zaldaNia.jalsaTro.Algorithms.Graph clusterGraph;

			private readonly bool checkPageFill;

			private readonly int maxClusterSize;

			private si graphOf;

			private si weightOf;

			private Ksr nodeQueue;

			private sH current;

			private sp edgeWeight;

			private readonly Ksc owner;

			internal ClusterBuilder(Ksc owner, KY pageList, bool checkPageFill, int maxClusterSize)
			{
				this.owner = owner;
				sp priorities = cJ.g();
				// edgeQueue is sized by the square of pageList.W.
				edgeQueue = new Ksr(pageList.W * pageList.W, priorities, priorities);
				this.checkPageFill = checkPageFill;
				clusterGraph = BuildClusterGraph(pageList);
				this.maxClusterSize = maxClusterSize;
				// With seedByDegree each node is queued by its A value, and current starts at the
				// node taken first from that queue.
				if (owner.seedByDegree)
				{
					si degrees = cJ.h();
					nodeQueue = new Ksr(clusterGraph.l, degrees, degrees);
					sc nodes = clusterGraph.S();
					while (nodes.W)
					{
						sH node = nodes.I;
						nodeQueue.g(node, node.A);
						nodes.V();
					}
					
					current = (sH) nodeQueue.J();
				}
			}
			
			public int MaxClusterSize()
			{
				return maxClusterSize;
			}
			
			/// <summary>
			/// Weights one node per page by Lo. For each page pair, the count comes from owner.Lb
			/// of the first page, and an edge is made only when that count or the group penalty is
			/// positive. The score is I(count, size, 100) plus the penalty, and 200 minus it is
			/// queued. With 3 connections and weights 6 and 6, I's inner value is 600 / 12 = 50.
			/// </summary>
			private zaldaNia.jalsaTro.Algorithms.Graph BuildClusterGraph(KY pageList)
			{
				zaldaNia.jalsaTro.Algorithms.Graph result = new zaldaNia.jalsaTro.Algorithms.Graph();
				graphOf = cJ.h();
				weightOf = cJ.h();
				KB pageCursor = pageList.h();
				while (pageCursor.W)
				{
					sv page = (sv) pageCursor.l;
					sH node = result.q();
					graphOf.V(node, page);
					weightOf.T(node, owner.Lo(page));
					pageCursor.V();
				}
				
				sH[] nodes = result.r();
				edgeWeight = cJ.g();
				for (int first = 0; first < nodes.Length - 1; first++)
				{
					zaldaNia.jalsaTro.Algorithms.Graph firstGraph = (zaldaNia.jalsaTro.Algorithms.Graph) graphOf.D(nodes[first]);
					cK connections = owner.Lb(firstGraph);
					for (int second = first + 1; second < nodes.Length; second++)
					{
						zaldaNia.jalsaTro.Algorithms.Graph secondGraph = (zaldaNia.jalsaTro.Algorithms.Graph) graphOf.D(nodes[second]);
						int connectionCount = 0;
						if (connections.HR(secondGraph))
						{
							connectionCount = sf.v((System.IConvertible) connections.HG(secondGraph));
						}
						
						int penalty = owner.GroupOverlapPenalty(firstGraph, secondGraph, 100);
						if (connectionCount > 0 || penalty > 0)
						{
							Kz edge = result.c(nodes[first], nodes[second]);
							edgeWeight.T(edge, connectionCount);
							int size = weightOf.U(edge.F) + weightOf.U(edge.j);
							int score = Ksc.I(connectionCount, size, 100) + penalty;
							UpdateWeight(edge, 200 - score);
						}
					}
				}
				
				return result;
			}
			
			/// <summary>
			/// For each member page, removes it from the cluster graph when checkPageFill is set
			/// and LJ reports it full. Otherwise, if the node is still in the node queue, its
			/// priority is refreshed to its A value.
			/// </summary>
			public void RemoveOversized(Ksc.NodeCluster cluster)
			{
				sc nodes = cluster.GetNodes().F();
				while (nodes.W)
				{
					sH node = nodes.I;
					sv page = (sv) graphOf.D(node);
					if (checkPageFill && owner.LJ(page))
					{
						RemoveNode(node);
					}
					else if (nodeQueue.I(node))
					{
						nodeQueue.q(node, node.A);
					}
					
					nodes.V();
				}
			}
			
			/// <summary>
			/// Inserts the edge into edgeQueue, or changes its weight when the edge is already
			/// there.
			/// </summary>
			public void UpdateWeight(Kz edge, int weight)
			{
				if (edgeQueue.I(edge))
				{
					edgeQueue.q(edge, weight);
				}
				else
				{
					edgeQueue.g(edge, weight);
				}
			}
			
			/// <summary>
			/// Returns null when clusterGraph.M is 0. Without seedByDegree, the cluster is the two
			/// ends of the edge taken from edgeQueue. With it, current first skips past nodes that
			/// are gone or have an A of 0, deleting them. The cluster then grows breadth-first,
			/// following edges by weight, largest first, until it reaches maxClusterSize or no node
			/// is left to expand.
			/// </summary>
			public Ksc.NodeCluster NextCluster()
			{
				if (clusterGraph.M == 0)
				{
					return null;
				}
				
				if (!owner.seedByDegree)
				{
					Kz edge = (Kz) edgeQueue.J();
					return new Ksc.NodeCluster(owner, edge, (Kg) graphOf);
				}
				
				while (!clusterGraph.Hn(current) || current.A == 0)
				{
					if (nodeQueue.I(current))
					{
						clusterGraph.q(current);
						nodeQueue.y(current);
					}
					
					current = (sH) nodeQueue.J();
				}
				
				ss members = new ss();
				cX memberSet = new cX();
				members.Add(current);
				memberSet.Add(current);
				int size = 1;
				ss queue = new ss();
				while (size < maxClusterSize)
				{
					se edges = SortedEdges(current);
					for (sK cursor = edges.d(); cursor.W && size < maxClusterSize; cursor.V())
					{
						Kz edge = cursor.D;
						// Each edge used to add a member leaves edgeQueue and is passed to
						// clusterGraph.g.
						if (!memberSet.Contains(edge.F))
						{
							size++;
							members.Add(edge.F);
							memberSet.Add(edge.F);
							queue.Add(edge.F);
							edgeQueue.y(edge);
							clusterGraph.g(edge);
						}
						else if (!memberSet.Contains(edge.j))
						{
							size++;
							members.Add(edge.j);
							memberSet.Add(edge.j);
							queue.Add(edge.j);
							edgeQueue.y(edge);
							clusterGraph.g(edge);
						}
					}
					
					if (size >= maxClusterSize || queue.h)
					{
						break;
					}
					
					current = queue.g();
				}
				
				return new Ksc.NodeCluster(owner, members, memberSet, (Kg) graphOf);
			}
			
			private se SortedEdges(sH node)
			{
				se edges = new se(node.K());
				edges.V(new Ksc.ClusterBuilder.EdgeWeightComparer(this));
				return edges;
			}
			
			/// <summary>
			/// Adds a node for the merged page, weighted by GetWeight, and reattaches the members'
			/// outside edges to it. If the node already reaches that outside page, the counts are
			/// added on the existing edge and its priority is recomputed. Otherwise the edge is
			/// moved to run from the outside node to the new node with a fresh priority. Members
			/// are then removed, and growth continues from the new node.
			/// </summary>
			public sH Contract(Ksc.NodeCluster cluster, sv page)
			{
				sH node = clusterGraph.q();
				graphOf.V(node, page);
				int weight = cluster.GetWeight(weightOf, edgeWeight);
				weightOf.T(node, weight);
				sc members = cluster.GetNodes().F();
				while (members.W)
				{
					sH member = members.I;
					// A snapshot of the edges, since edges are moved off member during the loop.
					se edges = new se(member.K());
					sK cursor = edges.d();
					while (cursor.W)
					{
						Kz edge = cursor.D;
						sH opposite = edge.g(member);
						if (cluster.Contains(opposite))
						{
							cursor.V();
							continue;
						}
						
						zaldaNia.jalsaTro.Algorithms.Graph oppositeGraph = (zaldaNia.jalsaTro.Algorithms.Graph) graphOf.D(opposite);
						Kz existing = node.r(opposite);
						int size = weightOf.U(opposite) + weight;
						if (existing != null)
						{
							int count = edgeWeight.U(edge) + edgeWeight.U(existing);
							edgeWeight.T(existing, count);
							int score = Ksc.I(count, size, 100) + owner.GroupOverlapPenalty(page, oppositeGraph, 100);
							UpdateWeight(existing, 200 - score);
						}
						else
						{
							int score = Ksc.I(edgeWeight.U(edge), size, 100) + owner.GroupOverlapPenalty(page, oppositeGraph, 100);
							UpdateWeight(edge, 200 - score);
							clusterGraph.p(edge, opposite, node);
						}
						
						cursor.V();
					}
					
					RemoveNode(member);
					members.V();
				}
				
				current = node;
				return node;
			}
			
			/// <summary>
			/// Removes the node's edges from edgeQueue, removes the node from the node queue when
			/// seeding by degree, and then deletes it from the cluster graph.
			/// </summary>
			private void RemoveNode(sH node)
			{
				sK edges = node.K();
				while (edges.W)
				{
					edgeQueue.y(edges.D);
					edges.V();
				}
				
				if (owner.seedByDegree && nodeQueue.I(node))
				{
					nodeQueue.y(node);
				}
				
				clusterGraph.q(node);
			}
			/// <summary>
			/// Orders edges by their edgeQueue value, largest first.
			/// </summary>
			private sealed class EdgeWeightComparer:System.Collections.IComparer
			{
				private readonly Ksc.ClusterBuilder builder;
				public EdgeWeightComparer(Ksc.ClusterBuilder builder)
				{
					this.builder = builder;
				}
				public int Compare(object first, object second)
				{
					int firstWeight = builder.edgeQueue.v(first);
					int secondWeight = builder.edgeQueue.v(second);
					return Kd.y(secondWeight, firstWeight);
				}
			}
		}
		
		private sealed class MarkedElements:cY
		{
			private readonly cX elements;
			public MarkedElements(cX elements)
			{
				this.elements = elements;
			}
			public override bool C(object item)
			{
				return elements.Contains(item);
			}
		}
		
		/// <summary>
		/// Returns each item unchanged; AddGroupNodes registers it under HQ.F.
		/// </summary>
		private sealed class IdentityMapping:cY
		{
			public override object D(object item)
			{
				return item;
			}
		}
		
		/// <summary>
		/// Returns each item unchanged; CopyGrouping registers it under HQ.F.
		/// </summary>
		private sealed class IdentityProvider:cY
		{
			public override object D(object item)
			{
				return item;
			}
		}
		
		/// <summary>
		/// Copier hook that keeps page records in step with copies. Each copied node, edge, label
		/// and bend gets a record built from the original's record. Node and edge copies optionally
		/// get their ids registered and receive the original's overrides through rJ. After a graph
		/// copy, every non-preservable source provider is wrapped in an Ofp on the target.
		/// </summary>
		private sealed class PageCopyFactory:gv
		{
			private bool registerIds;
			private cX filter;
			private readonly Ksc owner;
			
			public PageCopyFactory(Ksc owner, bool registerIds):this(owner, registerIds, null)
			{
			}
			
			public PageCopyFactory(Ksc owner, bool registerIds, cX filter)
			{
				this.owner = owner;
				this.registerIds = registerIds;
				this.filter = filter;
			}
			
			public override sH E(zaldaNia.jalsaTro.Algorithms.Graph target, sH original)
			{
				sH copy = base.E(target, original);
				// After this step the set holds both the original and its copy, so callers can
				// follow filtered nodes into the copy.
				if (filter != null && filter.Contains(original))
				{
					filter.Add(copy);
				}
				
				Ksn data = owner.context.EV(original);
				owner.context.Xk(copy, new Ksc.Off(copy, data));
				if (registerIds)
				{
					owner.context.Xi(copy, data.h);
				}
				
				Ksc.rJ(original, copy);
				return copy;
			}
			
			protected override Hd Es(Hd original)
			{
				Hd copy = base.Es(original);
				Ksi data = owner.context.Eb(original);
				owner.context.Xk(copy, new Ksc.OfO(copy, data));
				return copy;
			}
			
			protected override np El(np original)
			{
				np copy = base.El(original);
				KsX data = owner.context.EE(original);
				owner.context.Xk(copy, new Ksc.OfJ(copy, data));
				return copy;
			}
			
			public override Kz X(zaldaNia.jalsaTro.Algorithms.Graph target, sH source, sH sink, Kz original)
			{
				Kz copy = base.X(target, source, sink, original);
				Ksf data = owner.context.Ei(original);
				owner.context.Xk(copy, new Ksc.Ofq(copy, data));
				if (registerIds)
				{
					owner.context.Xi(copy, data.G);
				}
				
				Ksc.rJ(original, copy);
				return copy;
			}
			
			/// <summary>
			/// Runs the base copy first and then installs the wrappers, whose fallback values are
			/// read from the source's providers.
			/// </summary>
			public override void b(zaldaNia.jalsaTro.Algorithms.Graph source, zaldaNia.jalsaTro.Algorithms.Graph target)
			{
				base.b(source, target);
				object[] keys = source.x;
				int index = 0;
				while (index < keys.Length)
				{
					if (!Ksc.PreservableKeys.Contains(keys[index]))
					{
						Kg provider = source.Hj(keys[index]);
						target.S(keys[index], new Ksc.Ofp(owner, provider));
					}
					
					index++;
				}
			}
		}
	}
}
