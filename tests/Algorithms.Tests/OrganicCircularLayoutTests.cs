using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Circular;
using zaldaNia.Layout.Organic;
using zaldaNia.Layout.Radial;
using zaldaNia.Layout.Tree;

namespace Algorithms.Tests
{
	/// <summary>
	/// The balloon, circular, radial and organic layouts run on an IGraph of the
	/// project's graph class through LayoutGraphAdapter.ApplyLayout, behind the licence check.
	/// </summary>
	[Collection("Licence")]
	public class OrganicCircularLayoutTests : IDisposable
	{
		public OrganicCircularLayoutTests()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
		}

		public void Dispose()
		{
			LicenseChecker.Result = null;
		}

		private static double Distance(INode a, INode b)
		{
			PointD ca = a.Layout.GetCenter(), cb = b.Layout.GetCenter();
			return Math.Sqrt((ca.X - cb.X) * (ca.X - cb.X) + (ca.Y - cb.Y) * (ca.Y - cb.Y));
		}

		private static void AssertNoOverlaps(IGraph graph)
		{
			INode[] nodes = graph.Nodes.ToArray();
			for (int i = 0; i < nodes.Length; i++)
			{
				for (int j = i + 1; j < nodes.Length; j++)
				{
					RectD a = nodes[i].Layout.ToRectD(), b = nodes[j].Layout.ToRectD();
					bool overlap = a.X < b.X + b.Width && b.X < a.X + a.Width && a.Y < b.Y + b.Height && b.Y < a.Y + a.Height;
					Assert.False(overlap, "nodes " + i + " and " + j + " overlap");
				}
			}
		}

		[Fact]
		public void BalloonLayoutPutsTheChildrenOfANodeAroundIt()
		{
			var graph = new DefaultGraph();
			INode root = graph.CreateNode(new RectD(0, 0, 30, 30));
			var children = new List<INode>();
			for (int i = 0; i < 4; i++)
			{
				INode child = graph.CreateNode(new RectD(0, 0, 30, 30));
				graph.CreateEdge(root, child);
				children.Add(child);
				for (int j = 0; j < 2; j++)
				{
					graph.CreateEdge(child, graph.CreateNode(new RectD(0, 0, 30, 30)));
				}
			}
			var data = new BalloonLayoutData();
			data.TreeRoot.Item = root;

			LayoutGraphAdapter.ApplyLayout(graph, new BalloonLayout(), data);

			AssertNoOverlaps(graph);
			// the root's children stand on one circle around it, at four different angles
			double radius = Distance(root, children[0]);
			Assert.True(radius > 30);
			Assert.All(children, c => Assert.Equal(radius, Distance(root, c), 1));
			Assert.Equal(4, children.Select(c => Math.Round(Math.Atan2(c.Layout.GetCenter().Y - root.Layout.GetCenter().Y, c.Layout.GetCenter().X - root.Layout.GetCenter().X), 2)).Distinct().Count());
		}

		private static INode[] Cycle(DefaultGraph graph, int count, double x)
		{
			INode[] nodes = new INode[count];
			for (int i = 0; i < count; i++)
			{
				nodes[i] = graph.CreateNode(new RectD(x + 7 * i, 3 * i, 30, 30));
				if (i > 0)
				{
					graph.CreateEdge(nodes[i - 1], nodes[i]);
				}
			}
			graph.CreateEdge(nodes[count - 1], nodes[0]);
			return nodes;
		}

		[Fact]
		public void BalloonLayoutRejectsAGraphWithACycle()
		{
			var graph = new DefaultGraph();
			Cycle(graph, 3, 0);

			Assert.Throws<InvalidGraphStructureException>(() => LayoutGraphAdapter.ApplyLayout(graph, new BalloonLayout(), new BalloonLayoutData()));
		}

		/// <summary>
		/// The nodes' centres lie on one circle (through the first three of them, which need not be
		/// spread evenly); returns its centre.
		/// </summary>
		private static PointD AssertOnOneCircle(IEnumerable<INode> nodes)
		{
			PointD[] p = nodes.Select(n => n.Layout.GetCenter()).ToArray();
			double ax = p[0].X, ay = p[0].Y, bx = p[1].X, by = p[1].Y, cx = p[2].X, cy = p[2].Y;
			double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
			double ux = ((ax * ax + ay * ay) * (by - cy) + (bx * bx + by * by) * (cy - ay) + (cx * cx + cy * cy) * (ay - by)) / d;
			double uy = ((ax * ax + ay * ay) * (cx - bx) + (bx * bx + by * by) * (ax - cx) + (cx * cx + cy * cy) * (bx - ax)) / d;
			double[] radii = p.Select(q => Math.Sqrt((q.X - ux) * (q.X - ux) + (q.Y - uy) * (q.Y - uy))).ToArray();
			Assert.True(radii[0] > 30);
			Assert.All(radii, r => Assert.Equal(radii[0], r, 1));
			return new PointD(ux, uy);
		}

		[Fact]
		public void CircularLayoutPutsTheNodesOfACycleOnACircle()
		{
			var graph = new DefaultGraph();
			INode[] cycle = Cycle(graph, 6, 0);
			var data = new CircularLayoutData();
			IMapper<INode, int> circleIds = data.CircleIds;

			LayoutGraphAdapter.ApplyLayout(graph, new CircularLayout(), data);

			AssertNoOverlaps(graph);
			AssertOnOneCircle(cycle);
			// the mapper read before any was set gets the circle ids
			Assert.Equal(cycle.Length, ((DictionaryMapper<INode, int>)circleIds).Entries.Count());
			Assert.Single(cycle.Select(n => circleIds[n]).Distinct());
		}

		[Fact]
		public void CircularLayoutPutsEachCustomGroupOnACircleOfItsOwnAndWritesTheCircleIds()
		{
			var graph = new DefaultGraph();
			INode[] first = Cycle(graph, 5, 0);
			INode[] second = Cycle(graph, 4, 50);
			graph.CreateEdge(first[0], second[0]);
			var data = new CircularLayoutData();
			foreach (INode node in first)
			{
				data.CustomGroups.Mapper[node] = "first";
			}
			foreach (INode node in second)
			{
				data.CustomGroups.Mapper[node] = "second";
			}
			var circleIds = new DictionaryMapper<INode, int>();
			data.CircleIds = circleIds;

			LayoutGraphAdapter.ApplyLayout(graph, new CircularLayout { LayoutStyle = LayoutStyle.CustomGroups }, data);

			AssertNoOverlaps(graph);
			AssertOnOneCircle(first);
			AssertOnOneCircle(second);
			// the layout writes back the circle each node stands on
			Assert.Single(first.Select(n => circleIds[n]).Distinct());
			Assert.Single(second.Select(n => circleIds[n]).Distinct());
			Assert.NotEqual(circleIds[first[0]], circleIds[second[0]]);
		}

		[Fact]
		public void OrganicLayoutSpreadsTheGraphAtThePreferredEdgeLength()
		{
			var graph = new DefaultGraph();
			INode[] cycle = Cycle(graph, 6, 0);
			INode hub = graph.CreateNode(new RectD(5, 5, 30, 30));
			foreach (INode node in cycle)
			{
				graph.CreateEdge(hub, node);
			}
			var data = new OrganicLayoutData();
			data.PreferredEdgeLengths.Constant = 80;

			LayoutGraphAdapter.ApplyLayout(graph, new OrganicLayout { Deterministic = true }, data);

			AssertNoOverlaps(graph);
			// twice the layout's own default of 40, between the nodes' centres
			Assert.All(graph.Edges, edge => Assert.InRange(Distance(edge.GetSourceNode(), edge.GetTargetNode()), 64, 96));
		}

		[Fact]
		public void OrganicLayoutKeepsTheNodesInsideAnEllipticalCage()
		{
			var graph = new DefaultGraph();
			INode[] cycle = Cycle(graph, 6, 0);
			var layout = new OrganicLayout { Deterministic = true, OutputRestriction = OutputRestriction.CreateEllipticalCageRestriction(0, 0, 150, 120) };

			LayoutGraphAdapter.ApplyLayout(graph, layout, new OrganicLayoutData());

			// every node's centre stays within the cage's box grown by the 40-unit margin
			Assert.All(cycle, n => Assert.InRange(n.Layout.GetCenter().X, -40, 190));
			Assert.All(cycle, n => Assert.InRange(n.Layout.GetCenter().Y, -40, 160));
		}

		[Fact]
		public void OrganicLayoutKeepsTheMinimumNodeDistance()
		{
			var graph = new DefaultGraph();
			INode hub = graph.CreateNode(new RectD(0, 0, 30, 30));
			for (int i = 0; i < 8; i++)
			{
				graph.CreateEdge(hub, graph.CreateNode(new RectD(5 * i, 5, 30, 30)));
			}
			var data = new OrganicLayoutData();
			data.PreferredEdgeLengths.Constant = 40;
			data.MinimumNodeDistances.Constant = 40;

			LayoutGraphAdapter.ApplyLayout(graph, new OrganicLayout { Deterministic = true }, data);

			// the eight leaves do not fit around the hub at the short edge length without coming
			// closer than 40 to each other (without the distances the gap is about 10), so the
			// edges grow instead
			INode[] nodes = graph.Nodes.ToArray();
			for (int i = 0; i < nodes.Length; i++)
			{
				for (int j = i + 1; j < nodes.Length; j++)
				{
					Assert.True(Distance(nodes[i], nodes[j]) - 30 >= 38, "nodes " + i + " and " + j + " are too close");
				}
			}
		}

		[Fact]
		public void OrganicLayoutWithASubsetScopeMovesOnlyTheAffectedNodes()
		{
			var graph = new DefaultGraph();
			INode[] cycle = Cycle(graph, 5, 0);
			for (int i = 0; i < cycle.Length; i++)
			{
				graph.SetNodeLayout(cycle[i], new RectD(200 * Math.Cos(i * 2 * Math.PI / 5), 200 * Math.Sin(i * 2 * Math.PI / 5), 30, 30));
			}
			INode added = graph.CreateNode(new RectD(500, 500, 30, 30));
			graph.CreateEdge(cycle[0], added);
			RectD[] before = cycle.Select(n => n.Layout.ToRectD()).ToArray();
			var data = new OrganicLayoutData();
			data.AffectedNodes.Items.Add(added);

			LayoutGraphAdapter.ApplyLayout(graph, new OrganicLayout { Scope = Scope.Subset }, data);

			for (int i = 0; i < cycle.Length; i++)
			{
				Assert.Equal(before[i].X, cycle[i].Layout.X, 6);
				Assert.Equal(before[i].Y, cycle[i].Layout.Y, 6);
			}
			Assert.NotEqual(new RectD(500, 500, 30, 30), added.Layout.ToRectD());
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void OrganicLayoutKeepsTheComponentSpacingAfterASubsetRun()
		{
			var graph = new DefaultGraph();
			INode first = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode second = graph.CreateNode(new RectD(35, 0, 30, 30));
			var layout = new OrganicLayout { Deterministic = true, SmartComponentLayout = true, Scope = Scope.Subset };
			((ComponentLayout) layout.ComponentLayout).ComponentSpacing = 100;
			var data = new OrganicLayoutData();
			data.AffectedNodes.Items.Add(second);

			LayoutGraphAdapter.ApplyLayout(graph, layout, data);
			layout.Scope = Scope.All;
			LayoutGraphAdapter.ApplyLayout(graph, layout, new OrganicLayoutData());

			// the subset run sets the spacing to the minimum node distance (0) for its own use only;
			// the second run places the two one-node components 100 apart again
			RectD a = first.Layout.ToRectD(), b = second.Layout.ToRectD();
			double gap = Math.Max(Math.Max(a.X - b.X - b.Width, b.X - a.X - a.Width), Math.Max(a.Y - b.Y - b.Height, b.Y - a.Y - a.Height));
			Assert.True(gap >= 99, "gap " + gap);
		}

		[Fact]
		public void RadialLayoutPutsTheCenterInTheMiddleAndTheOthersOnCirclesByDistance()
		{
			var graph = new DefaultGraph();
			INode center = graph.CreateNode(new RectD(0, 0, 30, 30));
			var children = new List<INode>();
			var grandChildren = new List<INode>();
			for (int i = 0; i < 3; i++)
			{
				INode child = graph.CreateNode(new RectD(0, 0, 30, 30));
				graph.CreateEdge(center, child);
				children.Add(child);
				for (int j = 0; j < 2; j++)
				{
					INode grandChild = graph.CreateNode(new RectD(0, 0, 30, 30));
					graph.CreateEdge(child, grandChild);
					grandChildren.Add(grandChild);
				}
			}
			var data = new RadialLayoutData();
			data.CenterNodes.Items.Add(center);

			LayoutGraphAdapter.ApplyLayout(graph, new RadialLayout { CenterNodesPolicy = CenterNodesPolicy.Custom }, data);

			AssertNoOverlaps(graph);
			double inner = Distance(center, children[0]), outer = Distance(center, grandChildren[0]);
			Assert.True(inner > 30);
			Assert.True(outer > inner + 30);
			Assert.All(children, c => Assert.Equal(inner, Distance(center, c), 1));
			Assert.All(grandChildren, c => Assert.Equal(outer, Distance(center, c), 1));
		}

		[Fact]
		public void CircularLayoutPutsEachBiconnectedComponentOnACircleOfItsOwn()
		{
			// two cycles that share the node left[0]: two biconnected components; the shared node
			// goes on one of the two circles
			var graph = new DefaultGraph();
			INode[] left = Cycle(graph, 5, 0);
			INode[] right = new INode[5];
			right[0] = left[0];
			for (int i = 1; i < 5; i++)
			{
				right[i] = graph.CreateNode(new RectD(60 + 5 * i, 40, 30, 30));
				graph.CreateEdge(right[i - 1], right[i]);
			}
			graph.CreateEdge(right[4], right[0]);

			LayoutGraphAdapter.ApplyLayout(graph, new CircularLayout(), new CircularLayoutData());

			AssertNoOverlaps(graph);
			PointD leftCenter = AssertOnOneCircle(left.Skip(1));
			PointD rightCenter = AssertOnOneCircle(right.Skip(1));
			Assert.True(Math.Abs(leftCenter.X - rightCenter.X) + Math.Abs(leftCenter.Y - rightCenter.Y) > 30);
		}

		[Fact]
		public void CircularLayoutWithSingleCyclePutsATreeOnOneCircle()
		{
			var graph = new DefaultGraph();
			INode root = graph.CreateNode(new RectD(0, 0, 30, 30));
			var nodes = new List<INode> { root };
			for (int i = 0; i < 5; i++)
			{
				INode child = graph.CreateNode(new RectD(10 * i, 40, 30, 30));
				graph.CreateEdge(nodes[i / 2], child);
				nodes.Add(child);
			}

			LayoutGraphAdapter.ApplyLayout(graph, new CircularLayout { LayoutStyle = LayoutStyle.SingleCycle }, new CircularLayoutData());

			AssertNoOverlaps(graph);
			AssertOnOneCircle(nodes);
		}
		[Fact]
		public void CircularLayoutWithDiskStylePlacesSomeNodesInsideTheCircle()
		{
			// one dense biconnected partition of ten nodes
			var graph = new DefaultGraph();
			INode[] nodes = Cycle(graph, 10, 0);
			for (int i = 0; i < 10; i++)
			{
				for (int j = i + 2; j < 10; j++)
				{
					if ((i + j) % 3 == 0)
					{
						graph.CreateEdge(nodes[i], nodes[j]);
					}
				}
			}

			LayoutGraphAdapter.ApplyLayout(graph, new CircularLayout { PartitionStyle = PartitionStyle.Disk }, new CircularLayoutData());

			AssertNoOverlaps(graph);
			double cx = nodes.Average(n => n.Layout.GetCenter().X), cy = nodes.Average(n => n.Layout.GetCenter().Y);
			double[] radii = nodes.Select(n => Math.Sqrt(Math.Pow(n.Layout.GetCenter().X - cx, 2) + Math.Pow(n.Layout.GetCenter().Y - cy, 2))).ToArray();
			// unlike the cycle style, a node stands near the middle of the disk
			Assert.Contains(radii, r => r < radii.Max() / 2);
		}

		[Fact]
		public void RadialPlacementGivesEveryNodeAPointWhenTwoNodesShareOneSpot()
		{
			// b and c stand on one spot, so b always ties with c and comes first
			var graph = new DefaultLayoutGraph();
			Node a = graph.CreateNode(), b = graph.CreateNode(), c = graph.CreateNode();
			graph.SetCenter(b, 100, 0);
			graph.SetCenter(c, 100, 0);
			var placement = new RadialLayoutAlgorithm();

			placement.ApplyLayout(graph);

			Assert.Equal(3, placement.GetPlacedNodes().Count);
		}

		[Fact]
		public void ClassicOrganicLayoutLaysOutAFlatGraphAfterAGroupedRunWithNothingToMove()
		{
			// no node is affected, so the grouped run stops before moving anything
			var layout = new ClassicOrganicLayout { Scope = Scope.Subset };
			var grouped = new DefaultLayoutGraph();
			Node group = grouped.CreateNode(), a = grouped.CreateNode(), b = grouped.CreateNode();
			grouped.CreateEdge(a, b);
			grouped.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateNodeDataProvider(new[] { true, false, false }));
			grouped.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateNodeDataProvider(new object[] { group, a, b }));
			grouped.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateNodeDataProvider(new object[] { null, group, group }));
			grouped.AddDataProvider(ClassicOrganicLayout.AffectedNodesDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(false));
			layout.ApplyLayout(grouped);

			var flat = new DefaultLayoutGraph();
			Node[] chain = Enumerable.Range(0, 6).Select(i => flat.CreateNode()).ToArray();
			for (int i = 0; i < 5; i++)
			{
				flat.SetSize(chain[i], 30, 30);
				flat.CreateEdge(chain[i], chain[i + 1]);
			}
			layout.Scope = Scope.All;
			layout.ApplyLayout(flat);

			Assert.True(flat.GetCenter(chain[0]).DistanceTo(flat.GetCenter(chain[5])) > 0);
		}

		private sealed class FailingTask : IExecutable
		{
			public void Execute() { throw new InvalidOperationException("task failed"); }
		}

		[Fact]
		public void ParallelExecutorReportsTaskExceptionToCaller()
		{
			IBatchProcessor executor = ExecutionStrategy.Parallel.CreateExecutor();
			Assert.Throws<InvalidOperationException>(() => executor.Process(new List<object> { new FailingTask() }));
		}
	}
}
