using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;
using zaldaNia.Layout.Multipage;
using zaldaNia.Layout.Partial;
using static Algorithms.Tests.HierarchicLayoutTests;

namespace Algorithms.Tests
{

	/// <summary>
	/// Multi-page, partial and fix-group layouts run on an IGraph through
	/// LayoutGraphAdapter.ApplyLayout, behind the licence check.
	/// </summary>
	[Collection("Licence")]
	public class PartialMultiPageLayoutTests : IDisposable
	{
		public PartialMultiPageLayoutTests()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
		}

		public void Dispose()
		{
			LicenseChecker.Result = null;
		}

		private static bool Overlap(INode a, INode b, double gap = 0)
		{
			RectD r = a.Layout.ToRectD(), s = b.Layout.ToRectD();
			return r.X < s.X + s.Width + gap && s.X < r.X + r.Width + gap && r.Y < s.Y + s.Height + gap && s.Y < r.Y + r.Height + gap;
		}

		private sealed class Callback : ILayoutCallback
		{
			public MultiPageLayoutResult Result;
			public void LayoutDone(MultiPageLayoutResult result) { Result = result; }
		}

		/// <summary>Multi-page data whose ids are the IGraph's own items.</summary>
		private static MultiPageLayoutData IdData()
		{
			var data = new MultiPageLayoutData();
			data.NodeIds.Delegate = n => n;
			data.EdgeIds.Delegate = e => e;
			data.NodeLabelIds.Delegate = l => l;
			data.EdgeLabelIds.Delegate = l => l;
			return data;
		}

		private static MultiPageLayoutResult RunMultiPage(IGraph graph, MultiPageLayoutData data)
		{
			var callback = new Callback();
			var layout = new MultiPageLayout(new HierarchicLayout())
			{
				MaximumPageSize = new zaldaNia.Algorithms.Geometry.YDimension(400, 400),
				LayoutCallback = callback,
			};
			LayoutGraphAdapter.ApplyLayout(graph, layout, data);
			return callback.Result;
		}

		private static IEnumerable<(Node Node, INodeInfo Info)> Nodes(MultiPageLayoutResult result, int page)
		{
			LayoutGraph g = result.GetPage(page);
			for (INodeCursor nc = g.GetNodeCursor(); nc.Ok; nc.Next())
			{
				yield return (nc.Node, result.GetNodeInfo(nc.Node));
			}
		}

		[Fact]
		public void MultiPageLayoutSplitsAChainIntoPagesJoinedByConnectors()
		{
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 10).Select(i => graph.CreateNode(new RectD(0, 0, 150, 150))).ToArray();
			for (int i = 0; i + 1 < n.Length; i++) graph.CreateEdge(n[i], n[i + 1]);
			var before = n.Select(x => x.Layout.ToRectD()).ToArray();

			MultiPageLayoutResult result = RunMultiPage(graph, IdData());

			Assert.NotNull(result);
			Assert.True(result.PageCount() > 1);
			var normal = new List<object>();
			for (int p = 0; p < result.PageCount(); p++)
			{
				var nodes = Nodes(result, p).ToList();
				Assert.All(nodes, x => Assert.Equal(p, x.Info.PageNo));
				normal.AddRange(nodes.Where(x => x.Info.Type == NodeType.Normal).Select(x => x.Info.Id));
				// every page is cut from the chain, so each one holds a connector for its cut edges
				Assert.Contains(nodes, x => x.Info.Type == NodeType.Connector);
				// a page's drawing fits into the maximum page size
				var box = LayoutGraphUtilities.GetBoundingBox(result.GetPage(p), result.GetPage(p).GetNodeCursor(), result.GetPage(p).GetEdgeCursor());
				Assert.True(box.Width <= 400 + 1e-6 && box.Height <= 400 + 1e-6, box.ToString());
			}
			// each node of the IGraph lies on exactly one page, named by its own id
			Assert.Equal(n.Cast<object>().OrderBy(x => Array.IndexOf(n, x)), normal.OrderBy(x => Array.IndexOf(n, x)));
			var pageOf = Enumerable.Range(0, result.PageCount()).SelectMany(p => Nodes(result, p)
				.Where(x => x.Info.Type == NodeType.Normal).Select(x => (Node: (INode) x.Info.Id, Page: p))).ToDictionary(x => x.Node, x => x.Page);
			// connectors come in pairs on two pages; each stands for the cut edge's end on the other page
			int connectors = 0;
			for (int p = 0; p < result.PageCount(); p++)
			{
				foreach (var c in Nodes(result, p).Where(x => x.Info.Type == NodeType.Connector))
				{
					connectors++;
					INodeInfo partner = result.GetNodeInfo(c.Info.ReferencingNode);
					Assert.Equal(NodeType.Connector, partner.Type);
					Assert.NotEqual(p, partner.PageNo);
					Assert.Same(c.Node, partner.ReferencingNode);
					var represented = (INode) result.GetNodeInfo(c.Info.RepresentedNode).Id;
					Assert.Equal(partner.PageNo, pageOf[represented]);
					Assert.Contains(graph.EdgesAt(represented, AdjacencyTypes.All), e => pageOf[(INode) e.Opposite(represented)] == p);
				}
			}
			// a cut chain of k pages has k - 1 cut edges, each with a connector at both ends
			Assert.Equal(2 * (result.PageCount() - 1), connectors);
			// the IGraph itself is left as it was: the pages are separate graphs
			Assert.Equal(before, n.Select(x => x.Layout.ToRectD()).ToArray());
		}

		[Fact]
		public void PartialLayoutPlacesANewNodeWithoutMovingTheFixedOnes()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 40, 40));
			INode b = graph.CreateNode(new RectD(200, 0, 40, 40));
			INode c = graph.CreateNode(new RectD(100, 150, 40, 40));
			graph.CreateEdge(a, b);
			graph.CreateEdge(b, c);
			INode added = graph.CreateNode(new RectD(10, 10, 40, 40));
			graph.CreateEdge(added, c);
			var fixedBefore = new[] { a, b, c }.Select(x => x.Layout.ToRectD()).ToArray();

			var data = new PartialLayoutData();
			data.AffectedNodes.Items.Add(added);
			LayoutGraphAdapter.ApplyLayout(graph, new PartialLayout(), data);

			Assert.Equal(fixedBefore, new[] { a, b, c }.Select(x => x.Layout.ToRectD()).ToArray());
			Assert.Equal((40.0, 40.0), (added.Layout.Width, added.Layout.Height));
			// the new node keeps the minimum node distance (15) to every fixed node
			Assert.All(new[] { a, b, c }, x => Assert.False(Overlap(added, x, 15 - 1e-6), x.Layout.ToRectD() + " / " + added.Layout.ToRectD()));
			// placed at the barycenter of its fixed neighbour c, away from where it was drawn at a
			PointD center = added.Layout.GetCenter();
			Assert.True((center - c.Layout.GetCenter()).VectorLength < (center - a.Layout.GetCenter()).VectorLength);
		}

		[Fact]
		public void PartialLayoutReusedOnAGraphOfOnlyAffectedNodesKeepsItsFirstNodeInPlace()
		{
			var layout = new PartialLayout();
			var first = new DefaultGraph();
			INode a = first.CreateNode(new RectD(0, 0, 40, 40));
			INode added = first.CreateNode(new RectD(10, 10, 40, 40));
			first.CreateEdge(a, added);
			var data = new PartialLayoutData();
			data.AffectedNodes.Items.Add(added);
			LayoutGraphAdapter.ApplyLayout(first, layout, data);

			// every node of the second graph is affected, so its first node is the anchor
			var second = new DefaultGraph();
			INode b = second.CreateNode(new RectD(300, 300, 40, 40));
			INode c = second.CreateNode(new RectD(310, 310, 40, 40));
			second.CreateEdge(b, c);
			var secondData = new PartialLayoutData();
			secondData.AffectedNodes.Items.Add(b);
			secondData.AffectedNodes.Items.Add(c);
			LayoutGraphAdapter.ApplyLayout(second, layout, secondData);

			Assert.Equal(new PointD(320, 320), b.Layout.GetCenter());
		}

		[Fact]
		public void PartialLayoutFromSketchKeepsNewNodesWhereDrawnAndRoutesOrthogonally()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 40, 40));
			INode c = graph.CreateNode(new RectD(400, 300, 40, 40));
			graph.CreateEdge(a, c);
			INode added = graph.CreateNode(new RectD(-300, 500, 40, 40));
			IEdge edge = graph.CreateEdge(added, c);

			var data = new PartialLayoutData();
			data.AffectedNodes.Items.Add(added);
			var layout = new PartialLayout { SubgraphPlacement = SubgraphPlacement.FromSketch, EdgeRoutingStrategy = EdgeRoutingStrategy.Orthogonal };
			LayoutGraphAdapter.ApplyLayout(graph, layout, data);

			Assert.Equal(new RectD(-300, 500, 40, 40), added.Layout.ToRectD());
			Assert.Equal(new RectD(400, 300, 40, 40), c.Layout.ToRectD());
			Assert.True(Path(edge).Count > 2);
			AssertOrthogonal(edge);
		}

		[Fact]
		public void FixGroupLayoutStageKeepsAFixedGroupsContentAsItWas()
		{
			var graph = new DefaultGraph();
			INode group = graph.CreateGroupNode(null, new RectD(0, 0, 200, 200));
			INode k1 = graph.CreateNode(group, new RectD(20, 20, 30, 30));
			INode k2 = graph.CreateNode(group, new RectD(120, 130, 30, 30));
			INode top = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode other = graph.CreateNode(new RectD(5, 5, 30, 30));
			IEdge into = graph.CreateEdge(top, k1);
			graph.CreateEdge(top, other);

			var data = new FixGroupLayoutData();
			data.FixedGroupNodes.Items.Add(group);
			LayoutGraphAdapter.ApplyLayout(graph, new FixGroupLayoutStage(new HierarchicLayout()), data);

			// the content keeps its offset to the group and to each other
			Assert.Equal(new PointD(20, 20), k1.Layout.GetTopLeft() - group.Layout.GetTopLeft());
			Assert.Equal(new PointD(100, 110), k2.Layout.GetTopLeft() - k1.Layout.GetTopLeft());
			Assert.Equal((200.0, 200.0), (group.Layout.Width, group.Layout.Height));
			// the rest is laid out around the fixed group
			Assert.False(Overlap(group, top));
			Assert.False(Overlap(group, other));
			Assert.False(Overlap(top, other));
			// the edge into the group ends at its own node again, at that node's center (ReRoute)
			Assert.Same(k1, into.TargetPort.Owner);
			Assert.Equal(k1.Layout.GetCenter(), into.TargetPort.GetLocation());
		}

		[Fact]
		public void FixGroupLayoutStageRoutesEdgesIntoAFixedGroupAroundItsContentInAutoStyle()
		{
			var graph = new DefaultGraph();
			INode group = graph.CreateGroupNode(null, new RectD(0, 0, 200, 200));
			INode k1 = graph.CreateNode(group, new RectD(20, 150, 30, 30));
			INode k2 = graph.CreateNode(group, new RectD(10, 60, 60, 40));
			INode top = graph.CreateNode(new RectD(0, 0, 30, 30));
			IEdge into = graph.CreateEdge(top, k1);

			var data = new FixGroupLayoutData();
			data.FixedGroupNodes.Items.Add(group);
			var stage = new FixGroupLayoutStage(new HierarchicLayout()) { InterEdgeRoutingStyle = InterEdgeRoutingStyle.Auto };
			LayoutGraphAdapter.ApplyLayout(graph, stage, data);

			Assert.Equal(new PointD(-10, -90), k2.Layout.GetTopLeft() - k1.Layout.GetTopLeft());
			Assert.Same(k1, into.TargetPort.Owner);
			var path = Path(into);
			Assert.True(k1.Layout.ToRectD().Contains(path[path.Count - 1]) || OnBorder(k1, path[path.Count - 1]), string.Join(" ", path));
			// k2 lies between the group's top and k1, so the routed edge must bend around it
			RectD k2r = k2.Layout.ToRectD();
			for (int i = 0; i + 1 < path.Count; i++)
			{
				Assert.False(SegmentMeets(path[i], path[i + 1], k2r), string.Join(" ", path));
			}
		}

		private static bool OnBorder(INode node, PointD p)
		{
			RectD r = node.Layout.ToRectD();
			return p.X >= r.X - 1e-6 && p.X <= r.X + r.Width + 1e-6 && p.Y >= r.Y - 1e-6 && p.Y <= r.Y + r.Height + 1e-6;
		}

		/// <summary>Whether the segment from p to q meets the rectangle's inside (Liang-Barsky clipping).</summary>
		private static bool SegmentMeets(PointD p, PointD q, RectD r)
		{
			double t0 = 0, t1 = 1, dx = q.X - p.X, dy = q.Y - p.Y;
			double[] pp = { -dx, dx, -dy, dy };
			double[] qq = { p.X - r.X, r.X + r.Width - p.X, p.Y - r.Y, r.Y + r.Height - p.Y };
			for (int i = 0; i < 4; i++)
			{
				if (pp[i] == 0) { if (qq[i] <= 0) return false; continue; }
				double t = qq[i] / pp[i];
				if (pp[i] < 0) t0 = Math.Max(t0, t); else t1 = Math.Min(t1, t);
			}
			return t0 < t1;
		}

		[Fact]
		public void MultiPageLayoutLeavesTheNodeLabelsAConnectorCopies()
		{
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 10).Select(i => graph.CreateNode(new RectD(0, 0, 150, 150))).ToArray();
			foreach (INode x in n) graph.AddLabel(x, "label", new SizeD(40, 12));
			for (int i = 0; i + 1 < n.Length; i++) graph.CreateEdge(n[i], n[i + 1]);

			MultiPageLayoutResult result = RunMultiPage(graph, IdData());

			for (int p = 0; p < result.PageCount(); p++)
			{
				LayoutGraph page = result.GetPage(p);
				foreach (var x in Nodes(result, p).Where(x => x.Info.Type == NodeType.Normal))
				{
					// the connectors copy this label; the original keeps the box of the input label
					PointD center = page.GetNodeLabelLayout(x.Node)[0].BoundingBox.ToRectD().GetCenter();
					Assert.Equal(((INode) x.Info.Id).Labels[0].GetLayout().GetBounds().GetCenter(), center);
				}
			}
		}

			[Fact]
		public void MultiPageLayoutNeedsIdsForLabelsToo()
		{
			var graph = new DefaultGraph();
			graph.CreateEdge(graph.CreateNode(new RectD(0, 0, 30, 30)), graph.CreateNode(new RectD(0, 0, 30, 30)));
			var data = new MultiPageLayoutData();
			data.NodeIds.Delegate = n => n;
			data.EdgeIds.Delegate = e => e;

			var e = Assert.Throws<ArgumentException>(() => RunMultiPage(graph, data));
			Assert.Contains("NODE_LABEL_ID_DPKEY", e.Message);
		}

		[Fact]
		public void MultiPageLayoutResultPagesStillReadTheInputGraphsOwnData()
		{
			// a data provider of the input graph is handed on to the pages and read after the layout
			var graph = new DefaultLayoutGraph();
			Node[] n = Enumerable.Range(0, 10).Select(i => graph.CreateNode()).ToArray();
			foreach (Node x in n) graph.SetSize(x, 150, 150);
			for (int i = 0; i + 1 < n.Length; i++) graph.CreateEdge(n[i], n[i + 1]);
			graph.AddDataProvider(MultiPageLayout.NodeIdDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateNodeDataProvider(n.Cast<object>().ToArray()));
			graph.AddDataProvider(MultiPageLayout.EdgeIdDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateEdgeDataProvider(graph.GetEdgeArray().Cast<object>().ToArray()));
			graph.AddDataProvider(MultiPageLayout.NodeLabelIdDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(null));
			graph.AddDataProvider(MultiPageLayout.EdgeLabelIdDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(null));
			graph.AddDataProvider("weight", zaldaNia.Algorithms.Util.DataProviders.CreateNodeDataProvider(n.Select((x, i) => (object) ("w" + i)).ToArray()));
			var callback = new Callback();
			new MultiPageLayout(new HierarchicLayout())
			{
				MaximumPageSize = new zaldaNia.Algorithms.Geometry.YDimension(400, 400),
				LayoutCallback = callback,
			}.ApplyLayout(graph);

			MultiPageLayoutResult result = callback.Result;
			Assert.True(result.PageCount() > 1);
			var normal = Nodes(result, 0).First(x => x.Info.Type == NodeType.Normal);
			Assert.Equal("w" + Array.IndexOf(n, normal.Info.Id), result.GetPage(0).GetDataProvider("weight").Get(normal.Node));
		}

		[Fact]
		public void MultiPageLayoutKeepsASmallGraphOnOnePageWithoutConnectors()
		{
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 3).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
			graph.CreateEdge(n[0], n[1]);
			graph.CreateEdge(n[1], n[2]);

			MultiPageLayoutResult result = RunMultiPage(graph, IdData());

			Assert.Equal(1, result.PageCount());
			Assert.All(Nodes(result, 0), x => Assert.Equal(NodeType.Normal, x.Info.Type));
			Assert.Equal(3, Nodes(result, 0).Count());
		}

		[Fact]
		public void PartialLayoutWithoutAffectedItemsLaysOutTheWholeGraphWithItsCore()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 40, 40));
			INode b = graph.CreateNode(new RectD(5, 5, 40, 40));
			graph.CreateEdge(a, b);

			LayoutGraphAdapter.ApplyLayout(graph, new PartialLayout(new HierarchicLayout()), new PartialLayoutData());

			// the hierarchic core puts the target below the source
			Assert.False(Overlap(a, b));
			Assert.True(b.Layout.Y >= a.Layout.Y + a.Layout.Height);
		}

		[Fact]
		public void FixGroupLayoutStageLetsTheCoreArrangeGroupsThatAreNotFixed()
		{
			var graph = new DefaultGraph();
			INode group = graph.CreateGroupNode(null, new RectD(0, 0, 200, 200));
			INode k1 = graph.CreateNode(group, new RectD(20, 20, 30, 30));
			INode k2 = graph.CreateNode(group, new RectD(120, 130, 30, 30));
			graph.CreateEdge(k2, k1);

			var data = new FixGroupLayoutData();
			data.FixedGroupNodes.Items.Clear();
			LayoutGraphAdapter.ApplyLayout(graph, new FixGroupLayoutStage(new HierarchicLayout()), data);

			// the hierarchic core now puts k1 below k2 inside the group
			Assert.True(k1.Layout.Y >= k2.Layout.Y + k2.Layout.Height);
			Assert.True(group.Layout.ToRectD().Contains(k1.Layout.GetCenter()));
			Assert.True(group.Layout.ToRectD().Contains(k2.Layout.GetCenter()));
		}
			[Fact]
		public void MultiPageLayoutWithStrictClusterSeparationKeepsClustersOnTheirOwnPages()
		{
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 6).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
			for (int i = 0; i + 1 < n.Length; i++) graph.CreateEdge(n[i], n[i + 1]);
			MultiPageLayoutData data = IdData();
			// clusters {0, 2, 4} and {1, 3, 5}: the small graph would fit on one page
			data.NodeClusterIds.Delegate = x => Array.IndexOf(n, x) % 2;

			var callback = new Callback();
			var layout = new MultiPageLayout(new HierarchicLayout())
			{
				MaximumPageSize = new zaldaNia.Algorithms.Geometry.YDimension(400, 400),
				LayoutCallback = callback,
				StrictClusterSeparation = true,
			};
			LayoutGraphAdapter.ApplyLayout(graph, layout, data);
			MultiPageLayoutResult result = callback.Result;

			Assert.True(result.PageCount() >= 2);
			for (int p = 0; p < result.PageCount(); p++)
			{
				var clusters = Nodes(result, p).Where(x => x.Info.Type == NodeType.Normal).Select(x => Array.IndexOf(n, x.Info.Id) % 2).Distinct();
				Assert.Single(clusters);
			}
		}
			[Fact]
		public void PartialLayoutWithOnlyAffectedEdgesReroutesThemAndMovesNoNode()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 40, 40));
			INode b = graph.CreateNode(new RectD(300, 200, 40, 40));
			INode c = graph.CreateNode(new RectD(0, 200, 40, 40));
			IEdge edge = graph.CreateEdge(a, b);
			IEdge kept = graph.CreateEdge(a, c);
			graph.AddBend(kept, new PointD(-50, 100), 0);

			var data = new PartialLayoutData();
			data.AffectedEdges.Items.Add(edge);
			LayoutGraphAdapter.ApplyLayout(graph, new PartialLayout { EdgeRoutingStrategy = EdgeRoutingStrategy.Orthogonal }, data);

			Assert.Equal(new[] { new RectD(0, 0, 40, 40), new RectD(300, 200, 40, 40), new RectD(0, 200, 40, 40) },
				new[] { a, b, c }.Select(x => x.Layout.ToRectD()).ToArray());
			Assert.Equal(new[] { new PointD(-50, 100) }, kept.Bends.Select(x => new PointD(x.Location.X, x.Location.Y)).ToArray());
			Assert.NotEmpty(edge.Bends);
			AssertOrthogonal(edge);
		}
			[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void MultiPageLayoutDrawsAHubOnOtherPagesAsProxiesReferringToIt(bool proxyReferences)
		{
			var graph = new DefaultGraph();
			INode hub = graph.CreateNode(new RectD(0, 0, 60, 60));
			foreach (var leaf in Enumerable.Range(0, 10).Select(i => graph.CreateNode(new RectD(0, 0, 120, 120))))
				graph.CreateEdge(hub, leaf);

			var callback = new Callback();
			var layout = new MultiPageLayout(new HierarchicLayout())
			{
				MaximumPageSize = new zaldaNia.Algorithms.Geometry.YDimension(400, 400),
				LayoutCallback = callback,
				CreateProxyReferenceNodes = proxyReferences,
			};
			LayoutGraphAdapter.ApplyLayout(graph, layout, IdData());
			MultiPageLayoutResult result = callback.Result;

			var all = Enumerable.Range(0, result.PageCount()).SelectMany(p => Nodes(result, p)).ToList();
			var original = Assert.Single(all, x => x.Info.Type == NodeType.Normal && x.Info.Id == (object) hub);
			var proxies = all.Where(x => x.Info.Type == NodeType.Proxy).ToList();
			Assert.NotEmpty(proxies);
			foreach (var proxy in proxies)
			{
				Assert.NotEqual(original.Info.PageNo, proxy.Info.PageNo);
				Assert.Same(hub, result.GetNodeInfo(proxy.Info.RepresentedNode).Id);
				INodeInfo referred = result.GetNodeInfo(proxy.Info.ReferencingNode);
				if (proxyReferences)
				{
					// the proxy refers to a reference node on the hub's page, which refers back to it
					Assert.Equal(NodeType.ProxyReference, referred.Type);
					Assert.Equal(original.Info.PageNo, referred.PageNo);
					Assert.Same(proxy.Node, referred.ReferencingNode);
				}
				else
				{
					Assert.Same(original.Node, proxy.Info.ReferencingNode);
				}
			}
			Assert.Equal(proxyReferences, all.Any(x => x.Info.Type == NodeType.ProxyReference));
		}

		[Fact]
		public void MultiPageLayoutMergesTheSmallPagesOfABinaryTree()
		{
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 15).Select(i => graph.CreateNode(new RectD(0, 0, 100, 80))).ToArray();
			for (int i = 1; i < n.Length; i++) graph.CreateEdge(n[(i - 1) / 2], n[i]);

			var callback = new Callback();
			var layout = new MultiPageLayout(new HierarchicLayout())
			{
				MaximumPageSize = new zaldaNia.Algorithms.Geometry.YDimension(350, 350),
				LayoutCallback = callback,
			};
			LayoutGraphAdapter.ApplyLayout(graph, layout, IdData());

			Assert.NotNull(callback.Result);
			Assert.True(callback.Result.PageCount() > 1);
		}

		[Fact]
		public void PartialLayoutWithOctilinearRoutingPlacesAndRoutes()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 40, 40));
			INode c = graph.CreateNode(new RectD(200, 150, 40, 40));
			graph.CreateEdge(a, c);
			INode added = graph.CreateNode(new RectD(10, 10, 40, 40));
			IEdge edge = graph.CreateEdge(added, c);

			var data = new PartialLayoutData();
			data.AffectedNodes.Items.Add(added);
			LayoutGraphAdapter.ApplyLayout(graph, new PartialLayout { EdgeRoutingStrategy = EdgeRoutingStrategy.Octilinear }, data);

			Assert.False(Overlap(added, a) || Overlap(added, c));
			List<PointD> path = Path(edge);
			Assert.True(added.Layout.ToRectD().Contains(path[0]));
			Assert.True(c.Layout.ToRectD().Contains(path[path.Count - 1]));
		}

		/// <summary>
		/// A new group between a directed predecessor (centre y 20) and successor (centre y 320)
		/// gets the band 20..320 around their midpoint, so with node alignment it takes the row of
		/// h (centre y 70), the nearest one in the band, and not the successor's row.
		/// </summary>
		[Fact]
		public void PartialLayoutPlacesANewGroupInTheBandBetweenItsDirectedNeighbours()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 40, 40));
			INode c = graph.CreateNode(new RectD(0, 300, 40, 40));
			INode h = graph.CreateNode(new RectD(300, 50, 40, 40));
			graph.CreateEdge(a, c);
			INode group = graph.CreateGroupNode(null, new RectD(500, 500, 100, 100));
			INode k = graph.CreateNode(group, new RectD(530, 530, 40, 40));

			var data = new PartialLayoutData();
			data.AffectedNodes.Items.Add(group);
			data.AffectedNodes.Items.Add(k);
			data.DirectedEdges.Items.Add(graph.CreateEdge(a, group));
			data.DirectedEdges.Items.Add(graph.CreateEdge(group, c));
			LayoutGraphAdapter.ApplyLayout(graph, new PartialLayout { LayoutOrientation = LayoutOrientation.TopToBottom, ConsiderNodeAlignment = true }, data);

			Assert.Equal(h.Layout.GetCenter().Y, group.Layout.GetCenter().Y);
			Assert.True(a.Layout.Y + a.Layout.Height < group.Layout.Y && group.Layout.Y + group.Layout.Height < c.Layout.Y, group.Layout.ToRectD().ToString());
		}

		/// <summary>
		/// The partial layout's node placer marks the grid cells a sloped edge segment passes: from
		/// (1, 0) to (31, 19.5) on 10 by 10 cells the segment enters row 1 while still in column 1.
		/// </summary>
		[Fact]
		public void PartialLayoutNodePlacerMarksEveryCellASlopedSegmentCrosses()
		{
			var grid = new PartialGridNodePlacer.OccupancyGrid(null, 0, 0, 4, 2);
			PartialGridNodePlacer.MarkSegmentCells(grid, 1, 0, 31, 19.5, 10);
			Assert.True(grid.IsCellSet(1, 1));
		}

	}
}
