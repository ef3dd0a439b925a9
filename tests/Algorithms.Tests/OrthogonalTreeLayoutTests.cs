using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Layout.Orthogonal;
using zaldaNia.Layout.Tree;
using static Algorithms.Tests.HierarchicLayoutTests;

namespace Algorithms.Tests
{

	/// <summary>
	/// OrthogonalLayout and TreeLayout run on an IGraph of the
	/// project's graph class through LayoutGraphAdapter.ApplyLayout, behind the licence check.
	/// </summary>
	[Collection("Licence")]
	public class OrthogonalTreeLayoutTests : System.IDisposable
	{
		public OrthogonalTreeLayoutTests()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
		}

		public void Dispose()
		{
			LicenseChecker.Result = null;
		}

		private static void AssertNoOverlaps(IGraph graph)
		{
			var nodes = graph.Nodes.ToList();
			for (int i = 0; i < nodes.Count; i++)
			{
				for (int j = i + 1; j < nodes.Count; j++)
				{
					RectD first = nodes[i].Layout.ToRectD();
					RectD second = nodes[j].Layout.ToRectD();
					bool apart = first.X + first.Width <= second.X || second.X + second.Width <= first.X
						|| first.Y + first.Height <= second.Y || second.Y + second.Height <= first.Y;
					Assert.True(apart, first + " overlaps " + second);
				}
			}
		}

		private static DefaultGraph Tree(out INode root, out INode[] children, out INode[] grandChildren)
		{
			var graph = new DefaultGraph();
			root = graph.CreateNode(new RectD(0, 0, 30, 30));
			children = new INode[3];
			grandChildren = new INode[3];
			for (int i = 0; i < 3; i++)
			{
				children[i] = graph.CreateNode(new RectD(0, 0, 30, 30));
				graph.CreateEdge(root, children[i]);
			}
			for (int i = 0; i < 3; i++)
			{
				grandChildren[i] = graph.CreateNode(new RectD(0, 0, 30, 30));
				graph.CreateEdge(children[0], grandChildren[i]);
			}
			return graph;
		}

		[Fact]
		public void OrthogonalLayoutGivesOnlyHorizontalAndVerticalSegmentsWithoutOverlaps()
		{
			// a cycle with a chord and a pendant node: not a tree, so edges must bend around
			var graph = new DefaultGraph();
			var nodes = Enumerable.Range(0, 6).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
			for (int i = 0; i < 5; i++)
			{
				graph.CreateEdge(nodes[i], nodes[(i + 1) % 5]);
			}
			graph.CreateEdge(nodes[0], nodes[2]);
			graph.CreateEdge(nodes[3], nodes[5]);

			LayoutGraphAdapter.ApplyLayout(graph, new OrthogonalLayout(), new OrthogonalLayoutData());

			foreach (IEdge edge in graph.Edges)
			{
				AssertOrthogonal(edge);
			}
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void WrappedChainStyleFoldsAGraphThatIsOnePathIntoASquare()
		{
			// nine nodes in a row: the chain turns every three nodes, the rounded-up square root
			var graph = new DefaultGraph();
			var nodes = Enumerable.Range(0, 9).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
			for (int i = 0; i < 8; i++)
			{
				graph.CreateEdge(nodes[i], nodes[i + 1]);
			}

			LayoutGraphAdapter.ApplyLayout(graph, new OrthogonalLayout { ChainStyle = ChainLayoutStyle.WrappedWithNodesAtTurns }, new OrthogonalLayoutData());

			Assert.Equal(3, nodes.Select(n => n.Layout.X).Distinct().Count());
			Assert.Equal(3, nodes.Select(n => n.Layout.Y).Distinct().Count());
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void BoxStyleGrowsANodeWithMoreThanFourEdgesIntoABox()
		{
			// the hub has six edges, more than a point node has sides for
			var graph = new DefaultGraph();
			INode hub = graph.CreateNode(new RectD(0, 0, 30, 30));
			var leaves = Enumerable.Range(0, 6).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
			foreach (INode leaf in leaves)
			{
				graph.CreateEdge(hub, leaf);
			}
			graph.CreateEdge(leaves[0], leaves[1]);

			LayoutGraphAdapter.ApplyLayout(graph, new OrthogonalLayout { LayoutStyle = LayoutStyle.Box }, new OrthogonalLayoutData());

			foreach (INode leaf in leaves)
			{
				Assert.True(hub.Layout.Width * hub.Layout.Height > leaf.Layout.Width * leaf.Layout.Height,
					"hub " + hub.Layout.ToRectD() + " is not larger than " + leaf.Layout.ToRectD());
			}
			foreach (IEdge edge in graph.Edges)
			{
				AssertOrthogonal(edge);
			}
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void OrthogonalLayoutWithSourceGroupsGivesBackTheEdgeLabelsPlacement()
		{
			// a source group reverses the edges for the core run; labeling is off
			var graph = new DefaultLayoutGraph();
			Node a = graph.CreateNode(), b = graph.CreateNode();
			graph.SetSize(a, 30, 30);
			graph.SetSize(b, 30, 30);
			graph.SetLocation(b, 100, 100);
			Edge e = graph.CreateEdge(a, b);
			var label = new LabelLayoutData(new zaldaNia.Algorithms.Geometry.YOrientedRectangle(0, 0, 20, 10), PreferredPlacementDescriptor.NewSharedInstance(LabelPlacements.AtSource));
			IEdgeMap labels = graph.CreateEdgeMap(), groups = graph.CreateEdgeMap();
			labels.Set(e, new[] { label });
			groups.Set(e, "g");
			graph.AddDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey, labels);
			graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, groups);

			new OrthogonalLayout().ApplyLayout(graph);

			Assert.True(label.PreferredPlacementDescriptor.IsAtSource);
		}

		[Fact]
		public void OrthogonalLayoutWithTreeStyleGivesBackTheCallersSelectedRoots()
		{
			// a cycle with a subtree hanging off it: the subtree is laid out on its own
			var graph = new DefaultLayoutGraph();
			Node[] n = Enumerable.Range(0, 8).Select(i => graph.CreateNode()).ToArray();
			foreach (Node node in n)
			{
				graph.SetSize(node, 30, 30);
			}
			for (int i = 0; i < 4; i++)
			{
				graph.CreateEdge(n[i], n[(i + 1) % 4]);
			}
			graph.CreateEdge(n[0], n[4]);
			for (int i = 5; i < 8; i++)
			{
				graph.CreateEdge(n[4], n[i]);
			}
			INodeMap selectedRoots = graph.CreateNodeMap();
			graph.AddDataProvider(TreeLayout.SelectedRootDpKey, selectedRoots);

			new OrthogonalLayout { TreeStyle = TreeLayoutStyle.Default }.ApplyLayout(graph);

			Assert.Same(selectedRoots, graph.GetDataProvider(TreeLayout.SelectedRootDpKey));
		}

		[Fact]
		public void TreeLayoutPutsEachChildBelowItsParentWithoutOverlaps()
		{
			INode root;
			INode[] children;
			INode[] grandChildren;
			DefaultGraph graph = Tree(out root, out children, out grandChildren);

			LayoutGraphAdapter.ApplyLayout(graph, new TreeLayout(), new TreeLayoutData());

			foreach (IEdge edge in graph.Edges)
			{
				IRectangle parent = edge.GetSourceNode().Layout;
				IRectangle child = edge.GetTargetNode().Layout;
				Assert.True(child.Y >= parent.Y + parent.Height, child + " is not below " + parent);
			}
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void TreeLayoutDataPortAssignmentSpreadsTheRootsOutEdges()
		{
			INode root;
			INode[] children;
			INode[] grandChildren;
			DefaultGraph graph = Tree(out root, out children, out grandChildren);
			var data = new TreeLayoutData();
			data.PortAssignments.Mapper[root] = new DefaultPortAssignment(PortAssignmentMode.DistributedSouth);

			LayoutGraphAdapter.ApplyLayout(graph, new TreeLayout(), data);

			// the default assignment starts every out-edge at the node's center; this one spreads them over its bottom side
			var sources = graph.OutEdgesAt(root).Select(edge => edge.SourcePort.GetLocation()).ToList();
			Assert.Equal(sources.Count, sources.Select(p => p.X).Distinct().Count());
			Assert.All(sources, p => Assert.Equal(root.Layout.Y + root.Layout.Height, p.Y, 6));
		}

		[Fact]
		public void TreeLayoutDataNodePlacerStacksTheRootsChildrenOnBothSides()
		{
			INode root;
			INode[] children;
			INode[] grandChildren;
			DefaultGraph graph = Tree(out root, out children, out grandChildren);
			var data = new TreeLayoutData();
			data.NodePlacers.Mapper[root] = new LeftRightNodePlacer();

			LayoutGraphAdapter.ApplyLayout(graph, new TreeLayout(), data);

			// the default placer puts siblings in one row; this one stacks them left and right
			double rootCenter = root.Layout.X + root.Layout.Width / 2;
			Assert.True(children.Select(child => child.Layout.Y).Distinct().Count() > 1);
			Assert.Contains(children, child => child.Layout.X + child.Layout.Width <= rootCenter);
			Assert.Contains(children, child => child.Layout.X >= rootCenter);
			Assert.All(children, child => Assert.True(child.Layout.Y >= root.Layout.Y + root.Layout.Height));
			AssertNoOverlaps(graph);
		}

		[Fact]
		public void LeftRightNodePlacerLeadsALeafsEdgeToItsTargetPortSide()
		{
			// children[1] is a leaf; its edge is to come in from the east, as its port constraint asks
			DefaultGraph graph = Tree(out INode root, out INode[] children, out INode[] grandChildren);
			IEdge edge = graph.InEdgesAt(children[1]).First();
			var data = new TreeLayoutData();
			data.NodePlacers.Delegate = node => new LeftRightNodePlacer();
			data.TargetPortConstraints.Mapper[edge] = PortConstraint.Create(PortSide.East, true);

			LayoutGraphAdapter.ApplyLayout(graph, new TreeLayout(), data);

			Assert.True(edge.Bends.Last().Location.X >= children[1].Layout.X + children[1].Layout.Width, string.Join("; ", edge.Bends.Select(bend => bend.Location.ToString())));
		}

		[Fact]
		public void IntegratedEdgeLabelingPutsTheLabelOfAnEdgeIntoAnEastPortBesideTheChild()
		{
			// a free placer sets no connector side, so the label's side comes from the east port constraint
			var graph = new DefaultGraph();
			INode root = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode child = graph.CreateNode(new RectD(100, 100, 30, 30));
			IEdge edge = graph.CreateEdge(root, child);
			ILabel label = graph.AddLabel(edge, "label", new SizeD(40, 12));
			var data = new TreeLayoutData();
			data.NodePlacers.Mapper[root] = new FreeNodePlacer();
			data.TargetPortConstraints.Mapper[edge] = PortConstraint.Create(PortSide.East, true);

			LayoutGraphAdapter.ApplyLayout(graph, new TreeLayout { IntegratedEdgeLabeling = true }, data);

			RectD l = label.GetLayout().GetBounds();
			Assert.True(l.X >= child.Layout.X + child.Layout.Width, "label " + l + ", child " + child.Layout);
		}

		[Fact]
		public void DefaultNodePlacerVerticalPlacementsStackTheChildrenDownwardsBesideTheRoot()
		{
			// r -> a, b, c, d stacked to the right, then to the left of r
			foreach (ChildPlacement placement in new[] { ChildPlacement.VerticalToRight, ChildPlacement.VerticalToLeft })
			{
				var graph = new DefaultGraph();
				INode root = graph.CreateNode(new RectD(0, 0, 30, 30));
				INode[] children = Enumerable.Range(0, 4).Select(i => graph.CreateNode(new RectD(0, 0, 30, 30))).ToArray();
				foreach (INode child in children)
				{
					graph.CreateEdge(root, child);
				}
				var data = new TreeLayoutData();
				data.NodePlacers.Mapper[root] = new DefaultNodePlacer { ChildPlacement = placement, RootAlignment = RootAlignment.Leading };

				LayoutGraphAdapter.ApplyLayout(graph, new TreeLayout(), data);

				for (int i = 0; i < children.Length; i++)
				{
					IRectangle child = children[i].Layout;
					Assert.True(child.Y >= (i == 0 ? root.Layout.Y : children[i - 1].Layout.Y + 30), placement + ": child " + i + " at " + child);
					Assert.True(placement == ChildPlacement.VerticalToRight ? child.X >= root.Layout.X + 30 : child.X + 30 <= root.Layout.X, placement + ": child " + i + " at " + child);
				}
				AssertNoOverlaps(graph);
			}
		}

		[Fact]
		public void TreeLayoutRejectsAGraphThatIsNotATree()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode c = graph.CreateNode(new RectD(0, 0, 30, 30));
			graph.CreateEdge(a, b);
			graph.CreateEdge(b, c);
			graph.CreateEdge(a, c);

			Assert.Throws<InvalidGraphStructureException>(
				() => LayoutGraphAdapter.ApplyLayout(graph, new TreeLayout(), new TreeLayoutData()));
		}

		[Fact]
		public void TreeReductionStageLetsTreeLayoutLayOutAGraphThatIsNotATree()
		{
			INode root;
			INode[] children;
			INode[] grandChildren;
			DefaultGraph graph = Tree(out root, out children, out grandChildren);
			// an extra edge closes a cycle; the stage hides it while the tree is laid out
			IEdge extra = graph.CreateEdge(children[2], grandChildren[2]);

			var layout = new TreeLayout();
			layout.PrependStage(new TreeReductionStage());
			LayoutGraphAdapter.ApplyLayout(graph, layout, new TreeLayoutData().CombineWith(new TreeReductionStageData()));

			// the node with two parents lies below both; every other child below its parent
			foreach (IEdge edge in graph.Edges)
			{
				Assert.True(edge.GetTargetNode().Layout.Y >= edge.GetSourceNode().Layout.Y + 30);
			}
			AssertNoOverlaps(graph);
			Assert.Contains(extra, graph.Edges);
		}
	}
}
