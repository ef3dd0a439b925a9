using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Genealogy;
using zaldaNia.Layout.SeriesParallel;
using zaldaNia.Layout.Tree;
using static Algorithms.Tests.HierarchicLayoutTests;

namespace Algorithms.Tests
{

	// Aspect-ratio tree, tree map, series-parallel and family tree
	// layouts on an IGraph (licence set in LayoutJobsTests' constructor).
	public partial class LayoutJobsTests
	{
		[Fact]
		public void SeriesParallelLayoutLaysOutASeriesParallelGraph()
		{
			// s -> x, then x -> a -> t, x -> b -> c -> t and x -> t side by side
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 6).Select(i => graph.CreateNode(new RectD(i * 37, i * 11, 30, 30))).ToArray();
			INode s = n[0], x = n[1], a = n[2], b = n[3], c = n[4], t = n[5];
			IEdge[] edges = { graph.CreateEdge(s, x), graph.CreateEdge(x, a), graph.CreateEdge(a, t), graph.CreateEdge(x, b), graph.CreateEdge(b, c), graph.CreateEdge(c, t), graph.CreateEdge(x, t) };

			LayoutGraphAdapter.ApplyLayout(graph, new SeriesParallelLayout(), new SeriesParallelLayoutData());

			// every edge leads downwards, orthogonally, from the bottom of its source to the top of
			// its target, and passes no other node
			foreach (IEdge e in edges)
			{
				INode from = e.GetSourceNode(), to = e.GetTargetNode();
				Assert.True(from.Layout.Y + from.Layout.Height < to.Layout.Y, e + " does not lead downwards");
				AssertOrthogonal(e);
				List<PointD> path = Path(e);
				Assert.True(path.Zip(path.Skip(1), (p, q) => q.Y >= p.Y).All(down => down), e + " turns upwards");
				Assert.Equal(from.Layout.Y + from.Layout.Height, path[0].Y, 6);
				Assert.Equal(to.Layout.Y, path.Last().Y, 6);
				Assert.All(n.Where(v => v != from && v != to), v => Assert.False(PathCrosses(e, v.Layout.ToRectD()), e + " crosses " + v));
			}
			for (int i = 0; i < n.Length; i++)
			{
				for (int j = i + 1; j < n.Length; j++)
				{
					Assert.False(Overlap(n[i], n[j]));
				}
			}
			// the branches lie side by side between x and t
			Assert.True(a.Layout.X + 30 <= b.Layout.X || b.Layout.X + 30 <= a.Layout.X);
		}

		[Fact]
		public void SeriesParallelLayoutDataOrdersTheBranchesByTheOutEdgeComparers()
		{
			// a -> b -> d and a -> c -> d; the comparer puts the edge to c first
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 4).Select(i => graph.CreateNode(new RectD(i * 40, 0, 30, 30))).ToArray();
			IEdge ab = graph.CreateEdge(n[0], n[1]), ac = graph.CreateEdge(n[0], n[2]);
			graph.CreateEdge(n[1], n[3]);
			graph.CreateEdge(n[2], n[3]);
			var data = new SeriesParallelLayoutData();
			data.OutEdgeComparers.Delegate = v => (e1, e2) => (e1 == ac ? 0 : 1).CompareTo(e2 == ac ? 0 : 1);

			LayoutGraphAdapter.ApplyLayout(graph, new SeriesParallelLayout(), data);

			Assert.True(n[2].Layout.X + 30 <= n[1].Layout.X, "c is not left of b");
			Assert.Equal(n[1].Layout.Y, n[2].Layout.Y, 6);
		}

		[Fact]
		public void SeriesParallelLayoutRemovesItsDummyNodesWhenItRejectsTheGraph()
		{
			// one edge, from a group node with a child: padded with a dummy sink, still not decomposable
			var graph = new DefaultLayoutGraph();
			Node group = graph.CreateNode(), child = graph.CreateNode(), x = graph.CreateNode();
			graph.CreateEdge(group, x);
			INodeMap groups = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap(), ids = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap(), parents = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			groups.SetBool(group, true);
			foreach (Node v in new[] { group, child, x })
			{
				ids.Set(v, v);
			}
			parents.Set(child, group);
			graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, groups);
			graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey, ids);
			graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, parents);

			Assert.Throws<InvalidGraphStructureException>(() => new SeriesParallelLayout().ApplyLayout(graph));

			Assert.Equal(3, graph.NodeCount);
			Assert.Equal(1, graph.EdgeCount);
			Assert.Same(ids, graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey));
		}

		[Fact]
		public void SeriesParallelOctilinearEdgesIntoASinkWithForksAtTheNodeLeadDownwards()
		{
			// a -> b -> d and a -> c -> d; only d has its forks at the node
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 4).Select(i => graph.CreateNode(new RectD(i * 40, 0, 30, 30))).ToArray();
			IEdge[] edges = { graph.CreateEdge(n[0], n[1]), graph.CreateEdge(n[0], n[2]), graph.CreateEdge(n[1], n[3]), graph.CreateEdge(n[2], n[3]) };
			var data = new SeriesParallelLayoutData();
			data.PortAssignments.Mapper[n[3]] = new zaldaNia.Layout.SeriesParallel.DefaultPortAssignment { ForkStyle = ForkStyle.AtNode };

			LayoutGraphAdapter.ApplyLayout(graph, new SeriesParallelLayout { RoutingStyle = zaldaNia.Layout.SeriesParallel.RoutingStyle.Octilinear }, data);

			foreach (IEdge e in edges)
			{
				List<PointD> path = Path(e);
				Assert.True(path.Zip(path.Skip(1), (p, q) => q.Y >= p.Y - 1e-6).All(down => down), e + " turns upwards: " + string.Join(" ", path));
			}
		}

		[Fact]
		public void SeriesParallelLayoutRejectsAGraphThatIsNotSeriesParallel()
		{
			// the bridge a -> b between two parallel branches makes it no series-parallel graph
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 4).Select(i => graph.CreateNode(new RectD(i * 40, 0, 30, 30))).ToArray();
			graph.CreateEdge(n[0], n[1]);
			graph.CreateEdge(n[0], n[2]);
			graph.CreateEdge(n[1], n[2]);
			graph.CreateEdge(n[1], n[3]);
			graph.CreateEdge(n[2], n[3]);

			Assert.Throws<InvalidGraphStructureException>(() =>
				LayoutGraphAdapter.ApplyLayout(graph, new SeriesParallelLayout(), new SeriesParallelLayoutData()));
			Assert.Equal(new RectD(40, 0, 30, 30), n[1].Layout.ToRectD());
		}

		private static DefaultGraph SmallTree(out INode root, out INode[] leaves)
		{
			// root -> inner -> three leaves, root -> one more leaf
			var graph = new DefaultGraph();
			root = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode inner = graph.CreateNode(new RectD(0, 0, 30, 30));
			graph.CreateEdge(root, inner);
			leaves = new INode[4];
			for (int i = 0; i < 4; i++)
			{
				leaves[i] = graph.CreateNode(new RectD(0, 0, 30, 30));
				graph.CreateEdge(i < 3 ? inner : root, leaves[i]);
			}
			return graph;
		}

		[Fact]
		public void AspectRatioTreeLayoutLaysOutATreeWithoutOverlaps()
		{
			DefaultGraph graph = SmallTree(out INode root, out INode[] leaves);

			LayoutGraphAdapter.ApplyLayout(graph, new AspectRatioTreeLayout(), new AspectRatioTreeLayoutData());

			INode[] nodes = graph.Nodes.ToArray();
			for (int i = 0; i < nodes.Length; i++)
			{
				for (int j = i + 1; j < nodes.Length; j++)
				{
					Assert.False(Overlap(nodes[i], nodes[j]));
				}
			}
			// the root comes first: no node lies above it or left of it, and every edge ends at its nodes
			Assert.All(nodes, v => Assert.True(v.Layout.Y >= root.Layout.Y && v.Layout.X >= root.Layout.X));
			foreach (IEdge e in graph.Edges)
			{
				List<PointD> path = Path(e);
				AssertOrthogonal(e);
				Assert.True(e.GetSourceNode().Layout.ToRectD().Contains(path[0]) || OnBorder(e.GetSourceNode(), path[0]));
				Assert.True(e.GetTargetNode().Layout.ToRectD().Contains(path.Last()) || OnBorder(e.GetTargetNode(), path.Last()));
			}
		}

		private static bool OnBorder(INode v, PointD p)
		{
			RectD r = v.Layout.ToRectD();
			return p.X >= r.X - 1e-6 && p.X <= r.X + r.Width + 1e-6 && p.Y >= r.Y - 1e-6 && p.Y <= r.Y + r.Height + 1e-6;
		}

		[Fact]
		public void AspectRatioTreeLayoutRejectsAGraphThatIsNotATree()
		{
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 3).Select(i => graph.CreateNode(new RectD(i * 40, 0, 30, 30))).ToArray();
			graph.CreateEdge(n[0], n[1]);
			graph.CreateEdge(n[1], n[2]);
			graph.CreateEdge(n[2], n[0]);

			Assert.Throws<InvalidGraphStructureException>(() =>
				LayoutGraphAdapter.ApplyLayout(graph, new AspectRatioTreeLayout(), new AspectRatioTreeLayoutData()));
		}

		[Fact]
		public void AspectRatioTreeLayoutDataPlacesEachRootOnTopOfItsSubtree()
		{
			// root -> a -> a1 -> a2 (tall and narrow) beside root -> b -> three leaves (wide)
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 8).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
			INode root = n[0];
			foreach (var (from, to) in new[] { (0, 1), (1, 2), (2, 3), (0, 4), (4, 5), (4, 6), (4, 7) })
			{
				graph.CreateEdge(n[from], n[to]);
			}
			var data = new AspectRatioTreeLayoutData();
			data.RootPlacements.Delegate = v => RootPlacement.Top;

			LayoutGraphAdapter.ApplyLayout(graph, new AspectRatioTreeLayout(), data);

			// every child lies below its parent, subtrees keep apart, and each root is centred above
			// its subtree
			foreach (IEdge e in graph.Edges)
			{
				Assert.True(e.GetTargetNode().Layout.Y >= e.GetSourceNode().Layout.Y + e.GetSourceNode().Layout.Height);
			}
			for (int i = 0; i < n.Length; i++)
			{
				for (int j = i + 1; j < n.Length; j++)
				{
					Assert.False(Overlap(n[i], n[j]), n[i] + " overlaps " + n[j]);
				}
			}
			Assert.Equal((n[5].Layout.X + n[7].Layout.X + 30) / 2, n[4].Layout.GetCenter().X, 6);
			INode[] others = graph.Nodes.Where(v => v != root).ToArray();
			double left = others.Min(v => v.Layout.X), right = others.Max(v => v.Layout.X + v.Layout.Width);
			Assert.Equal((left + right) / 2, root.Layout.GetCenter().X, 6);
		}

		[Fact]
		public void AspectRatioTreeLayoutLaysOutASingleTopPlacedRoot()
		{
			// the lone root is a leaf, so it has no extent of its own children
			var graph = new DefaultGraph();
			INode root = graph.CreateNode(new RectD(0, 0, 30, 30));
			var data = new AspectRatioTreeLayoutData();
			data.RootPlacements.Delegate = v => RootPlacement.Top;

			LayoutGraphAdapter.ApplyLayout(graph, new AspectRatioTreeLayout(), data);

			Assert.Equal(30, root.Layout.Width, 6);
			Assert.Equal(30, root.Layout.Height, 6);
		}

		[Fact]
		public void TreeMapLayoutNestsRectanglesSizedByWeight()
		{
			DefaultGraph graph = SmallTree(out INode root, out INode[] leaves);
			INode inner = graph.Nodes.First(v => v != root && !leaves.Contains(v));
			var data = new TreeMapLayoutData();
			double[] weights = { 1, 1, 2, 4 };
			data.NodeWeights.Delegate = v => v == root || v == inner ? 0 : weights[Array.IndexOf(leaves, v)];

			LayoutGraphAdapter.ApplyLayout(graph, new TreeMapLayout { Spacing = 0 }, data);

			// each child lies inside its parent, siblings apart, and a leaf's area follows its weight
			foreach (IEdge e in graph.Edges)
			{
				Assert.True(Inside(e.GetTargetNode(), e.GetSourceNode()), e + ": child outside its parent");
			}
			for (int i = 0; i < leaves.Length; i++)
			{
				for (int j = i + 1; j < leaves.Length; j++)
				{
					Assert.False(Overlap(leaves[i], leaves[j]));
				}
			}
			Func<INode, double> area = v => v.Layout.Width * v.Layout.Height;
			Assert.Equal(2.0, area(leaves[2]) / area(leaves[0]), 1);
			Assert.Equal(1.0, area(leaves[3]) / area(inner), 1);
		}

		[Fact]
		public void TreeMapLayoutWeighsEachLeafOneWithoutWeights()
		{
			DefaultGraph graph = SmallTree(out INode root, out INode[] leaves);
			INode inner = graph.Nodes.First(v => v != root && !leaves.Contains(v));

			LayoutGraphAdapter.ApplyLayout(graph, new TreeMapLayout { Spacing = 0 }, new TreeMapLayoutData());

			// three leaves under the inner node against one beside it
			Assert.Equal(3.0, inner.Layout.Width * inner.Layout.Height / (leaves[3].Layout.Width * leaves[3].Layout.Height), 1);
		}

		[Fact]
		public void TreeMapLayoutCanBeReusedAfterAGraphWithSeveralTopLevelNodes()
		{
			// the first run adds and removes a helper root and its edges, the second must not
			// remove them again
			var layout = new TreeMapLayout { Spacing = 0 };
			var forest = new DefaultGraph();
			forest.CreateNode(new RectD(0, 0, 30, 30));
			forest.CreateNode(new RectD(50, 0, 30, 30));
			LayoutGraphAdapter.ApplyLayout(forest, layout, new TreeMapLayoutData());
			DefaultGraph graph = SmallTree(out INode root, out INode[] leaves);
			INode inner = graph.Nodes.First(v => v != root && !leaves.Contains(v));

			LayoutGraphAdapter.ApplyLayout(graph, layout, new TreeMapLayoutData());

			Assert.Equal(3.0, inner.Layout.Width * inner.Layout.Height / (leaves[3].Layout.Width * leaves[3].Layout.Height), 1);
		}

		[Fact]
		public void TreeMapLayoutRejectsALeafOfWeightZero()
		{
			DefaultGraph graph = SmallTree(out INode root, out INode[] leaves);
			var data = new TreeMapLayoutData();
			data.NodeWeights.Delegate = v => v == leaves[1] ? 0 : 1;

			Assert.Throws<ArgumentException>(() => LayoutGraphAdapter.ApplyLayout(graph, new TreeMapLayout(), data));
		}

		private static DefaultGraph Family(out INode father, out INode mother, out INode family, out INode[] kids, out FamilyTreeLayoutData data)
		{
			var graph = new DefaultGraph();
			father = graph.CreateNode(new RectD(0, 0, 30, 30));
			mother = graph.CreateNode(new RectD(50, 0, 30, 30));
			family = graph.CreateNode(new RectD(100, 0, 10, 10));
			kids = new[] { graph.CreateNode(new RectD(150, 0, 30, 30)), graph.CreateNode(new RectD(200, 0, 30, 30)) };
			graph.CreateEdge(father, family);
			graph.CreateEdge(mother, family);
			graph.CreateEdge(family, kids[0]);
			graph.CreateEdge(family, kids[1]);
			var types = new Dictionary<INode, FamilyType>
			{
				{ father, FamilyType.Male }, { mother, FamilyType.Female }, { family, FamilyType.Family },
				{ kids[0], FamilyType.Female }, { kids[1], FamilyType.Male }
			};
			data = new FamilyTreeLayoutData();
			data.FamilyTypes.Delegate = v => types[v];
			return graph;
		}

		[Fact]
		public void FamilyTreeLayoutPutsPartnersSideBySideAndTheirChildrenBelow()
		{
			DefaultGraph graph = Family(out INode father, out INode mother, out INode family, out INode[] kids, out FamilyTreeLayoutData data);

			LayoutGraphAdapter.ApplyLayout(graph, new FamilyTreeLayout(), data);

			// the partners share a row with the family node between them; the children come below
			Assert.Equal(father.Layout.GetCenter().Y, mother.Layout.GetCenter().Y, 6);
			double left = Math.Min(father.Layout.GetCenter().X, mother.Layout.GetCenter().X);
			double right = Math.Max(father.Layout.GetCenter().X, mother.Layout.GetCenter().X);
			Assert.InRange(family.Layout.GetCenter().X, left, right);
			Assert.All(kids, k => Assert.True(k.Layout.Y >= father.Layout.Y + father.Layout.Height, k + " is not below its parents"));
			INode[] nodes = graph.Nodes.ToArray();
			for (int i = 0; i < nodes.Length; i++)
			{
				for (int j = i + 1; j < nodes.Length; j++)
				{
					Assert.False(Overlap(nodes[i], nodes[j]));
				}
			}
		}

		[Fact]
		public void FamilyTreeLayoutRejectsADirectLinkBetweenIndividuals()
		{
			DefaultGraph graph = Family(out INode father, out INode mother, out INode family, out INode[] kids, out FamilyTreeLayoutData data);
			graph.CreateEdge(father, mother);

			Assert.Throws<InvalidGraphStructureException>(() => LayoutGraphAdapter.ApplyLayout(graph, new FamilyTreeLayout(), data));
		}

		[Fact]
		public void FamilyTreeLayoutNeedsFamilyTypes()
		{
			DefaultGraph graph = Family(out INode father, out INode mother, out INode family, out INode[] kids, out FamilyTreeLayoutData data);

			Assert.Throws<InvalidOperationException>(() =>
				LayoutGraphAdapter.ApplyLayout(graph, new FamilyTreeLayout(), new FamilyTreeLayoutData()));
		}

		[Fact]
		public void FamilyTreeLayoutAcceptsAWrappedHierarchicTopLayout()
		{
			DefaultGraph graph = Family(out INode father, out INode mother, out INode family, out INode[] kids, out FamilyTreeLayoutData data);
			var layout = new FamilyTreeLayout { TopLayout = new OrientationLayout(new zaldaNia.Layout.Hierarchic.HierarchicLayout()) };

			LayoutGraphAdapter.ApplyLayout(graph, layout, data);

			Assert.Equal(father.Layout.GetCenter().Y, mother.Layout.GetCenter().Y, 6);
		}

		[Fact]
		public void GridNodePlacerSketchOrderCallsChildrenAtOnePlaceEqual()
		{
			// two children of one root, both at the origin and in the same row
			var graph = new DefaultLayoutGraph();
			Node root = graph.CreateNode(), a = graph.CreateNode(), b = graph.CreateNode();
			Edge ea = graph.CreateEdge(root, a), eb = graph.CreateEdge(root, b);
			IComparer<object> order = new GridNodePlacer().CreateFromSketchComparer();

			Assert.Equal(0, order.Compare(ea, ea));
			Assert.Equal(0, order.Compare(ea, eb));
		}

		[Fact]
		public void BorderLineMirroredOnXKeepsTheValuesOfASlopedSegment()
		{
			// rises from 0 at x 0 to 10 at x 10; the mirror runs from x -10 down to x 0
			var line = new zaldaNia.Algorithms.Geometry.BorderLine(0, 10, 0, 10);

			var mirror = line.CreateCopy(false, true);

			Assert.Equal(10, mirror.GetValueAt(-10), 6);
			Assert.Equal(3, mirror.GetValueAt(-3), 6);
			Assert.Equal(0, mirror.GetValueAt(0), 6);
		}
	}
}
