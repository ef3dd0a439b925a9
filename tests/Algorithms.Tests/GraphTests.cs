using System.Collections.Generic;
using Xunit;
using zaldaNia.Algorithms;

// The licence result and GraphObjectList.Frozen are static, so tests that build graphs must not
// run in parallel with each other (test classes of the "Licence" collection run one at a time
// anyway; this also covers classes outside it).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Algorithms.Tests
{
	/// <summary>
	/// The algorithm graph (zaldaNia.Algorithms.Graph): its node and edge lists, maps and cursors,
	/// behind the licence check, and without a licence.
	/// </summary>
	[Collection("Licence")]
	public class GraphTests
	{
		/// <summary>Puts a valid result where the graph's licence check reads it.</summary>
		private static void License()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
		}

		/// <summary>Clears the result, so that the graph's constructor makes the licence check.</summary>
		private static void NoLicense()
		{
			LicenseChecker.Result = null;
		}

		private static List<object> Items(ICursor cursor)
		{
			var items = new List<object>();
			for (cursor.ToFirst(); cursor.Ok; cursor.Next())
			{
				items.Add(cursor.Current);
			}
			return items;
		}

		[Fact]
		public void LicensedGraphHoldsNodesAndEdgesInOrder()
		{
			License();
			var graph = new Graph();
			Node a = graph.CreateNode();
			Node b = graph.CreateNode();
			Node c = graph.CreateNode();
			Edge ab = graph.CreateEdge(a, b);
			Edge bc = graph.CreateEdge(b, c);
			Edge ca = graph.CreateEdge(c, a);

			Assert.Equal(3, graph.NodeCount);
			Assert.Equal(3, graph.EdgeCount);
			Assert.Equal(new object[] { a, b, c }, Items(graph.GetNodeCursor()));
			Assert.Equal(new object[] { ab, bc, ca }, Items(graph.GetEdgeCursor()));
			Assert.Equal(new[] { a, b, c }, graph.GetNodeArray());
			Assert.Equal(new[] { 0, 1, 2 }, new[] { a.Index, b.Index, c.Index });
			Assert.Equal(new[] { ab, bc, ca }, graph.Edges);
			Assert.Same(a, graph.FirstNode);
			Assert.Same(ca, graph.LastEdge);

			Assert.Same(a, ab.Source);
			Assert.Same(b, ab.Target);
			Assert.Same(b, ab.Opposite(a));
			Assert.Same(bc, b.GetEdgeTo(c));
			Assert.Null(c.GetEdgeTo(b));
			Assert.Equal(2, b.Degree);
			Assert.Equal(1, b.InDegree);
			Assert.Equal(1, b.OutDegree);
			// A node's edge cursor walks its out-edges first, then its in-edges.
			Assert.Equal(new object[] { bc, ab }, Items(b.GetEdgeCursor()));
			Assert.Equal(new object[] { c }, Items(b.GetSuccessorCursor()));
			Assert.Equal(new object[] { a }, Items(b.GetPredecessorCursor()));
		}

		[Fact]
		public void CursorsMoveBothWaysAndCycle()
		{
			License();
			var graph = new Graph();
			Node a = graph.CreateNode();
			Node b = graph.CreateNode();
			Edge ab = graph.CreateEdge(a, b);
			Edge ba = graph.CreateEdge(b, a);

			INodeCursor nodes = graph.GetNodeCursor();
			Assert.Equal(2, nodes.Size);
			Assert.Same(a, nodes.Node);
			nodes.CyclicNext();
			Assert.Same(b, nodes.Node);
			nodes.CyclicNext();
			Assert.Same(a, nodes.Node);
			nodes.ToLast();
			Assert.Same(b, nodes.Node);
			nodes.Prev();
			Assert.Same(a, nodes.Node);
			nodes.Prev();
			Assert.False(nodes.Ok);

			IEdgeCursor edges = graph.GetEdgeCursor();
			Assert.Same(ab, edges.Edge);
			edges.CyclicPrev();
			Assert.Same(ba, edges.Edge);
		}

		[Fact]
		public void NodeAndEdgeMapsHoldValuesPerElement()
		{
			License();
			var graph = new Graph();
			Node a = graph.CreateNode();
			Node b = graph.CreateNode();
			Edge ab = graph.CreateEdge(a, b);
			Edge ba = graph.CreateEdge(b, a);

			INodeMap nodeMap = graph.CreateNodeMap();
			nodeMap.Set(a, "a");
			nodeMap.SetInt(b, 200);
			Assert.Equal("a", nodeMap.Get(a));
			Assert.Equal(200, nodeMap.GetInt(b));
			Node c = graph.CreateNode();
			Assert.Null(nodeMap.Get(c));
			Assert.Equal(0.0, nodeMap.GetDouble(c));

			IEdgeMap edgeMap = graph.CreateEdgeMap();
			edgeMap.SetBool(ab, true);
			edgeMap.SetDouble(ba, 2.5);
			Assert.True(edgeMap.GetBool(ab));
			Assert.Equal(2.5, edgeMap.GetDouble(ba));
			Assert.Equal(new IEdgeMap[] { edgeMap }, graph.RegisteredEdgeMaps);

			// More maps than the registry's initial slots: every map keeps its own values.
			var maps = new List<INodeMap>();
			for (int i = 0; i < 7; i++)
			{
				INodeMap map = graph.CreateNodeMap();
				map.SetInt(a, i);
				maps.Add(map);
			}
			for (int i = 0; i < maps.Count; i++)
			{
				Assert.Equal(i, maps[i].GetInt(a));
			}
			Assert.Equal("a", nodeMap.Get(a));

			graph.DisposeNodeMap(nodeMap);
			INodeMap reused = graph.CreateNodeMap();
			Assert.Null(reused.Get(a));
		}

		[Fact]
		public void WrappedNodeMapReadsBackWhatItsDataMapWrote()
		{
			License();
			var graph = new Graph();
			Node a = graph.CreateNode();
			INodeMap previous = graph.CreateNodeMap();
			previous.Set(a, "old");
			graph.AddDataProvider("key", previous);
			DataProviderWrapper wrapper = DataProviderWrapper.CreateForNodes(graph, "key");

			wrapper.DataMap.Set(a, "new");

			Assert.Equal("new", wrapper.DataMap.Get(a));
		}

		[Fact]
		public void RemovedNodeTakesItsEdges()
		{
			License();
			var graph = new Graph();
			Node a = graph.CreateNode();
			Node b = graph.CreateNode();
			Node c = graph.CreateNode();
			Edge ab = graph.CreateEdge(a, b);
			Edge bc = graph.CreateEdge(b, c);
			Edge ca = graph.CreateEdge(c, a);
			Edge bb = graph.CreateEdge(b, b);

			graph.RemoveNode(b);

			Assert.Equal(new object[] { a, c }, Items(graph.GetNodeCursor()));
			Assert.Equal(new object[] { ca }, Items(graph.GetEdgeCursor()));
			Assert.Null(b.Graph);
			Assert.Null(ab.Graph);
			Assert.Null(bc.Graph);
			Assert.Null(bb.Graph);
			Assert.Equal(1, a.Degree);
			Assert.Equal(1, c.Degree);
			Assert.Equal(new[] { 0, 1 }, new[] { a.Index, c.Index });
		}

		[Fact]
		public void KShortestPathsComeInCostOrder()
		{
			License();
			var graph = new Graph();
			Node s = graph.CreateNode(), a = graph.CreateNode(), t = graph.CreateNode();
			IEdgeMap costs = graph.CreateEdgeMap();
			foreach (var (from, to, cost) in new[] { (a, s, 5.0), (a, t, 7.0), (t, s, 6.0), (t, a, 7.0), (t, a, 5.0), (t, a, 1.0), (s, a, 9.0) })
			{
				costs.SetDouble(graph.CreateEdge(from, to), cost);
			}
			var found = new List<double>();
			foreach (object path in Items(ShortestPaths.KShortestPaths(graph, costs, s, t, 5).Cursor()))
			{
				double sum = 0;
				for (IEdgeCursor ec = ((EdgeList)path).Edges(); ec.Ok; ec.Next())
				{
					sum += costs.GetDouble(ec.Edge);
				}
				found.Add(sum);
			}
			// s-a-t (16), then with one detour t-a-t (8, 12, 14) or a-s-a (14)
			Assert.Equal(new[] { 16.0, 24.0, 28.0, 30.0, 30.0 }, found);
		}

		[Fact]
		public void WithoutLicenseNewGraphStaysEmpty()
		{
			NoLicense();
			var graph = new Graph();
			graph.CreateNode();
			graph.CreateNode();

			Assert.Equal(LicenseChecker.LicenseStatus.Invalid, LicenseChecker.Result.GetStatus());
			Assert.Equal(0, graph.NodeCount);
			Assert.True(graph.Empty);
			Assert.False(graph.GetNodeCursor().Ok);
		}

		[Fact]
		public void NoLicenseKeyPasses()
		{
			NoLicense();
			Assert.Equal(LicenseChecker.LicenseStatus.Invalid, LicenseChecker.GetLicense("ABCD-EFGH-IJKL-MNOP").GetStatus());
			NoLicense();
			Assert.Equal(LicenseChecker.LicenseStatus.Invalid, LicenseChecker.GetLicense("").GetStatus());
			NoLicense();
			Assert.Equal(LicenseChecker.LicenseStatus.Invalid, LicenseChecker.GetLicense(null).GetStatus());
			Assert.Null(new zaldaNia.Controls.CanvasLicenseProvider().GetLicense(null, typeof(Graph), null, false));
		}

		[Fact]
		public void TriangulatorSkipsARepeatedPointAfterTheFirstTwo()
		{
			License();
			var graph = new Graph();
			INodeMap points = graph.CreateNodeMap();
			double[][] xy = { new[] { 0d, 0d }, new[] { 1d, 0d }, new[] { 1d, 0d }, new[] { 2d, 1d } };
			var nodes = new List<Node>();
			foreach (double[] p in xy)
			{
				Node n = graph.CreateNode();
				points.Set(n, new zaldaNia.Algorithms.Geometry.YPoint(p[0], p[1]));
				nodes.Add(n);
			}

			zaldaNia.Algorithms.Geometry.Triangulator.TriangulatePoints(graph, points, graph.CreateEdgeMap());

			// the three distinct points form one triangle, each side as two twin edges
			Assert.Equal(6, graph.EdgeCount);
			Assert.Single(nodes.FindAll(n => n.Degree == 0));
		}

		[Fact]
		public void PlanarEmbeddingListsTheDartsLeavingANode()
		{
			License();
			var graph = new Graph();
			Node a = graph.CreateNode(), b = graph.CreateNode(), c = graph.CreateNode();
			graph.CreateEdge(a, b);
			graph.CreateEdge(b, c);
			graph.CreateEdge(c, a);

			var embedding = new zaldaNia.Algorithms.PlanarEmbedding(graph);

			IList<Dart> darts = embedding.GetOutgoingDarts(a);
			Assert.Equal(2, darts.Count);
			Assert.All(darts, d => Assert.Same(a, d.Reversed ? d.AssociatedEdge.Target : d.AssociatedEdge.Source));
		}

		[Fact]
		public void MakeBiconnectedOfTwoSeparateTrianglesAddsNoEdge()
		{
			License();
			var graph = new Graph();
			for (int t = 0; t < 2; t++)
			{
				Node a = graph.CreateNode(), b = graph.CreateNode(), c = graph.CreateNode();
				graph.CreateEdge(a, b);
				graph.CreateEdge(b, c);
				graph.CreateEdge(c, a);
			}

			// neither block hangs on an articulation point, so there is no leaf block to join
			Assert.True(GraphConnectivity.MakeBiconnected(graph).IsEmpty());
			Assert.Equal(6, graph.E);
		}
	}
}
