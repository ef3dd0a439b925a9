using System.Collections.Generic;
using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;
using zaldaNia.Layout.Router.Polyline;
using static Algorithms.Tests.HierarchicLayoutTests;

namespace Algorithms.Tests
{

	/// <summary>
	/// Faults found in the orthogonal layout and the polyline edge router, each with a
	/// test that failed before its mend.
	/// </summary>
	[Collection("Licence")]
	public class RoutingFaultTests : System.IDisposable
	{
		public RoutingFaultTests()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
		}

		public void Dispose()
		{
			LicenseChecker.Result = null;
		}

		/// <summary>
		/// Directed edges send OrthogonalLayout through the composite layout, whose compaction step
		/// runs the longest-path CompactionRanker before the simplex post pass. When the ranker read
		/// a separation constraint from the wrong end it placed a segment before its partner, the
		/// sweep's constraints closed a cycle and the simplex ranker threw "Graph is not acyclic".
		/// </summary>
		[Fact]
		public void OrthogonalLayoutWithDirectedEdgesRoutesOrthogonally()
		{
			var graph = new DefaultGraph();
			var nodes = Enumerable.Range(0, 6).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
			var directed = new List<IEdge>();
			for (int i = 0; i < 5; i++)
			{
				directed.Add(graph.CreateEdge(nodes[i], nodes[i + 1]));
			}
			graph.CreateEdge(nodes[0], nodes[3]);
			graph.CreateEdge(nodes[5], nodes[1]);

			var data = new OrthogonalLayoutData();
			foreach (IEdge edge in directed)
			{
				data.DirectedEdges.Items.Add(edge);
			}
			LayoutGraphAdapter.ApplyLayout(graph, new OrthogonalLayout(), data);

			foreach (IEdge edge in graph.Edges)
			{
				AssertOrthogonal(edge);
			}
		}

		/// <summary>
		/// The shapes that EdgeShapeAssigner gives the directed edges (upwards inside the
		/// composite layout, downwards after its orientation) are kept by the shape step, so on a
		/// directed chain and on a small DAG every directed edge runs down from source to target.
		/// </summary>
		[Theory]
		[InlineData("01 12 23 34 45")]
		[InlineData("01 02 13 23 34 25 05")]
		public void OrthogonalLayoutPointsDirectedEdgesDownwards(string edges)
		{
			var graph = new DefaultGraph();
			var nodes = Enumerable.Range(0, 6).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
			var data = new OrthogonalLayoutData();
			foreach (string pair in edges.Split(' '))
			{
				data.DirectedEdges.Items.Add(graph.CreateEdge(nodes[pair[0] - '0'], nodes[pair[1] - '0']));
			}
			LayoutGraphAdapter.ApplyLayout(graph, new OrthogonalLayout(), data);

			foreach (IEdge edge in graph.Edges)
			{
				AssertOrthogonal(edge);
				List<PointD> path = Path(edge);
				Assert.True(path[0].Y < path[path.Count - 1].Y, "edge " + edge + " ends above its start");
				for (int i = 1; i < path.Count; i++)
				{
					Assert.True(path[i].Y >= path[i - 1].Y, "edge " + edge + " points up at " + path[i - 1]);
				}
			}
			AssertNoOverlaps(graph);
		}

		/// <summary>
		/// With a group node OrthogonalLayout runs the edge priority stage, whose shape step
		/// had no result map to write the shapes into and threw a NullReferenceException; it now
		/// assigns the shapes itself, as the director does.
		/// </summary>
		[Fact]
		public void OrthogonalLayoutWithAGroupNodeRoutesOrthogonally()
		{
			var graph = new DefaultGraph();
			INode group = graph.CreateGroupNode(null, new RectD(0, 0, 100, 100), "g");
			var nodes = Enumerable.Range(0, 4).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
			graph.SetParent(nodes[0], group);
			graph.SetParent(nodes[1], group);
			for (int i = 0; i < 4; i++)
			{
				graph.CreateEdge(nodes[i], nodes[(i + 1) % 4]);
			}
			LayoutGraphAdapter.ApplyLayout(graph, new OrthogonalLayout(), new OrthogonalLayoutData());

			foreach (IEdge edge in graph.Edges)
			{
				AssertOrthogonal(edge);
			}
		}

		/// <summary>
		/// Two edges of one node with the same source group id leave it at one port and share a
		/// trunk before they split towards their targets.
		/// </summary>
		[Fact]
		public void EdgeRouterBundlesEdgesOfOneSourceGroup()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(300, -100, 30, 30));
			INode c = graph.CreateNode(new RectD(300, 100, 30, 30));
			IEdge ab = graph.CreateEdge(a, b);
			IEdge ac = graph.CreateEdge(a, c);

			var data = new PolylineEdgeRouterData();
			data.SourceGroupIds.Mapper[ab] = "g";
			data.SourceGroupIds.Mapper[ac] = "g";
			LayoutGraphAdapter.ApplyLayout(graph, new EdgeRouter(), data);

			List<PointD> first = Path(ab);
			List<PointD> second = Path(ac);
			Assert.Equal(first[0], second[0]);
			Assert.Equal(first[1], second[1]);
		}

		/// <summary>
		/// A target group is turned around before routing, so that its members share the end at
		/// their common target like a source group; the edges come back in their own direction.
		/// </summary>
		[Fact]
		public void EdgeRouterBundlesEdgesOfOneTargetGroupIntoTheirTarget()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(300, -100, 30, 30));
			INode c = graph.CreateNode(new RectD(300, 100, 30, 30));
			IEdge ba = graph.CreateEdge(b, a);
			IEdge ca = graph.CreateEdge(c, a);

			var data = new PolylineEdgeRouterData();
			data.TargetGroupIds.Mapper[ba] = "g";
			data.TargetGroupIds.Mapper[ca] = "g";
			LayoutGraphAdapter.ApplyLayout(graph, new EdgeRouter(), data);

			List<PointD> first = Path(ba);
			List<PointD> second = Path(ca);
			Assert.Equal(b.Layout.ToRectD().GetCenter().X, first[0].X, 6);
			Assert.Equal(first[first.Count - 1], second[second.Count - 1]);
			Assert.Equal(first[first.Count - 2], second[second.Count - 2]);
		}

		// The group's edges end at one port and leave it along one line in one direction.
		private static void AssertBundled(IEnumerable<IEdge> edges, bool atSource)
		{
			var paths = edges.Select(e => atSource ? Path(e) : Enumerable.Reverse(Path(e)).ToList()).ToList();
			PointD port = paths[0][0], first = paths[0][1] - port;
			Assert.All(paths, p => Assert.Equal(port, p[0]));
			Assert.All(paths, p =>
			{
				PointD d = p[1] - port;
				Assert.True(d.X * first.Y == d.Y * first.X && d.X * first.X + d.Y * first.Y > 0, string.Join(" ", p));
			});
		}

		[Fact]
		public void ASourceGroupIsBundledWhenOneMemberCouldRunStraight()
		{
			var graph = new DefaultGraph();
			INode s = graph.CreateNode(new RectD(0, 150, 40, 40));
			IEdge e0 = graph.CreateEdge(s, graph.CreateNode(new RectD(350, 40, 40, 40)));
			IEdge e1 = graph.CreateEdge(s, graph.CreateNode(new RectD(350, 160, 40, 40)));
			var data = new PolylineEdgeRouterData();
			data.SourceGroupIds.Mapper[e0] = "g";
			data.SourceGroupIds.Mapper[e1] = "g";
			var router = new EdgeRouter();
			router.DefaultEdgeLayoutDescriptor.PenaltySettings.InvalidEdgeGroupingPenalty = 1e6;

			LayoutGraphAdapter.ApplyLayout(graph, router, data);

			AssertBundled(new[] { e0, e1 }, true);
		}

		[Fact]
		public void SourceAndTargetGroupsOfThreeAreBundled()
		{
			var graph = new DefaultGraph();
			INode s = graph.CreateNode(new RectD(0, 150, 40, 40));
			INode u = graph.CreateNode(new RectD(700, 150, 40, 40));
			var data = new PolylineEdgeRouterData();
			var outs = new List<IEdge>();
			var ins = new List<IEdge>();
			for (int i = 0; i < 3; i++)
			{
				INode m = graph.CreateNode(new RectD(350, 40 + 120 * i, 40, 40));
				outs.Add(graph.CreateEdge(s, m));
				ins.Add(graph.CreateEdge(m, u));
				data.SourceGroupIds.Mapper[outs[i]] = "g";
				data.TargetGroupIds.Mapper[ins[i]] = "h";
			}

			LayoutGraphAdapter.ApplyLayout(graph, new EdgeRouter(), data);

			AssertBundled(outs, true);
			AssertBundled(ins, false);
		}

		[Fact]
		public void OrthogonalSweeplineRunsOnAnEmptyGraph()
		{
			var sweepline = new OrthogonalSweepline(new DefaultLayoutGraph());

			sweepline.RunSweep();

			// the box's one free interval, closed at the end of the sweep
			Assert.Single(sweepline.VerticalPatches);
		}

		/// <summary>
		/// A self-loop with directed candidates at both ends must not spare a later self-loop the
		/// single-side self-loop penalty: that loop leaves and re-enters its node on two sides.
		/// </summary>
		[Fact]
		public void EdgeRouterSelfLoopAfterDirectedCandidatesUsesTwoSides()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			IEdge directed = graph.CreateEdge(a, a);
			INode c = graph.CreateNode(new RectD(100, 200, 30, 30));
			IEdge loop = graph.CreateEdge(c, c);
			var data = new PolylineEdgeRouterData();
			data.SourcePortCandidates.Mapper[directed] = new List<PortCandidate> { PortCandidate.CreateCandidate(PortDirections.East) };
			data.TargetPortCandidates.Mapper[directed] = new List<PortCandidate> { PortCandidate.CreateCandidate(PortDirections.West) };

			var router = new EdgeRouter();
			router.DefaultEdgeLayoutDescriptor.PenaltySettings.SingleSideSelfLoopPenalty = 100;

			LayoutGraphAdapter.ApplyLayout(graph, router, data);

			List<PointD> path = Path(loop);
			string Side(PointD p) => p.X <= 100 ? "W" : p.X >= 130 ? "E" : p.Y <= 200 ? "N" : "S";
			Assert.NotEqual(Side(path[0]), Side(path[path.Count - 1]));
		}

		/// <summary>
		/// A source walled in left, right and below, whose candidates are North and then East, with
		/// its target below. The North candidate leads away from the target, so a vertically
		/// monotonic route may pass above the source; only the last candidate was tested, the side
		/// above stayed closed, and with the fallback off the edge was left running through the
		/// wall below.
		/// </summary>
		[Fact]
		public void OrthogonalEdgeRouterLeavesByTheCandidateThatFacesAway()
		{
			var graph = new DefaultLayoutGraph();
			Node Box(double x, double y, double w, double h)
			{
				Node node = graph.CreateNode();
				graph.SetSize(node, w, h);
				graph.SetLocation(node, x, y);
				return node;
			}
			Node source = Box(0, 0, 40, 40);
			var walls = new[] { new RectD(-50, -20, 30, 90), new RectD(60, -20, 30, 90), new RectD(-50, 60, 140, 30) };
			foreach (RectD wall in walls)
			{
				Box(wall.X, wall.Y, wall.Width, wall.Height);
			}
			Edge edge = graph.CreateEdge(source, Box(0, 200, 40, 40));
			IEdgeMap candidates = graph.CreateEdgeMap();
			candidates.Set(edge, new List<PortCandidate> { PortCandidate.CreateCandidate(PortDirections.North), PortCandidate.CreateCandidate(PortDirections.East) });
			graph.AddDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey, candidates);
			var router = new OrthogonalEdgeRouter();
			router.SetMonotonicRestriction(zaldaNia.Layout.Router.MonotonicPathRestriction.Vertical);
			router.SetPreserveOrder(true);

			router.ApplyLayout(graph);

			var path = graph.GetPathList(edge).ToArray().Cast<zaldaNia.Algorithms.Geometry.YPoint>().ToList();
			for (int i = 0; i + 1 < path.Count; i++)
			{
				double left = System.Math.Min(path[i].X, path[i + 1].X), right = System.Math.Max(path[i].X, path[i + 1].X);
				double top = System.Math.Min(path[i].Y, path[i + 1].Y), bottom = System.Math.Max(path[i].Y, path[i + 1].Y);
				Assert.DoesNotContain(walls, w => left < w.X + w.Width && right > w.X && top < w.Y + w.Height && bottom > w.Y);
			}
		}

		[Fact]
		public void SegmentSweepMovesAnIntervalPastAnotherIntervalOfItsEdge()
		{
			var graph = new DefaultLayoutGraph();
			Edge edge = graph.CreateEdge(graph.CreateNode(), graph.CreateNode());
			var sweep = new SegmentSweep(0, 0, 10, 10, true);
			sweep.AddInterval(edge, 5, 0, 10);
			sweep.AddInterval(edge, 8, 0, 10);

			sweep.MoveInterval(sweep.FindLastInterval(edge), 2);

			var coordinates = new List<double>();
			for (ICursor cursor = sweep.GetCursor(); cursor.Ok; cursor.Next())
			{
				coordinates.Add(((SegmentSweep.EdgeInterval)cursor.Current).Coordinate);
			}
			Assert.Equal(new[] { 2.0, 5.0 }, coordinates);
		}

		/// <summary>
		/// All edges of a flow chain share its capacity. The fallback min-cost-flow solver limited
		/// each push only by the edge's own residual, so a second edge of a chain that already
		/// carried flow could take more than the chain had left.
		/// </summary>
		[Fact]
		public void FallbackMinCostFlowKeepsChainFlowWithinCapacity()
		{
			var graph = new zaldaNia.Algorithms.Graph();
			Node s = graph.CreateNode(), a = graph.CreateNode(), b = graph.CreateNode(), c = graph.CreateNode(), t = graph.CreateNode();
			Edge sa = graph.CreateEdge(s, a), sb = graph.CreateEdge(s, b), at = graph.CreateEdge(a, t);
			Edge bt = graph.CreateEdge(b, t), sc = graph.CreateEdge(s, c), ct = graph.CreateEdge(c, t);
			IEdgeMap costs = graph.CreateEdgeMap();
			costs.SetInt(sa, 1);
			costs.SetInt(sb, 2);
			costs.SetInt(sc, 3);
			var shared = new FlowEdgeChain(sa, 5);
			shared.AddEdge(sb);
			var chains = new ObjectArrayList();
			chains.Add(shared);
			chains.Add(new FlowEdgeChain(at, 3));
			chains.Add(new FlowEdgeChain(bt, 100));
			chains.Add(new FlowEdgeChain(sc, 100));
			chains.Add(new FlowEdgeChain(ct, 100));
			IEdgeMap flows = graph.CreateEdgeMap();
			new FallbackMinCostFlowSolver().ComputeEdgePath(graph, s, t, costs, flows, 8, chains, new ObjectArrayList(), graph.CreateEdgeMap(), graph.CreateEdgeMap());
			Assert.Equal(5, flows.GetInt(sa) + flows.GetInt(sb));
			Assert.Equal(8, flows.GetInt(at) + flows.GetInt(bt) + flows.GetInt(ct));
		}

		[Fact]
		public void NegatingTheSmallestLongGivesAPositiveHybridInteger()
		{
			var negated = (HybridInteger)new HybridInteger(long.MinValue).Negate();
			Assert.Equal(1, negated.GetSign());
		}
	}
}
