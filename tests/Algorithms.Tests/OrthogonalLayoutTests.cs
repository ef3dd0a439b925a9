using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;
using static Algorithms.Tests.HierarchicLayoutTests;

namespace Algorithms.Tests
{

	/// <summary>
	/// The edge routers run on an IGraph of the project's graph class through
	/// LayoutGraphAdapter.ApplyLayout, behind the licence check.
	/// </summary>
	[Collection("Licence")]
	public class OrthogonalLayoutTests : System.IDisposable
	{
		public OrthogonalLayoutTests()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
		}

		public void Dispose()
		{
			LicenseChecker.Result = null;
		}

		[Fact]
		public void DualGraphComputedAgainLinksEachDualEdgeWithItsNewReverse()
		{
			// a triangle with its reverse edges has two faces, so its dual has two nodes
			var graph = new Graph();
			Node a = graph.CreateNode(), b = graph.CreateNode(), c = graph.CreateNode();
			Edge[] edges = { graph.CreateEdge(a, b), graph.CreateEdge(b, c), graph.CreateEdge(c, a) };
			var embedding = new PlanarEmbedding(graph);
			foreach (Edge e in edges)
			{
				embedding.CreateMirrorEdge(e);
			}
			embedding.TraceFaces();
			var dual = new DualEmbedding(embedding);

			dual.ComputeDualGraph();

			Edge ab = dual.GetDualEdge(edges[0]);
			Assert.Same(dual.GetDualEdge(embedding.GetLinkedEdge(edges[0])), dual.GetLinkedEdge(ab));
			Assert.Same(dual.Graph(), ab.Graph);
		}

		[Fact]
		public void StraightLineEdgeRouterStraightensTheAffectedEdgeOnly()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(200, 0, 30, 30));
			INode c = graph.CreateNode(new RectD(0, 200, 30, 30));
			IEdge ab = graph.CreateEdge(a, b);
			IEdge ac = graph.CreateEdge(a, c);
			graph.AddBend(ab, new PointD(100, -80), 0);
			graph.AddBend(ac, new PointD(-80, 100), 0);

			var router = new StraightLineEdgeRouter { Scope = Scope.RouteAffectedEdges };
			var data = new StraightLineEdgeRouterData();
			data.AffectedEdges.Items.Add(ab);
			LayoutGraphAdapter.ApplyLayout(graph, router, data);

			Assert.Empty(ab.Bends);
			Assert.Single(ac.Bends);
		}

		[Fact]
		public void OrthogonalPatternEdgeRouterGivesOnlyHorizontalAndVerticalSegments()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(200, 150, 30, 30));
			IEdge ab = graph.CreateEdge(a, b);

			LayoutGraphAdapter.ApplyLayout(graph, new OrthogonalPatternEdgeRouter(), new OrthogonalPatternEdgeRouterData());

			var points = Path(ab);
			Assert.NotEmpty(ab.Bends);
			for (int i = 1; i < points.Count; i++)
			{
				Assert.True(points[i - 1].X == points[i].X || points[i - 1].Y == points[i].Y,
					"segment " + i + " from " + points[i - 1] + " to " + points[i] + " is slanted");
			}
		}

		[Fact]
		public void OrthogonalPatternEdgeRouterPutsAFreeSourcePortOnAGridWithAnOrigin()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 40, 40));
			INode b = graph.CreateNode(new RectD(200, 150, 40, 40));
			IEdge ab = graph.CreateEdge(a, b);

			var router = new OrthogonalPatternEdgeRouter { GridRouting = true, GridSpacing = 10, GridOrigin = new zaldaNia.Algorithms.Geometry.YPoint(5, 5) };
			LayoutGraphAdapter.ApplyLayout(graph, router, new OrthogonalPatternEdgeRouterData());

			PointD source = ab.SourcePort.GetLocation();
			Assert.True((source.X - 5) % 10 == 0 || (source.Y - 5) % 10 == 0, "source port " + source + " is off the grid");
		}

		[Fact]
		public void PointRegionClassifierFindsAnInnerPointLeftOfTheLowestCorner()
		{
			// the lowest corner (100, 0) lies right of the point (10, 50) inside the quadrilateral
			GeometryPredicates geometry = GeometryPredicates.Instance();
			HomogeneousPoint[] polygon = { geometry.CreatePoint(0, 20), geometry.CreatePoint(100, 0), geometry.CreatePoint(100, 100), geometry.CreatePoint(0, 100) };

			Assert.Equal(PointRegionClassifier.InteriorRegion, new PointRegionClassifier(polygon, false, geometry).RegionOf(geometry.CreatePoint(10, 50)));
		}
	}
}
