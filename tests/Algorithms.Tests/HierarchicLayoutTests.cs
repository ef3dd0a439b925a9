using System.Collections.Generic;
using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

namespace Algorithms.Tests
{

	/// <summary>
	/// HierarchicLayout with HierarchicLayoutData runs on an IGraph of the project's graph
	/// class through LayoutGraphAdapter.ApplyLayout, behind the licence check.
	/// </summary>
	[Collection("Licence")]
	public class HierarchicLayoutTests
	{
		private static void Run(IGraph graph, HierarchicLayoutData data, HierarchicLayout layout = null)
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
			try
			{
				LayoutGraphAdapter.ApplyLayout(graph, layout ?? new HierarchicLayout { OrthogonalRouting = true }, data ?? new HierarchicLayoutData());
			}
			finally
			{
				LicenseChecker.Result = null;
			}
		}

		private static DefaultGraph Graph(int n, out INode[] nodes)
		{
			var graph = new DefaultGraph();
			nodes = Enumerable.Range(0, n).Select(i => graph.CreateNode(new RectD(i * 7, i * 3, 30, 30))).ToArray();
			return graph;
		}

		private static double CenterY(INode node) => node.Layout.Y + node.Layout.Height / 2;

		private static double CenterX(INode node) => node.Layout.X + node.Layout.Width / 2;

		internal static void AssertNoOverlaps(IGraph graph)
		{
			var nodes = graph.Nodes.ToList();
			for (int i = 0; i < nodes.Count; i++)
				for (int j = i + 1; j < nodes.Count; j++)
				{
					var a = nodes[i].Layout.ToRectD();
					var b = nodes[j].Layout.ToRectD();
					bool apart = a.X + a.Width <= b.X + 1e-6 || b.X + b.Width <= a.X + 1e-6 || a.Y + a.Height <= b.Y + 1e-6 || b.Y + b.Height <= a.Y + 1e-6;
					Assert.True(apart, $"{a} overlaps {b}");
				}
		}

		internal static List<PointD> Path(IEdge edge)
		{
			var points = new List<PointD> { edge.SourcePort.GetLocation() };
			points.AddRange(edge.Bends.Select(b => b.Location.ToPointD()));
			points.Add(edge.TargetPort.GetLocation());
			return points;
		}

		internal static void AssertOrthogonal(IEdge edge)
		{
			var points = Path(edge);
			for (int i = 1; i < points.Count; i++)
			{
				bool horizontal = System.Math.Abs(points[i].Y - points[i - 1].Y) < 1e-6;
				bool vertical = System.Math.Abs(points[i].X - points[i - 1].X) < 1e-6;
				Assert.True(horizontal || vertical, $"segment {points[i - 1]} -> {points[i]}");
			}
		}

		[Fact]
		public void AcyclicGraphComesOutInLayersWithOrthogonalEdges()
		{
			var graph = Graph(5, out var n);
			var edges = new[] { graph.CreateEdge(n[0], n[1]), graph.CreateEdge(n[0], n[2]), graph.CreateEdge(n[1], n[3]), graph.CreateEdge(n[2], n[3]), graph.CreateEdge(n[0], n[4]), graph.CreateEdge(n[4], n[3]) };

			Run(graph, null);

			foreach (var edge in edges)
			{
				Assert.True(CenterY((INode)edge.SourcePort.Owner) < CenterY((INode)edge.TargetPort.Owner));
				AssertOrthogonal(edge);
			}
			AssertNoOverlaps(graph);

			// the edge router's sketch mode scales the channels between the layers
			var sketch = new HierarchicLayout { OrthogonalRouting = true };
			sketch.HierarchicLayoutCore.SetAlgorithmProperty("DefaultEdgeRouter.fromSketchMode", true);
			Run(graph, null, sketch);

			Assert.All(edges, edge => Assert.True(CenterY((INode)edge.SourcePort.Owner) < CenterY((INode)edge.TargetPort.Owner)));
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void CycleIsBrokenByReversingOneEdge()
		{
			var graph = Graph(3, out var n);
			var edges = new[] { graph.CreateEdge(n[0], n[1]), graph.CreateEdge(n[1], n[2]), graph.CreateEdge(n[2], n[0]) };

			Run(graph, null);

			// three layers; exactly one edge of the cycle runs upwards
			Assert.Equal(3, n.Select(CenterY).Distinct().Count());
			Assert.Equal(1, edges.Count(e => CenterY((INode)e.SourcePort.Owner) > CenterY((INode)e.TargetPort.Owner)));
			foreach (var edge in edges)
			{
				AssertOrthogonal(edge);
			}
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void LayerConstraintsAreHonoured()
		{
			var graph = Graph(6, out var n);
			graph.CreateEdge(n[0], n[1]);
			graph.CreateEdge(n[1], n[2]);
			graph.CreateEdge(n[2], n[3]);
			var data = new HierarchicLayoutData();
			// n1 follows n0 by its edge, but is put into n0's layer; n4 above n2 and below n3; n3, the
			// end of the chain, in the top layer and the unconnected n5 in the bottom layer
			data.LayerConstraints.PlaceInSameLayer(n[0], n[1]);
			data.LayerConstraints.PlaceAbove(n[2], n[4]);
			data.LayerConstraints.PlaceBelow(n[3], n[4]);
			data.LayerConstraints.PlaceAtTop(n[3]);
			data.LayerConstraints.PlaceAtBottom(n[5]);

			Run(graph, data);

			Assert.Equal(CenterY(n[0]), CenterY(n[1]), 6);
			Assert.True(CenterY(n[3]) < CenterY(n[4]) && CenterY(n[4]) < CenterY(n[2]));
			Assert.True(n.All(x => CenterY(n[3]) <= CenterY(x)));
			Assert.True(n.All(x => CenterY(n[5]) >= CenterY(x)));
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void ConstraintsAndCriticalEdgesPassOverMappingsWithNothingSet()
		{
			var graph = Graph(2, out var n);
			graph.CreateEdge(n[0], n[1]);
			var data = new HierarchicLayoutData { ReduceCriticalEdgeCrossings = true };
			data.LayerConstraints.NodeComparables.Delegate = null;
			data.SequenceConstraints.ItemComparables.Delegate = null;
			data.CriticalEdgePriorities.Delegate = null;

			Run(graph, data);

			Assert.True(CenterY(n[0]) < CenterY(n[1]));
		}

		[Fact]
		public void LayerConstraintKeepsItsDistanceToANodeInAnEarlierPartitionRow()
		{
			var graph = Graph(4, out var n);
			graph.CreateEdge(n[2], n[3]);
			var data = new HierarchicLayoutData();
			data.PartitionGridData.Grid = new zaldaNia.Layout.Grid.PartitionGrid(2, 1);
			foreach (INode node in n.Skip(1))
			{
				data.PartitionGridData.RowIndices.Mapper[node] = 1;
			}
			data.LayerConstraints.PlaceBelow(n[0], n[1], 3);

			Run(graph, data);

			// n0 alone in the first row, n2 and n3 in the next two layers; n1 three layers below n0
			Assert.True(CenterY(n[1]) > CenterY(n[3]), $"{n[1].Layout} {n[3].Layout}");
		}

		[Fact]
		public void LayerConstraintKeepsItsDistanceAcrossPartitionRowsUnderMixedDirectedness()
		{
			var graph = Graph(4, out var n);
			var data = new HierarchicLayoutData();
			// mixed directedness takes the layer assigner for directedness
			data.EdgeDirectedness.Mapper[graph.CreateEdge(n[2], n[3])] = -1;
			data.PartitionGridData.Grid = new zaldaNia.Layout.Grid.PartitionGrid(2, 1);
			foreach (INode node in n.Skip(1))
			{
				data.PartitionGridData.RowIndices.Mapper[node] = 1;
			}
			data.LayerConstraints.PlaceBelow(n[0], n[1], 3);

			Run(graph, data);

			Assert.True(CenterY(n[1]) > CenterY(n[2]) && CenterY(n[1]) > CenterY(n[3]), $"{n[1].Layout} {n[2].Layout} {n[3].Layout}");
		}

		[Fact]
		public void LayerConstraintKeyWithoutConstraintsDoesNotStopAMixedDirectednessLayout()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
			try
			{
				var graph = new DefaultLayoutGraph();
				Node a = graph.CreateNode(), b = graph.CreateNode(), c = graph.CreateNode();
				foreach (Node node in new[] { a, b, c })
				{
					graph.SetSize(node, 30, 30);
				}
				IEdgeMap directedness = graph.CreateEdgeMap();
				directedness.SetDouble(graph.CreateEdge(a, b), 1);
				directedness.SetDouble(graph.CreateEdge(b, c), -1);
				graph.AddDataProvider(HierarchicLayout.EdgeDirectednessDpKey, directedness);
				// the key is registered, but its provider gives no constraint lookup for the graph
				graph.AddDataProvider(LayerConstraintsKeys.LayerConstraintsKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(null));

				new HierarchicLayout().ApplyLayout(graph);

				Assert.True(graph.GetCenterY(b) > graph.GetCenterY(a), graph.GetCenter(a) + " " + graph.GetCenter(b));
			}
			finally
			{
				LicenseChecker.Result = null;
			}
		}

		[Fact]
		public void SequenceConstraintsAreHonoured()
		{
			var graph = Graph(5, out var n);
			for (int i = 1; i < 5; i++)
			{
				graph.CreateEdge(n[0], n[i]);
			}
			var data = new HierarchicLayoutData();
			data.SequenceConstraints.PlaceAtHead(n[4]);
			data.SequenceConstraints.PlaceAtTail(n[1]);
			// the second item comes before the first (the factory's AddPlaceAfterConstraint(second, first))
			data.SequenceConstraints.PlaceBefore(n[2], n[3]);

			Run(graph, data);

			Assert.Equal(new[] { n[4], n[3], n[2], n[1] }, n.Skip(1).OrderBy(CenterX).ToArray());
			Assert.Single(n.Skip(1).Select(CenterY).Distinct());
		}

		[Fact]
		public void IncrementalHintsKeepTheFixedOrderAndInsertTheNewNode()
		{
			var graph = Graph(4, out var n);
			graph.CreateEdge(n[0], n[1]);
			graph.CreateEdge(n[0], n[2]);
			graph.CreateEdge(n[0], n[3]);
			Run(graph, null);
			INode[] order = n.Skip(1).OrderBy(CenterX).ToArray();
			// the fixed nodes are moved into the opposite order before the incremental run
			for (int i = 0; i < order.Length; i++)
			{
				graph.SetNodeLayout(order[i], new RectD(300 - 100 * i, order[i].Layout.Y, 30, 30));
			}
			INode added = graph.CreateNode(new RectD(0, 0, 30, 30));
			graph.CreateEdge(order[1], added);
			var data = new HierarchicLayoutData();
			data.IncrementalHints.IncrementalLayeringNodes.Items.Add(added);

			Run(graph, data, new HierarchicLayout { OrthogonalRouting = true, LayoutMode = LayoutMode.Incremental });

			Assert.Equal(order.Reverse().ToArray(), order.OrderBy(CenterX).ToArray());
			Assert.True(CenterY(added) > CenterY(order[1]));
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void MergingAboveKeepsTheSourceLayerTypesInOrder()
		{
			var source = new LayerAssigner.LayerList(null);
			source.Insert(LayerType.Normal, 0);
			source.Insert(LayerType.Label, 1);
			var target = new LayerAssigner.LayerList(null);
			target.Insert(LayerType.Normal, 0);

			new DefaultLayeredComponentsMerger(MergingPolicy.AddAbove).Merge(null, null, source, target);

			Assert.Equal(new[] { LayerType.Normal, LayerType.Label, LayerType.Normal }, Enumerable.Range(0, target.Size()).Select(i => target.GetLayer(i).Type));
		}

		[Fact]
		public void GroupNodeEnclosesItsChildren()
		{
			var graph = new DefaultGraph();
			INode group = graph.CreateGroupNode(null, new RectD(0, 0, 50, 50));
			INode a = graph.CreateNode(group, new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(group, new RectD(0, 0, 30, 30));
			INode outside = graph.CreateNode(new RectD(0, 0, 30, 30));
			graph.CreateEdge(a, b);
			graph.CreateEdge(outside, a);

			Run(graph, null);

			RectD bounds = group.Layout.ToRectD();
			foreach (INode child in new[] { a, b })
			{
				RectD r = child.Layout.ToRectD();
				Assert.True(bounds.X <= r.X && bounds.Y <= r.Y && r.X + r.Width <= bounds.X + bounds.Width && r.Y + r.Height <= bounds.Y + bounds.Height, $"{r} outside {bounds}");
			}
			RectD o = outside.Layout.ToRectD();
			Assert.True(o.Y + o.Height <= bounds.Y || o.X + o.Width <= bounds.X || o.X >= bounds.X + bounds.Width, $"{o} inside {bounds}");
		}

		[Fact]
		public void CompactGroupPlacedAtBottomComesBelowTheOtherNodes()
		{
			var graph = new DefaultGraph();
			INode group = graph.CreateGroupNode(null, new RectD(0, 0, 50, 50));
			INode a = graph.CreateNode(group, new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(0, 0, 30, 30));
			graph.CreateEdge(a, b);
			var data = new HierarchicLayoutData();
			data.LayerConstraints.PlaceAtBottom(group);

			Run(graph, data, new HierarchicLayout { OrthogonalRouting = true, CompactGroups = true });

			Assert.True(b.Layout.Y + b.Layout.Height <= group.Layout.Y, $"{b.Layout} {group.Layout}");
		}

		[Fact]
		public void SelfLoopIsRoutedOrthogonallyOutsideItsNodeWithItsMinimumSegmentLengths()
		{
			var graph = Graph(2, out var n);
			graph.CreateEdge(n[0], n[1]);
			IEdge loop = graph.CreateEdge(n[1], n[1]);
			var data = new HierarchicLayoutData();
			data.EdgeLayoutDescriptors.Mapper[loop] = new EdgeLayoutDescriptor { MinimumFirstSegmentLength = 40, MinimumLastSegmentLength = 40 };

			Run(graph, data);

			AssertOrthogonal(loop);
			RectD r = n[1].Layout.ToRectD();
			Assert.All(loop.Bends, b => Assert.False(r.Contains(b.Location.ToPointD())));
			var path = Path(loop);
			Assert.True(path.Count >= 4);
			Assert.True((path[1] - path[0]).VectorLength >= 40 - 1e-6);
			Assert.True((path[path.Count - 1] - path[path.Count - 2]).VectorLength >= 40 - 1e-6);
		}

		[Fact]
		public void SelfLoopCalculatorDataSetsTheSelfLoopSegmentLengths()
		{
			var graph = Graph(2, out var n);
			graph.CreateEdge(n[0], n[1]);
			IEdge loop = graph.CreateEdge(n[1], n[1]);
			var data = new HierarchicLayoutData();
			data.SelfLoopCalculatorData.MinimumFirstSegmentLengths.Mapper[loop] = 60;
			data.SelfLoopCalculatorData.MinimumLastSegmentLengths.Mapper[loop] = 60;

			Run(graph, data);

			var path = Path(loop);
			Assert.True((path[1] - path[0]).VectorLength >= 60 - 1e-6);
			Assert.True((path[path.Count - 1] - path[path.Count - 2]).VectorLength >= 60 - 1e-6);
		}

		[Fact]
		public void PortOptimizerInstalledBetweenRunsIsKeptByTheNextRun()
		{
			var graph = Graph(2, out var n);
			graph.CreateEdge(n[0], n[1]);
			var layout = new HierarchicLayout { OrthogonalRouting = true };
			Run(graph, null, layout);
			var optimizer = new PortCandidateOptimizer();
			layout.HierarchicLayoutCore.PortConstraintOptimizer = optimizer;

			Run(graph, null, layout);

			Assert.Same(optimizer, layout.HierarchicLayoutCore.PortConstraintOptimizer);
		}

		[Fact]
		public void PortConstraintsPutTheEdgeEndsOnTheGivenSides()
		{
			var graph = Graph(2, out var n);
			IEdge edge = graph.CreateEdge(n[0], n[1]);
			var data = new HierarchicLayoutData();
			data.SourcePortConstraints.Mapper[edge] = PortConstraint.Create(PortSide.West);
			data.TargetPortConstraints.Mapper[edge] = PortConstraint.Create(PortSide.East);

			Run(graph, data);

			Assert.Equal(n[0].Layout.X, edge.SourcePort.GetLocation().X, 6);
			Assert.Equal(n[1].Layout.X + n[1].Layout.Width, edge.TargetPort.GetLocation().X, 6);
			AssertOrthogonal(edge);
		}

		[Fact]
		public void EdgeGroupSharesOnePortAtTheSource()
		{
			var graph = Graph(3, out var n);
			IEdge first = graph.CreateEdge(n[0], n[1]);
			IEdge second = graph.CreateEdge(n[0], n[2]);
			var data = new HierarchicLayoutData();
			data.SourceGroupIds.Mapper[first] = "g";
			data.SourceGroupIds.Mapper[second] = "g";

			Run(graph, data);

			Assert.Equal(first.SourcePort.GetLocation(), second.SourcePort.GetLocation());
		}

		[Fact]
		public void NegativeDirectednessLetsTheEdgePointUpwards()
		{
			var graph = Graph(3, out var n);
			IEdge down = graph.CreateEdge(n[0], n[1]);
			IEdge up = graph.CreateEdge(n[1], n[2]);
			var data = new HierarchicLayoutData();
			// 1 follows the edge, -1 goes against it (an unmapped edge counts 0: undirected)
			data.EdgeDirectedness.Mapper[down] = 1;
			data.EdgeDirectedness.Mapper[up] = -1;

			Run(graph, data);

			Assert.True(CenterY(n[0]) < CenterY(n[1]));
			Assert.True(CenterY(n[2]) < CenterY(n[1]));
		}

		[Fact]
		public void NodeHaloKeepsTheNeighbourAway()
		{
			var graph = Graph(3, out var n);
			graph.CreateEdge(n[0], n[1]);
			graph.CreateEdge(n[0], n[2]);
			var data = new HierarchicLayoutData();
			data.NodeHalos.Mapper[n[1]] = NodeHalo.Create(60);
			data.NodeHalos.Mapper[n[2]] = NodeHalo.Create(60);

			Run(graph, data);

			RectD left = n[1].Layout.X < n[2].Layout.X ? n[1].Layout.ToRectD() : n[2].Layout.ToRectD();
			RectD right = n[1].Layout.X < n[2].Layout.X ? n[2].Layout.ToRectD() : n[1].Layout.ToRectD();
			Assert.True(right.X - (left.X + left.Width) >= 120 - 1e-6, $"{left} {right}");
		}

		[Fact]
		public void PortCandidateChoosesTheSideOfTheEdgeEnd()
		{
			var graph = Graph(2, out var n);
			IEdge edge = graph.CreateEdge(n[0], n[1]);
			var data = new HierarchicLayoutData();
			data.SourcePortCandidates.Mapper[edge] = new List<PortCandidate> { PortCandidate.CreateCandidate(PortDirections.East) };

			Run(graph, data);

			Assert.Equal(n[0].Layout.X + n[0].Layout.Width, edge.SourcePort.GetLocation().X, 6);
			AssertOrthogonal(edge);
		}

		[Fact]
		public void PortGroupSharesOnePortAtTheSource()
		{
			var graph = Graph(4, out var n);
			IEdge first = graph.CreateEdge(n[0], n[1]);
			graph.CreateEdge(n[0], n[2]);
			IEdge last = graph.CreateEdge(n[0], n[3]);
			var data = new HierarchicLayoutData();
			data.SourcePortGroupIds.Mapper[first] = "p";
			data.SourcePortGroupIds.Mapper[last] = "p";

			Run(graph, data);

			Assert.Equal(first.SourcePort.GetLocation(), last.SourcePort.GetLocation());
		}

		[Fact]
		public void BusEdgesLeaveTheRootOnOneSharedSegment()
		{
			var graph = Graph(7, out var n);
			var edges = Enumerable.Range(1, 6).Select(i => graph.CreateEdge(n[0], n[i])).ToArray();
			var data = new HierarchicLayoutData();
			var bus = data.Buses.Add(new BusDescriptor());
			foreach (var edge in edges)
			{
				bus.Items.Add(edge);
			}

			Run(graph, data);

			Assert.Single(edges.Select(e => e.SourcePort.GetLocation()).Distinct());
			Assert.Single(edges.Select(e => e.Bends.First().Location.X).Distinct());
			// the children no longer fit one layer: the bus stacks them
			Assert.True(n.Skip(1).Select(CenterY).Distinct().Count() > 1);
		}

		[Fact]
		public void CriticalEdgePrioritiesDecideWhichCycleEdgeIsReversed()
		{
			var graph = Graph(3, out var n);
			IEdge low = graph.CreateEdge(n[0], n[1]);
			IEdge high1 = graph.CreateEdge(n[1], n[2]);
			IEdge high2 = graph.CreateEdge(n[2], n[0]);
			var data = new HierarchicLayoutData();
			data.CriticalEdgePriorities.Mapper[high1] = 1;
			data.CriticalEdgePriorities.Mapper[high2] = 1;

			Run(graph, data);

			// only the edge of lowest priority points upwards
			Assert.True(CenterY(n[0]) > CenterY(n[1]));
			Assert.True(CenterY(n[1]) < CenterY(n[2]) && CenterY(n[2]) < CenterY(n[0]));
		}

		[Fact]
		public void ThickEdgesGetMoreRoomBetweenTheLayers()
		{
			var thin = Graph(3, out var a);
			thin.CreateEdge(a[0], a[1]);
			thin.CreateEdge(a[0], a[2]);
			Run(thin, null);
			var thick = Graph(3, out var b);
			var data = new HierarchicLayoutData();
			data.EdgeThickness.Mapper[thick.CreateEdge(b[0], b[1])] = 20;
			data.EdgeThickness.Mapper[thick.CreateEdge(b[0], b[2])] = 20;

			Run(thick, data);

			Assert.True(CenterY(b[1]) - CenterY(b[0]) > CenterY(a[1]) - CenterY(a[0]));
		}

		[Fact]
		public void CriticalEdgeIsDrawnStraight()
		{
			var graph = Graph(4, out var n);
			graph.CreateEdge(n[0], n[1]);
			graph.CreateEdge(n[0], n[2]);
			IEdge critical = graph.CreateEdge(n[0], n[3]);
			var data = new HierarchicLayoutData();
			data.CriticalEdgePriorities.Mapper[critical] = 5;

			Run(graph, data);

			Assert.Equal(CenterX(n[0]), CenterX(n[3]), 6);
			Assert.Empty(critical.Bends);
		}

		[Fact]
		public void LabelOfALongEdgeStaysOffTheNodesOfItsLayer()
		{
			var graph = Graph(4, out var n);
			graph.CreateEdge(n[0], n[1]);
			graph.CreateEdge(n[1], n[2]);
			IEdge labelled = graph.CreateEdge(n[0], n[2]);
			graph.CreateEdge(n[0], n[3]);
			graph.CreateEdge(n[3], n[2]);
			ILabel label = graph.AddLabel(labelled, "label", new SizeD(40, 14));

			Run(graph, new HierarchicLayoutData(), new HierarchicLayout { OrthogonalRouting = true, IntegratedEdgeLabeling = true });

			// the label keeps the place the layout gave it on its edge, clear of d beside it
			RectD l = label.GetLayout().GetBounds();
			Assert.Contains(Path(labelled), p => p.X > l.X && p.X < l.X + l.Width);
			foreach (var node in n)
			{
				RectD r = node.Layout.ToRectD();
				Assert.False(l.X < r.X + r.Width && r.X < l.X + l.Width && l.Y < r.Y + r.Height && r.Y < l.Y + l.Height, $"label {l} over node {r}");
			}
		}

		[Fact]
		public void ARecursiveEdgeDummyLetsGoOfASameLayerEdgeItHandsOn()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
			try
			{
				var graph = new zaldaNia.Algorithms.Graph();
				Edge edge = graph.CreateEdge(graph.CreateNode(), graph.CreateNode());
				var dummy = new NodeDataTypes.RecursiveEdgeDummyNodeData(edge, null);

				dummy.SetCell(dummy.GetCell(edge));

				Assert.Equal(0, dummy.SameLayerEdgeCount());
			}
			finally
			{
				LicenseChecker.Result = null;
			}
		}
	}
}
