using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Layout;
using zaldaNia.Graph.LabelModels;
using zaldaNia.Graph.Styles;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Labeling;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Tabular;
using static Algorithms.Tests.HierarchicLayoutTests;

namespace Algorithms.Tests
{

	/// <summary>
	/// Tabular, labeling, organic, parallel, bus and channel edge routing,
	/// recursive group and partition grid jobs run on an IGraph through
	/// LayoutGraphAdapter.ApplyLayout, behind the licence check.
	/// </summary>
	[Collection("Licence")]
	public partial class LayoutJobsTests : IDisposable
	{
		public LayoutJobsTests()
		{
			LicenseChecker.Result = new LicenseChecker.LicenseResult(LicenseChecker.LicenseStatus.Valid);
		}

		public void Dispose()
		{
			LicenseChecker.Result = null;
		}

		private static bool Overlap(INode a, INode b)
		{
			RectD r = a.Layout.ToRectD(), s = b.Layout.ToRectD();
			return r.X < s.X + s.Width && s.X < r.X + r.Width && r.Y < s.Y + s.Height && s.Y < r.Y + r.Height;
		}

		[Fact]
		public void TabularLayoutPlacesNodesInTheCellsOfATable()
		{
			var graph = new DefaultGraph();
			INode[] n = Enumerable.Range(0, 4).Select(i => graph.CreateNode(new RectD(i * 7, 0, 30 + 10 * i, 20 + 5 * i))).ToArray();
			graph.CreateEdge(n[0], n[3]);

			LayoutGraphAdapter.ApplyLayout(graph, new TabularLayout(), new TabularLayoutData());

			// four nodes give two rows of two, filled in input order, cells side by side
			Assert.True(n[0].Layout.GetCenter().Y == n[1].Layout.GetCenter().Y);
			Assert.True(n[2].Layout.GetCenter().Y == n[3].Layout.GetCenter().Y);
			Assert.True(n[1].Layout.X >= n[0].Layout.X + n[0].Layout.Width);
			Assert.True(n[2].Layout.Y >= n[0].Layout.Y + n[0].Layout.Height);
			Assert.Equal(n[0].Layout.GetCenter().X, n[2].Layout.GetCenter().X, 6);
		}
			private static bool Overlap(IOrientedRectangle a, IOrientedRectangle b)
		{
			return Overlap(a.GetBounds(), b.GetBounds());
		}

		private static bool Overlap(RectD r, RectD s)
		{
			return r.X < s.X + s.Width && s.X < r.X + r.Width && r.Y < s.Y + s.Height && s.Y < r.Y + r.Height;
		}

		private static bool Inside(RectD r, RectD outer)
		{
			return r.X >= outer.X - 1e-9 && r.Y >= outer.Y - 1e-9
				&& r.X + r.Width <= outer.X + outer.Width + 1e-9 && r.Y + r.Height <= outer.Y + outer.Height + 1e-9;
		}

		[Fact]
		public void GenericLabelingPlacesNodeLabelsApartWhereTheirModelAllows()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 100, 60));
			ILabel first = graph.AddLabel(a, "first", new SizeD(40, 12));
			ILabel second = graph.AddLabel(a, "second", new SizeD(40, 12));
			Assert.True(Overlap(first.GetLayout(), second.GetLayout()));

			LayoutGraphAdapter.ApplyLayout(graph, new GenericLabeling { MoveInternalNodeLabels = true }, new LabelingData());

			// both stay inside the node (interior label model) and no longer overlap
			Assert.False(Overlap(first.GetLayout(), second.GetLayout()));
			Assert.True(Inside(first.GetLayout().GetBounds(), a.Layout.ToRectD()));
			Assert.True(Inside(second.GetLayout().GetBounds(), a.Layout.ToRectD()));
		}
			/// <summary>A graph whose lookup rates the label places: only the north east corner pays.</summary>
		private sealed class RatedGraph : DefaultGraph, ILabelCandidateDescriptorProvider
		{
			public override object Lookup(Type type)
			{
				return type == typeof(ILabelCandidateDescriptorProvider) ? this : base.Lookup(type);
			}

			public ILabelCandidateDescriptor GetDescriptor(ILabel label, ILabelModelParameter parameter)
			{
				return new LabelCandidateDescriptor { Profit = parameter == InteriorLabelModel.NorthEast ? 1 : 0 };
			}
		}

		[Fact]
		public void ExtendedCandidatesWithTheirProfitModelPickTheBestRatedPlace()
		{
			var graph = new RatedGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 100, 60));
			ILabel label = graph.AddLabel(a, "label", new SizeD(40, 12));

			var labeling = new GenericLabeling { MoveInternalNodeLabels = true, ProfitModel = new ExtendedLabelCandidateProfitModel() };
			LayoutGraphAdapter.ApplyLayout(graph, labeling, new LabelingData());

			Assert.Same(InteriorLabelModel.NorthEast, label.LayoutParameter);
			Assert.Equal(new RectD(60, 0, 40, 12), label.GetLayout().GetBounds());
		}

		[Fact]
		public void GenericLabelingPlacesANodeLabelWithoutItsOwnModelByTheGivenModel()
		{
			// the label has no model of its own; the labeling gets one through LabelModelDpKey
			var graph = new DefaultLayoutGraph();
			Node node = graph.CreateNode();
			graph.SetSize(node, 100, 60);
			var label = new NodeLabelLayout { OrientedBox = new zaldaNia.Algorithms.Geometry.YOrientedRectangle(200, 200, 40, 12) };
			graph.SetLabelLayout(node, label);
			graph.AddDataProvider(LabelingBase.LabelModelDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(new DiscreteNodeLabelLayoutModel()));

			new zaldaNia.Layout.Labeling.GenericLabeling().ApplyLayout(graph);

			// the interior candidates of the given model put the label inside the node
			var box = label.BoundingBox;
			Assert.True(Inside(box.ToRectD(), new RectD(0, 0, 100, 60)), box.ToString());
		}

		[Fact]
		public void GenericLabelingPlacesAnEdgeLabelWithoutItsOwnModelByTheGivenModel()
		{
			// the label has no model of its own; the labeling gets one through LabelModelDpKey
			var graph = new DefaultLayoutGraph();
			Node a = graph.CreateNode(), b = graph.CreateNode();
			graph.SetSize(a, 30, 30);
			graph.SetSize(b, 30, 30);
			graph.SetLocation(b, 200, 0);
			Edge edge = graph.CreateEdge(a, b);
			var label = new EdgeLabelLayout { OrientedBox = new zaldaNia.Algorithms.Geometry.YOrientedRectangle(100, 300, 20, 10) };
			graph.SetLabelLayout(edge, new IEdgeLabelLayout[] { label });
			graph.AddDataProvider(LabelingBase.LabelModelDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(new DiscreteEdgeLabelLayoutModel()));

			new zaldaNia.Layout.Labeling.GenericLabeling().ApplyLayout(graph);

			// the given model's candidates lie along the edge, far above where the label was drawn
			Assert.True(label.BoundingBox.Y < 100, label.BoundingBox.ToString());
		}

		[Fact]
		public void GenericLabelingPlacesAnEdgeLabelWithoutAnyModelAlongTheEdge()
		{
			// neither the label nor the labeling gives a model
			var graph = new DefaultLayoutGraph();
			Node a = graph.CreateNode(), b = graph.CreateNode();
			graph.SetSize(a, 30, 30);
			graph.SetSize(b, 30, 30);
			graph.SetLocation(b, 200, 0);
			Edge edge = graph.CreateEdge(a, b);
			var label = new EdgeLabelLayout { OrientedBox = new zaldaNia.Algorithms.Geometry.YOrientedRectangle(100, 300, 20, 10) };
			graph.SetLabelLayout(edge, new IEdgeLabelLayout[] { label });

			new zaldaNia.Layout.Labeling.GenericLabeling().ApplyLayout(graph);

			Assert.True(label.BoundingBox.Y < 100, label.BoundingBox.ToString());
		}

		[Fact]
		public void GenericLabelingAllowingEdgeGroupOverlapsRunsWithoutPortGroupIds()
		{
			// edge group overlaps are allowed, but the graph has no source or target group ids
			var graph = new DefaultLayoutGraph();
			Node a = graph.CreateNode(), b = graph.CreateNode();
			graph.SetSize(a, 30, 30);
			graph.SetSize(b, 30, 30);
			graph.SetLocation(b, 200, 0);
			Edge edge = graph.CreateEdge(a, b);
			var label = new EdgeLabelLayout { OrientedBox = new zaldaNia.Algorithms.Geometry.YOrientedRectangle(100, 300, 20, 10) };
			graph.SetLabelLayout(edge, new IEdgeLabelLayout[] { label });

			new zaldaNia.Layout.Labeling.GenericLabeling { RemoveEdgeOverlaps = true, EdgeGroupOverlapAllowed = true }.ApplyLayout(graph);

			Assert.True(label.BoundingBox.Y < 100, label.BoundingBox.ToString());
		}

		private sealed class UnchangedLayout : ILayoutAlgorithm
		{
			public void ApplyLayout(LayoutGraph graph) { }
		}

		[Fact]
		public void LabelLayoutTranslatorWritesBackAnUnchangedEdgeLabelWhereItWas()
		{
			// default settings: absolute write-back, and a core that keeps the label data
			var graph = new DefaultLayoutGraph();
			Node a = graph.CreateNode(), b = graph.CreateNode();
			graph.SetSize(a, 40, 20);
			graph.SetLocation(a, 100, 50);
			graph.SetSize(b, 40, 20);
			graph.SetLocation(b, 300, 50);
			Edge edge = graph.CreateEdge(a, b);
			var model = new FreeEdgeLabelLayoutModel();
			var label = new EdgeLabelLayout();
			label.SetLabelModel(model);
			var box = new zaldaNia.Algorithms.Geometry.YOrientedRectangle(200, 40, 20, 10);
			label.ModelParameter = model.CreateModelParameter(box, graph.GetEdgeLayout(edge), graph.GetNodeLayout(a), graph.GetNodeLayout(b));
			label.OrientedBox = model.GetLabelPlacement(box.Size, graph.GetEdgeLayout(edge), graph.GetNodeLayout(a), graph.GetNodeLayout(b), label.ModelParameter);
			graph.SetLabelLayout(edge, new IEdgeLabelLayout[] { label });
			var before = label.BoundingBox;

			new LabelLayoutTranslator { CoreLayout = new UnchangedLayout() }.ApplyLayout(graph);

			Assert.Equal(before.X, label.BoundingBox.X, 6);
			Assert.Equal(before.Y, label.BoundingBox.Y, 6);
		}

		[Fact]
		public void EdgesPointingRightGiveALeftToRightFlow()
		{
			var graph = new DefaultLayoutGraph();
			Node a = graph.CreateNode(), b = graph.CreateNode(), c = graph.CreateNode();
			graph.SetLocation(b, 200, 0);
			graph.SetLocation(c, 400, 0);
			graph.CreateEdge(a, b);
			graph.CreateEdge(b, c);

			Assert.Equal(EdgeFlow.LeftToRight, LayoutGraphUtilities.DetermineEdgeFlowDirection(graph, null));
		}

		[Fact]
		public void GenericLabelingLeavesInternalNodeLabelsUnlessAskedToMoveThem()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 100, 60));
			ILabel first = graph.AddLabel(a, "first", new SizeD(40, 12));
			ILabel second = graph.AddLabel(a, "second", new SizeD(40, 12));

			LayoutGraphAdapter.ApplyLayout(graph, new GenericLabeling(), new LabelingData());

			Assert.Same(InteriorLabelModel.Center, first.LayoutParameter);
			Assert.Same(InteriorLabelModel.Center, second.LayoutParameter);
		}

		[Fact]
		public void LabelBoxTurnedToTheLeftFullyOverlapsItsOwnBounds()
		{
			// up (-1, 0): the 40 x 10 box spans x -10..0 and y -40..0 from its anchor (0, 0)
			var box = new zaldaNia.Algorithms.Geometry.YOrientedRectangle(0, 0, 40, 10, -1, 0);

			Assert.Equal(1.0, OverlapCalculator.ComputeOverlapWithRectangle(box, box.BoundingBox), 6);
		}

		[Fact]
		public void CurveFittingKeepsTheSourcePointOfAPathThatStartsStraight()
		{
			var graph = new DefaultLayoutGraph();
			Node a = graph.CreateNode(), b = graph.CreateNode();
			graph.SetSize(a, 30, 30);
			graph.SetSize(b, 30, 30);
			graph.SetLocation(b, 200, 100);
			Edge edge = graph.CreateEdge(a, b);
			// the source point (15, 15) and the first three bends lie on one line
			IEdgeLayout layout = graph.GetLayout(edge);
			layout.AddPoint(60, 15);
			layout.AddPoint(100, 15);
			layout.AddPoint(140, 15);
			layout.AddPoint(215, 60);

			new CurveFittingLayoutStage().ApplyLayout(graph);

			Assert.Equal(new zaldaNia.Algorithms.Geometry.YPoint(15, 15), graph.GetSourcePointAbs(edge));
		}

		/// <summary>Whether the segment from p to q meets the rectangle (Liang-Barsky clipping).</summary>
		private static bool Crosses(PointD p, PointD q, RectD r)
		{
			double t0 = 0, t1 = 1, dx = q.X - p.X, dy = q.Y - p.Y;
			double[] pp = { -dx, dx, -dy, dy };
			double[] qq = { p.X - r.X, r.X + r.Width - p.X, p.Y - r.Y, r.Y + r.Height - p.Y };
			for (int i = 0; i < 4; i++)
			{
				if (pp[i] == 0) { if (qq[i] < 0) return false; continue; }
				double t = qq[i] / pp[i];
				if (pp[i] < 0) t0 = Math.Max(t0, t); else t1 = Math.Min(t1, t);
			}
			return t0 < t1;
		}

		private static bool PathCrosses(IEdge edge, RectD r)
		{
			List<PointD> path = Path(edge);
			for (int i = 0; i + 1 < path.Count; i++)
			{
				if (Crosses(path[i], path[i + 1], r)) return true;
			}
			return false;
		}

		[Fact]
		public void OrganicEdgeRouterRoutesTheAffectedEdgeAroundANodeInTheWay()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(300, 0, 30, 30));
			INode c = graph.CreateNode(new RectD(135, -15, 60, 60));
			INode d = graph.CreateNode(new RectD(0, 200, 30, 30));
			IEdge ab = graph.CreateEdge(a, b);
			IEdge ad = graph.CreateEdge(a, d);
			graph.AddBend(ad, new PointD(-50, 100), 0);
			Assert.True(PathCrosses(ab, c.Layout.ToRectD()));

			var data = new OrganicEdgeRouterData();
			data.AffectedEdges.Items.Add(ab);
			LayoutGraphAdapter.ApplyLayout(graph, new OrganicEdgeRouter(), data);

			Assert.NotEmpty(ab.Bends);
			Assert.False(PathCrosses(ab, c.Layout.ToRectD()));
			Assert.Equal(new[] { new PointD(-50, 100) }, ad.Bends.Select(p => new PointD(p.Location.X, p.Location.Y)).ToArray());
		}

		[Fact]
		public void OrganicEdgeRouterWithACoreLayoutStillRoutesAroundANodeInTheWay()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(300, 0, 30, 30));
			INode c = graph.CreateNode(new RectD(135, -15, 60, 60));
			IEdge ab = graph.CreateEdge(a, b);

			LayoutGraphAdapter.ApplyLayout(graph, new OrganicEdgeRouter(new UnchangedLayout()), new OrganicEdgeRouterData());

			Assert.False(PathCrosses(ab, c.Layout.ToRectD()));
		}

		[Fact]
		public void ParallelEdgeRouterSpreadsParallelEdgesAlongsideTheLeadingEdge()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 60, 60));
			INode b = graph.CreateNode(new RectD(300, 0, 60, 60));
			IEdge[] edges = Enumerable.Range(0, 3).Select(i => graph.CreateEdge(a, b)).ToArray();

			LayoutGraphAdapter.ApplyLayout(graph, new ParallelEdgeRouter(), new ParallelEdgeRouterData());

			// the leading edge keeps the line between the centers, the others run beside it at the line distance
			Assert.Equal(new[] { new PointD(30, 30), new PointD(330, 30) }, Path(edges[0]));
			Assert.Equal(new[] { 20.0, 40.0 }, edges.Skip(1).Select(e => Path(e).Select(p => p.Y).Distinct().Single()).OrderBy(y => y).ToArray());
			Assert.All(edges, e => Assert.Empty(e.Bends));
		}
			[Fact]
		public void ParallelEdgeRouterFollowsTheGivenLeadingEdgeAndOnlyTheAffectedEdges()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 60, 60));
			INode b = graph.CreateNode(new RectD(300, 0, 60, 60));
			IEdge[] edges = Enumerable.Range(0, 3).Select(i => graph.CreateEdge(a, b)).ToArray();

			var data = new ParallelEdgeRouterData();
			data.AffectedEdges.Items.Add(edges[1]);
			data.AffectedEdges.Items.Add(edges[2]);
			data.LeadingEdges.Items.Add(edges[2]);
			// the leading edge keeps its line instead of moving to the middle of the bundle
			LayoutGraphAdapter.ApplyLayout(graph, new ParallelEdgeRouter { AdjustLeadingEdge = false }, data);

			Assert.Equal(new[] { new PointD(30, 30), new PointD(330, 30) }, Path(edges[2]));
			Assert.NotEqual(30, Path(edges[1])[0].Y);
			// the edge that is not affected is left where it was
			Assert.Equal(new[] { new PointD(30, 30), new PointD(330, 30) }, Path(edges[0]));
		}
			private static bool Inside(INode node, INode group)
		{
			return Inside(node.Layout.ToRectD(), group.Layout.ToRectD());
		}

		[Fact]
		public void RecursiveGroupLayoutLaysEachGroupOutWithItsOwnLayout()
		{
			var graph = new DefaultGraph();
			INode tabular = graph.CreateGroupNode(null, new RectD(0, 0, 100, 100));
			INode[] grid = Enumerable.Range(0, 4).Select(i => graph.CreateNode(tabular, new RectD(10 + i, 10 + i, 30, 30))).ToArray();
			INode kept = graph.CreateGroupNode(null, new RectD(0, 0, 100, 100));
			INode k1 = graph.CreateNode(kept, new RectD(10, 10, 30, 30));
			INode k2 = graph.CreateNode(kept, new RectD(60, 70, 30, 30));
			INode top = graph.CreateNode(new RectD(0, 0, 30, 30));
			graph.CreateEdge(grid[0], k1);
			graph.CreateEdge(top, k2);

			var data = new RecursiveGroupLayoutData();
			data.GroupNodeLayouts.Mapper[tabular] = new TabularLayout();
			data.GroupNodeLayouts.Mapper[kept] = RecursiveGroupLayout.NullLayout;
			LayoutGraphAdapter.ApplyLayout(graph, new RecursiveGroupLayout(new TabularLayout()), data);

			// the tabular group's content is a 2 x 2 table inside the group
			Assert.All(grid, n => Assert.True(Inside(n, tabular)));
			Assert.Equal(grid[0].Layout.Y, grid[1].Layout.Y, 6);
			Assert.Equal(grid[0].Layout.X, grid[2].Layout.X, 6);
			Assert.True(grid[2].Layout.Y >= grid[0].Layout.Y + 30);
			// the other group's content keeps its arrangement, the group encloses it
			Assert.True(Inside(k1, kept) && Inside(k2, kept));
			Assert.Equal(new PointD(50, 60), k2.Layout.GetTopLeft() - k1.Layout.GetTopLeft());
			// on the top level the two groups and the node are laid out as a table of their own
			Assert.False(Overlap(tabular, kept));
			Assert.False(Overlap(tabular, top));
			Assert.False(Overlap(kept, top));
		}

		/// <summary>
		/// Without a grid (spacing 0, the default) IsolatedGroupComponentLayout leaves a group's
		/// bounds unsnapped: the group fits its children instead of growing by twice its centre.
		/// </summary>
		[Fact]
		public void IsolatedGroupComponentLayoutWithoutAGridFitsTheGroupToItsChildren()
		{
			var graph = new DefaultGraph();
			INode group = graph.CreateGroupNode(null, new RectD(400, 400, 100, 100));
			INode a = graph.CreateNode(group, new RectD(410, 410, 30, 30));
			INode b = graph.CreateNode(group, new RectD(460, 460, 30, 30));
			graph.CreateNode(new RectD(0, 0, 30, 30));

			LayoutGraphAdapter.ApplyLayout(graph, new IsolatedGroupComponentLayout(new TabularLayout()), new TabularLayoutData());

			RectD g = group.Layout.ToRectD(), ra = a.Layout.ToRectD(), rb = b.Layout.ToRectD();
			Assert.Equal(Math.Min(ra.X, rb.X), g.X, 6);
			Assert.Equal(Math.Max(ra.X + ra.Width, rb.X + rb.Width) - g.X, g.Width, 6);
			Assert.Equal(Math.Max(ra.Y + ra.Height, rb.Y + rb.Height) - g.Y, g.Height, 6);
		}

		/// <summary>
		/// ComponentLayout marks the grid cells a sloped edge segment passes: from (1, 0) to
		/// (31, 19.5) on 10 by 10 cells the segment enters row 1 while still in column 1.
		/// </summary>
		[Fact]
		public void ComponentLayoutMarksEveryCellASlopedSegmentCrosses()
		{
			var grid = new ComponentLayout.OccupancyGrid(0, 0, 4, 2);
			ComponentLayout.MarkLineSegmentCells(grid, 1, 0, 31, 19.5, 10, 10);
			Assert.True(grid.cells.Get(1 * 4 + 1), grid.ToString());
		}

			private static RectD Cell(PartitionGrid grid, int row, int column)
		{
			RowDescriptor r = grid.GetRow(row);
			ColumnDescriptor c = grid.GetColumn(column);
			return new RectD(c.ComputedPosition, r.ComputedPosition, c.ComputedWidth, r.ComputedHeight);
		}

		[Fact]
		public void GenericPartitionGridStagePlacesEachNodeInItsCell()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(300, 300, 30, 30));
			INode b = graph.CreateNode(new RectD(0, 0, 40, 40));
			INode c = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode d = graph.CreateNode(new RectD(0, 0, 50, 20));
			INode e = graph.CreateNode(new RectD(0, 0, 30, 30));
			graph.CreateEdge(a, b);
			graph.CreateEdge(c, e);
			var cells = new[] { (a, 0, 0), (b, 0, 0), (c, 0, 1), (d, 1, 1), (e, 1, 0) };

			var grid = new PartitionGrid(2, 2);
			var data = new GenericPartitionGridStageData();
			data.PartitionGridData.Grid = grid;
			foreach (var (node, row, column) in cells)
			{
				data.PartitionGridData.RowIndices.Mapper[node] = row;
				data.PartitionGridData.ColumnIndices.Mapper[node] = column;
			}
			LayoutGraphAdapter.ApplyLayout(graph, new GenericPartitionGridStage(new TabularLayout()), data);

			foreach (var (node, row, column) in cells)
			{
				Assert.True(Inside(node.Layout.ToRectD(), Cell(grid, row, column)), node + " outside its cell");
			}
			// the columns and rows follow each other without overlapping
			Assert.True(Cell(grid, 0, 1).X >= Cell(grid, 0, 0).X + Cell(grid, 0, 0).Width);
			Assert.True(Cell(grid, 1, 0).Y >= Cell(grid, 0, 0).Y + Cell(grid, 0, 0).Height);
			Assert.False(Overlap(a, b));
		}

		[Fact]
		public void GenericPartitionGridStageFitsAGroupWhoseChildrenLieInTwoCellsAroundThem()
		{
			var graph = new DefaultGraph();
			INode group = graph.CreateGroupNode(null, new RectD(500, 500, 100, 100));
			INode a = graph.CreateNode(group, new RectD(510, 510, 30, 30));
			INode b = graph.CreateNode(group, new RectD(550, 550, 30, 30));
			graph.CreateEdge(a, b);
			var data = new GenericPartitionGridStageData();
			data.PartitionGridData.Grid = new PartitionGrid(2, 2);
			data.PartitionGridData.RowIndices.Mapper[b] = 1;
			data.PartitionGridData.ColumnIndices.Mapper[b] = 1;

			LayoutGraphAdapter.ApplyLayout(graph, new GenericPartitionGridStage(new TabularLayout()) { SplitMultiCellComponents = true }, data);

			Assert.True(Inside(a, group) && Inside(b, group), group.Layout.ToString());
		}
			[Fact]
		public void TableLayoutConfiguratorPlacesNodesInTheirTableCellsAndRestoresTheStripes()
		{
			var graph = new DefaultGraph();
			var table = new Table();
			IRow[] rows = { table.CreateRow(), table.CreateRow() };
			IColumn[] columns = { table.CreateColumn(), table.CreateColumn() };
			foreach (IStripe stripe in rows.Cast<IStripe>().Concat(columns))
			{
				table.SetSize(stripe, 100);
			}
			INode tableNode = graph.CreateGroupNode(null, new RectD(0, 0, 200, 200));
			graph.SetStyle(tableNode, new TableNodeStyle(table));
			INode small = graph.CreateNode(tableNode, new RectD(30, 30, 30, 30));
			// wider than its column: the column has to grow
			INode wide = graph.CreateNode(tableNode, new RectD(110, 130, 160, 30));
			graph.CreateEdge(small, wide);

			var configurator = new TableLayoutConfigurator();
			configurator.Prepare(graph);
			LayoutGraphAdapter.ApplyLayout(graph, new GenericPartitionGridStage(new TabularLayout()));
			configurator.Restore(graph);

			// compaction shrinks the stripes to their content; the wide node's column grows to hold it
			Assert.Equal(new[] { 30.0, 160.0 }, columns.Select(c => c.Size).ToArray());
			Assert.Equal(new[] { 30.0, 30.0 }, rows.Select(r => r.Size).ToArray());
			// each node lies in its row and column, relative to the table node
			PointD origin = tableNode.Layout.GetTopLeft();
			foreach (var (node, row, column) in new[] { (small, rows[0], columns[0]), (wide, rows[1], columns[1]) })
			{
				RectD cell = new RectD(origin.X + column.Layout.X, origin.Y + row.Layout.Y, column.Layout.Width, row.Layout.Height);
				Assert.True(Inside(node.Layout.ToRectD(), cell), node + " outside " + cell);
			}
			Assert.Equal(new RectD(0, 0, 190, 60), tableNode.Layout.ToRectD());
		}
			[Fact]
		public void TabularLayoutWithAFixedGridPutsNodesIntoTheirCellsAlignedAsDescribed()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode wide = graph.CreateNode(new RectD(0, 0, 100, 30));
			INode b = graph.CreateNode(new RectD(0, 0, 30, 30));

			var data = new TabularLayoutData();
			data.PartitionGridData.Grid = new PartitionGrid(3, 2);
			data.PartitionGridData.RowIndices.Mapper[a] = 2;
			data.PartitionGridData.ColumnIndices.Mapper[a] = 1;
			data.PartitionGridData.RowIndices.Mapper[wide] = 0;
			data.PartitionGridData.ColumnIndices.Mapper[wide] = 1;
			data.PartitionGridData.RowIndices.Mapper[b] = 1;
			data.PartitionGridData.ColumnIndices.Mapper[b] = 0;
			data.NodeLayoutDescriptors.Mapper[a] = new NodeLayoutDescriptor { HorizontalAlignment = 1 };
			LayoutGraphAdapter.ApplyLayout(graph, new TabularLayout { LayoutPolicy = LayoutPolicy.FixedSize }, data);

			// rows from top to bottom: wide, b, a; b in the left column, the others in the right one
			Assert.True(b.Layout.Y >= wide.Layout.Y + 30 && a.Layout.Y >= b.Layout.Y + 30);
			Assert.True(wide.Layout.X >= b.Layout.X + 30);
			// a sits at the right end of its column, the column as wide as the wide node
			Assert.Equal(wide.Layout.X + 100, a.Layout.X + 30, 6);
		}

		[Fact]
		public void TabularLayoutRejectsAFixedSizeWithoutGridAndTwoNodesInOneCell()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(0, 0, 30, 30));

			Assert.Throws<InvalidGraphStructureException>(() => LayoutGraphAdapter.ApplyLayout(graph,
				new TabularLayout { LayoutPolicy = LayoutPolicy.FixedSize }, new TabularLayoutData()));

			// room for both, but both ask for the first cell
			var data = new TabularLayoutData();
			data.PartitionGridData.Grid = new PartitionGrid(2, 2);
			data.PartitionGridData.RowIndices.Mapper[a] = 0;
			data.PartitionGridData.RowIndices.Mapper[b] = 0;
			Assert.Throws<ArgumentException>(() => LayoutGraphAdapter.ApplyLayout(graph,
				new TabularLayout { LayoutPolicy = LayoutPolicy.FixedSize }, data));
		}
			[Fact]
		public void TableLayoutConfiguratorMustBeCleanedUpBeforeItPreparesAgain()
		{
			var graph = new DefaultGraph();
			var table = new Table();
			table.SetSize(table.CreateRow(), 100);
			table.SetSize(table.CreateColumn(), 100);
			INode tableNode = graph.CreateGroupNode(null, new RectD(0, 0, 100, 100));
			graph.SetStyle(tableNode, new TableNodeStyle(table));
			graph.CreateNode(tableNode, new RectD(30, 30, 30, 30));

			var configurator = new TableLayoutConfigurator();
			configurator.Prepare(graph);
			Assert.NotNull(graph.MapperRegistry.GetMapper<object, PartitionGrid>(PartitionGrid.PartitionGridDpKey));
			Assert.Throws<ArgumentException>(() => configurator.Prepare(graph));

			// CleanUp takes the grid away again, after which it may prepare anew
			configurator.CleanUp(graph);
			Assert.Null(graph.MapperRegistry.GetMapper<object, PartitionGrid>(PartitionGrid.PartitionGridDpKey));
			configurator.Prepare(graph);
			Assert.NotNull(configurator.Grid);
		}

		[Fact]
		public void BusRouterRoutesTheEdgesOfABusOrthogonallyAlongACommonBackbone()
		{
			var graph = new DefaultGraph();
			INode hub = graph.CreateNode(new RectD(150, 0, 60, 30));
			INode[] leaves = Enumerable.Range(0, 4).Select(i => graph.CreateNode(new RectD(i * 100, 200, 60, 30))).ToArray();
			IEdge[] edges = leaves.Select(l => graph.CreateEdge(hub, l)).ToArray();

			var data = new BusRouterData();
			foreach (IEdge e in edges)
			{
				data.EdgeDescriptors.Mapper[e] = new BusDescriptor("bus");
			}
			LayoutGraphAdapter.ApplyLayout(graph, new BusRouter(), data);

			Assert.All(edges, AssertOrthogonal);
			// every edge runs down one vertical backbone from the hub, which owns the hub and the
			// two middle leaves: those hang on it directly
			double[] backbones = edges.Select(e => Path(e)[1].X).Distinct().ToArray();
			Assert.Single(backbones);
			Assert.InRange(backbones[0], 150, 210);
			Assert.All(edges.Skip(1).Take(2), e => Assert.Equal(3, Path(e).Count));
		}

		[Fact]
		public void BusRouterSpreadsNoMoreTrackPositionsThanAsked()
		{
			var tracks = new BusRouter.TrackSettings(new BusRouter()) { CenterPc = false };

			Assert.Single(tracks.ComputeTrackPositions(1, 0, 100, true));
		}

		[Fact]
		public void ChannelEdgeRouterRoutesTheAffectedEdgesOrthogonally()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(200, 150, 30, 30));
			INode c = graph.CreateNode(new RectD(0, 300, 30, 30));
			INode d = graph.CreateNode(new RectD(300, 0, 30, 30));
			IEdge ab = graph.CreateEdge(a, b);
			IEdge cd = graph.CreateEdge(c, d);
			IEdge ac = graph.CreateEdge(a, c);
			graph.AddBend(ac, new PointD(-60, 150), 0);

			var data = new ChannelEdgeRouterData();
			data.AffectedEdges.Items.Add(ab);
			data.AffectedEdges.Items.Add(cd);
			LayoutGraphAdapter.ApplyLayout(graph, new ChannelEdgeRouter(), data);

			AssertOrthogonal(ab);
			AssertOrthogonal(cd);
			Assert.NotEmpty(ab.Bends);
			Assert.False(PathCrosses(cd, a.Layout.ToRectD()) || PathCrosses(cd, b.Layout.ToRectD()));
			// the edge that is not affected keeps its slanted path
			Assert.Equal(new[] { new PointD(-60, 150) }, ac.Bends.Select(p => new PointD(p.Location.X, p.Location.Y)).ToArray());

			// a cancel through the data's abort handler stops the router
			data.AbortHandler.Cancel();
			Assert.Throws<AlgorithmAbortedException>(() => LayoutGraphAdapter.ApplyLayout(graph, new ChannelEdgeRouter(), data));
		}

		[Fact]
		public void OrthogonalSegmentDistributionStageKeepsSegmentsOnANodesRightBorderOutsideTheNode()
		{
			// two segments run down a's right border, where b's left border also lies
			var graph = new DefaultGraph();
			INode p = graph.CreateNode(new RectD(-100, 75, 10, 10));
			INode q = graph.CreateNode(new RectD(-100, 175, 10, 10));
			INode a = graph.CreateNode(new RectD(0, 100, 30, 60));
			graph.CreateNode(new RectD(30, 0, 30, 30));
			IEdge[] edges = { graph.CreateEdge(p, q), graph.CreateEdge(p, q) };
			foreach (IEdge e in edges)
			{
				graph.AddBend(e, new PointD(30, 80), 0);
				graph.AddBend(e, new PointD(30, 180), 1);
			}

			LayoutGraphAdapter.ApplyLayout(graph, new OrthogonalSegmentDistributionStage());

			Assert.All(edges, e => Assert.False(PathCrosses(e, a.Layout.ToRectD())));
		}

		[Fact]
		public void BusRouterGivesEachBusItsOwnBackboneAndLeavesEdgesOutsideTheScope()
		{
			var graph = new DefaultGraph();
			INode hub = graph.CreateNode(new RectD(150, 0, 60, 30));
			INode[] leaves = Enumerable.Range(0, 4).Select(i => graph.CreateNode(new RectD(i * 100, 200, 60, 30))).ToArray();
			IEdge[] edges = leaves.Select(l => graph.CreateEdge(hub, l)).ToArray();
			INode other = graph.CreateNode(new RectD(500, 0, 30, 30));
			IEdge untouched = graph.CreateEdge(other, leaves[3]);
			graph.AddBend(untouched, new PointD(600, 100), 0);

			var data = new BusRouterData();
			for (int i = 0; i < edges.Length; i++)
			{
				data.EdgeDescriptors.Mapper[edges[i]] = new BusDescriptor(i < 2 ? "left" : "right");
				data.AffectedEdges.Items.Add(edges[i]);
			}
			LayoutGraphAdapter.ApplyLayout(graph, new BusRouter { Scope = Scope.RouteAffectedEdges }, data);

			Assert.All(edges, AssertOrthogonal);
			Assert.Equal(new[] { new PointD(600, 100) }, untouched.Bends.Select(p => new PointD(p.Location.X, p.Location.Y)).ToArray());
			// the edges of one bus leave the hub together along one backbone, the other bus along another
			Assert.Equal(Path(edges[0])[1], Path(edges[1])[1]);
			Assert.Equal(Path(edges[2])[1], Path(edges[3])[1]);
			Assert.NotEqual(Path(edges[0])[1].X, Path(edges[2])[1].X);
		}
		/// <summary>An edge label model with five places along the line between the edge's ports, above it.</summary>
		private sealed class AlongEdgeLabelModel : ILabelModel, ILabelModelParameterProvider, ILookup
		{
			internal static readonly AlongEdgeLabelModel Instance = new AlongEdgeLabelModel();
			private readonly ILabelModelParameter[] places;

			private AlongEdgeLabelModel()
			{
				places = new[] { 0.1, 0.3, 0.5, 0.7, 0.9 }.Select(r => (ILabelModelParameter) new Place(this, r)).ToArray();
			}

			internal sealed class Place : ILabelModelParameter
			{
				internal Place(ILabelModel model, double ratio) { Model = model; Ratio = ratio; }
				public ILabelModel Model { get; private set; }
				public double Ratio { get; private set; }
			}

			public IOrientedRectangle GetGeometry(ILabel label, ILabelModelParameter parameter)
			{
				var edge = (IEdge) label.Owner;
				PointD s = edge.SourcePort.GetLocation(), t = edge.TargetPort.GetLocation();
				double r = ((Place) parameter).Ratio;
				double x = s.X + (t.X - s.X) * r - label.PreferredSize.Width / 2, y = s.Y + (t.Y - s.Y) * r - 2;
				return OrientedRectangle.CreateImmutable(x, y, label.PreferredSize.Width, label.PreferredSize.Height, 0, -1);
			}

			public ILookup GetContext(ILabel label, ILabelModelParameter parameter) { return this; }
			public ILabelModelParameter CreateDefaultParameter() { return places[2]; }
			public IEnumerable<ILabelModelParameter> GetParameters(ILabel label, ILabelModel model) { return places; }
			public object Lookup(Type type) { return type.IsInstanceOfType(this) ? this : null; }
		}

		[Fact]
		public void GenericLabelingPlacesEdgeLabelsAtFreePlacesTheirModelOffers()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(400, 0, 30, 30));
			// a node right above the middle of the edge
			INode c = graph.CreateNode(new RectD(180, -40, 70, 30));
			IEdge ab = graph.CreateEdge(a, b);
			ILabel first = graph.AddLabel(ab, "first", AlongEdgeLabelModel.Instance.CreateDefaultParameter(), new SizeD(40, 12));
			ILabel second = graph.AddLabel(ab, "second", AlongEdgeLabelModel.Instance.CreateDefaultParameter(), new SizeD(40, 12));
			Assert.True(Overlap(first.GetLayout(), second.GetLayout()));

			LayoutGraphAdapter.ApplyLayout(graph, new GenericLabeling(), new LabelingData());

			Assert.IsType<AlongEdgeLabelModel.Place>(first.LayoutParameter);
			Assert.False(Overlap(first.GetLayout(), second.GetLayout()));
			Assert.All(new[] { first, second }, l => Assert.False(Overlap(l.GetLayout().GetBounds(), c.Layout.ToRectD())));
		}

		// Label-keyed layout data reaches the algorithms; free node labels get candidates.
		[Fact]
		public void LabelingDataMovesOnlyTheAffectedLabels()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 100, 60));
			ILabel first = graph.AddLabel(a, "first", new SizeD(40, 12));
			ILabel second = graph.AddLabel(a, "second", new SizeD(40, 12));
			var key = new ILabelLayoutDpKey<bool>(typeof(LayoutJobsTests), "Affected");
			var data = new LabelingData();
			data.AffectedLabels.DpKey = key;
			data.AffectedLabels.Items.Add(first);

			LayoutGraphAdapter.ApplyLayout(graph, new GenericLabeling { MoveInternalNodeLabels = true, AffectedLabelsDpKey = key }, data);

			Assert.NotSame(InteriorLabelModel.Center, first.LayoutParameter);
			Assert.Same(InteriorLabelModel.Center, second.LayoutParameter);
		}

		[Fact]
		public void LabelingDataGivesALabelTheCandidatesOfItsNamedModel()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 100, 60));
			ILabel label = graph.AddLabel(a, "label", new SizeD(40, 12));
			var data = new LabelingData();
			data.NodeLabelModels.Mapper[label] = new DiscreteNodeLabelLayoutModel(DiscreteNodeLabelPositions.BottomCenter, 0);

			LayoutGraphAdapter.ApplyLayout(graph, new GenericLabeling { MoveInternalNodeLabels = true }, data);

			Assert.Same(InteriorLabelModel.South, label.LayoutParameter);
		}

		[Fact]
		public void LabelingDataPutsAnEdgeLabelAtItsPreferredPlacement()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(200, 0, 30, 30));
			IEdge ab = graph.CreateEdge(a, b);
			ILabel label = graph.AddLabel(ab, "label", new SizeD(40, 12));
			var data = new LabelingData();
			data.EdgeLabelPreferredPlacement.Mapper[label] = new PreferredPlacementDescriptor
			{
				PlaceAlongEdge = LabelPlacements.AtSource, SideOfEdge = LabelPlacements.LeftOfEdge
			};

			LayoutGraphAdapter.ApplyLayout(graph, new GenericLabeling(), data);

			// the edge runs east along y = 15 from x = 30 to 200: left of it is above, the source half is west
			RectD bounds = label.GetLayout().GetBounds();
			Assert.True(bounds.Y + bounds.Height <= 15);
			Assert.True(bounds.X + bounds.Width * 0.5 < 100);
		}

		[Fact]
		public void PolylineEdgeRouterDataLetsAnEdgeCrossTheIgnoredLabel()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(300, 0, 30, 30));
			INode c = graph.CreateNode(new RectD(140, -200, 40, 20));
			// c's label hangs across the straight line from a to b
			ILabel label = graph.AddLabel(c, "c", FreeLabelModel.Instance.CreateParameter(new PointD(0, 205)), new SizeD(40, 40));
			IEdge ab = graph.CreateEdge(a, b);
			var data = new zaldaNia.Layout.Router.Polyline.PolylineEdgeRouterData();
			data.IgnoredLabels.Items.Add(label);

			LayoutGraphAdapter.ApplyLayout(graph, new zaldaNia.Layout.Router.Polyline.EdgeRouter { ConsiderNodeLabels = true }, data);

			Assert.Equal(2, Path(ab).Count);
		}

		[Fact]
		public void GenericLabelingMovesAFreeNodeLabelOffItsNeighbourBesideItsOwnNode()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 60, 40));
			INode b = graph.CreateNode(new RectD(100, 0, 60, 40));
			// a's label lies on b
			ILabel label = graph.AddLabel(a, "a", FreeLabelModel.Instance.CreateParameter(new PointD(100, 0)), new SizeD(40, 12));

			LayoutGraphAdapter.ApplyLayout(graph, new GenericLabeling(), new LabelingData());

			RectD bounds = label.GetLayout().GetBounds();
			Assert.False(Overlap(bounds, a.Layout.ToRectD()));
			Assert.False(Overlap(bounds, b.Layout.ToRectD()));
			Assert.True(Overlap(bounds, new RectD(-20, -20, 100, 80)));
		}

		[Fact]
		public void ChannelEdgeRouterHonoursPortConstraints()
		{
			var graph = new DefaultGraph();
			INode a = graph.CreateNode(new RectD(0, 0, 30, 30));
			INode b = graph.CreateNode(new RectD(200, 150, 30, 30));
			IEdge ab = graph.CreateEdge(a, b);

			// leave a at its bottom, reach b at its left side
			var data = new ChannelEdgeRouterData();
			data.SourcePortConstraints.Mapper[ab] = PortConstraint.Create(PortSide.South);
			data.TargetPortConstraints.Mapper[ab] = PortConstraint.Create(PortSide.West);
			LayoutGraphAdapter.ApplyLayout(graph, new ChannelEdgeRouter(), data);

			List<PointD> path = Path(ab);
			AssertOrthogonal(ab);
			Assert.Equal(a.Layout.Y + a.Layout.Height, path[0].Y, 6);
			Assert.Equal(path[0].X, path[1].X, 6);
			Assert.Equal(b.Layout.X, path.Last().X, 6);
			Assert.Equal(path.Last().Y, path[path.Count - 2].Y, 6);
		}
	}
}
