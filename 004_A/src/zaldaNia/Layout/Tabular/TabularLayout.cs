using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Tabular
{
	/// <summary>
	/// A layout algorithm that arranges the nodes of a graph in an orthogonal grid.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class uses the partition grid of the input graph to decide
	/// which cell of the grid to place each node in.
	/// This class also expands the grid in accordance to the size requirements
	/// of the nodes to be placed, so that no node overlaps occur.
	/// </para>
	/// <para>
	/// Nodes that do not specify the cell they are to be placed in are put into the
	/// remaining free cells. Depending on the <see cref="LayoutPolicy"/>, the grid is
	/// either taken as it is, created from scratch or derived from the current node positions.
	/// </para>
	/// <para>
	/// This class can incorporate any additional space that was reserved for decorating each node
	/// with a label. The details of this process can be customized via the
	/// <see cref="ConsiderNodeLabels"/> property.
	/// </para>
	/// </remarks>
	public class TabularLayout : ILayoutAlgorithm
  {
	/// <summary>
	/// Data provider key for assigning a specific <see cref="NodeLayoutDescriptor"/>
	/// to the nodes handled by this instance.
	/// </summary>
	public static readonly zaldaNia.Algorithms.NodeDpKey<NodeLayoutDescriptor> NodeLayoutDescriptorDpKey = new zaldaNia.Algorithms.NodeDpKey<NodeLayoutDescriptor>(typeof(TabularLayout), "NodeLayoutDescriptorDpKey");

	  private NodeLayoutDescriptor defaultDescriptor;
	  private bool considerNodeLabels = true;

	  public TabularLayout()
	  {
		defaultDescriptor = new NodeLayoutDescriptor();
	  }

		/// <summary>
		/// Gets or sets the default layout descriptor for all nodes.
		/// Specifically exempted nodes, i.e., for which the <see cref="NodeLayoutDescriptorDpKey"/>
		/// data provider of the input <see cref="LayoutGraph"/> contains another instance of
		/// <see cref="NodeLayoutDescriptor"/>, will use that instance instead of the default.
		/// </summary>
		/// <remarks>
		/// There is no need to repeatedly change the default descriptor for a
		/// sequence of layouts.
		/// </remarks>
		/// <exception cref="ArgumentException">if the value is <code>null</code>.</exception>
		/// <seealso cref="NodeLayoutDescriptor"/>
		public virtual NodeLayoutDescriptor DefaultNodeLayoutDescriptor
		{
			get
			{
				return defaultDescriptor;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentException("Default descriptor must not be null!");
				}
				defaultDescriptor = value;
			}
		}

	  private sbyte policy;

		/// <summary>
		/// Gets or sets the placement option.
		/// The default value is <see cref="Tabular.LayoutPolicy.FromScratch"/>,
		/// which essentially allows for a complete relayout of the graph.
		/// </summary>
		public virtual LayoutPolicy LayoutPolicy
		{
			get
			{
			  return (LayoutPolicy) policy;
			}
			set
			{
				if (value != LayoutPolicy.FromScratch && value != LayoutPolicy.FixedSize && value != LayoutPolicy.FromSketch)
				{
				  throw new ArgumentException("Unknown policy specified.");
				}
			  policy = (sbyte) value;
			}
		}

		/// <summary>
		/// Gets or sets whether space for the labels of the nodes should be taken into account
		/// when computing the cell widths and heights of this layout algorithm.
		/// </summary>
		/// <remarks>
		/// The default value is <code>true</code>.
		/// </remarks>
		public virtual bool ConsiderNodeLabels
		{
			get
			{
			  return considerNodeLabels;
			}
			set
			{
			  considerNodeLabels = value;
			}
		}

	  private IComparer<object> nodeComparer;

		/// <summary>
		/// Determines how to sort the nodes that do <em>not</em> specify their partition cell grid
		/// indices.
		/// The default is <code>null</code>, which means that the original node order will be
		/// preserved.
		/// </summary>
		public virtual IComparer<object> NodeComparer
		{
			get
			{
			  return nodeComparer;
			}
			set
			{
			  nodeComparer = value;
			}
		}

	  private Node[] cellNodes;

	  private PartitionCellId[] cellIds;

	  private IDataProvider descriptorProvider;

	  private IDataProvider originalCellIdProvider;

	  private bool cellIdProviderReplaced;

	  private INodeMap xOffsets;

	  private INodeMap yOffsets;

	/// <summary>
	/// Arranges the nodes of the graph in the cells of a grid.
	/// </summary>
	/// <param name="graph">The graph to be arranged.</param>
	/// <exception cref="InvalidGraphStructureException">if the layout policy is
	/// <see cref="Tabular.LayoutPolicy.FixedSize"/> and no <see cref="PartitionGrid"/> is defined
	/// or the number of nodes exceeds the number of available table cells.</exception>
	/// <exception cref="ArgumentException">if a node is mapped to multiple cells
	/// or multiple nodes are mapped to the same cell.</exception>
	public virtual void ApplyLayout(LayoutGraph graph)
	{
	  // An empty graph needs no grid; returning here also avoids indexing the first node in the
	  // sketch and grid code.
	  if (graph.NodeCount == 0)
	  {
		return;
	  }

	  global::zaldaNia.Algorithms.Util.LayoutGraphHider spanningGroupHider = null;
	  // Spanning group nodes are hidden first so they do not claim a single cell; after layout
	  // they are sized to cover all their cells.
	  spanningGroupHider = HideSpanningGroups(graph);

	  // Holds each descendant's offset from its top-level group, so contents can follow their
	  // group once it is placed.
	  INodeMap grpContentsMap = global::zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap(); // will store node offsets
	  // now hide the contents of all top-level group nodes; they are moved along with their group.
	  global::zaldaNia.Algorithms.Util.LayoutGraphHider contentsHider = HideGroupContents(graph, grpContentsMap);

	  int nodeCount = graph.NodeCount;
	  // A single node is left where it is; no grid, offsets or cell ids are created for it.
	  if (nodeCount > 1)
	  {
		// In order to accommodate the true size of the nodes, we need
		// to store the row/column coordinates so that we can arrange the nodes later.
		xOffsets = graph.CreateNodeMap();
		yOffsets = graph.CreateNodeMap();

		descriptorProvider = graph.GetDataProvider(NodeLayoutDescriptorDpKey);

		// may be null if no/wrong partition info
		PartitionGrid partitionGrid = GetPartitionGrid(graph);
		PartitionGrid grid = partitionGrid == null ? new PartitionGrid() : partitionGrid;

		// check if graph elements fit into the grid
		if (policy == (sbyte) LayoutPolicy.FromSketch)
		{
		  CreateGridFromSketch(graph, grid);
		}
		else if (policy == (sbyte) LayoutPolicy.FixedSize)
		{
		  if (partitionGrid == null)
		  {
			throw new global::zaldaNia.Algorithms.InvalidGraphStructureException("No PartitionGrid defined.");
		  }
		  if (grid.GetRowsInternal().Count * grid.GetColumnsInternal().Count < nodeCount)
		  {
			throw new global::zaldaNia.Algorithms.InvalidGraphStructureException("Number of nodes is larger than the specified number of table cells.");
		  }
		}
		else
		{
		  // here, we need to create a grid of our own
		  int cols = MathHelper.ToInt(Math.Ceiling(Math.Sqrt(nodeCount)));
		  int rows = cols;
		  // Shrinks the row count while one fewer row would still hold every node; e.g. 7 nodes
		  // give cols = 3, then rows drop from 3 only if 2 * 3 >= 7, which fails, so the grid is 3
		  // x 3; 6 nodes give 3 columns and 2 rows.
		  for (; (rows - 1) * cols >= nodeCount; rows--)
		  {
		  }

		  // save the old row and column for the new cells; use first one always.
		  RowDescriptor rowDescriptor = grid.GetRow(0);
		  ColumnDescriptor columnDescriptor = grid.GetColumn(0);

		  // clear for creation of new cells (always with default descriptor)
		  grid.GetRowsInternal().Clear();
		  grid.GetColumnsInternal().Clear();
		  while (grid.GetRowsInternal().Count < rows)
		  {
			RowDescriptor rd = grid.AddRow();
			if (rowDescriptor != null)
			{
			  CopyRowSettings(rd, rowDescriptor);
			}
		  }
		  while (grid.GetColumnsInternal().Count < cols)
		  {
			ColumnDescriptor cd = grid.AddColumn();
			if (columnDescriptor != null)
			{
			  CopyColumnSettings(cd, columnDescriptor);
			}
		  }
		}

		// Place deferred nodes automatically.
		// Preserve input index otherwise.
		AssignCells(graph, grid);

		// compute width and height for partition columns
		ComputeColumnWidths(graph, grid);

		// compute height and width for partition rows
		ComputeRowHeights(graph, grid);

		// arrange the nodes inside the partition cells
		PlaceNodes(graph, grid);
	  }

	  // Contents are restored before spanning groups, reversing the order in which they were
	  // hidden.
	  RestoreGroupContents(graph, contentsHider, grpContentsMap);

	  // The temporary cell id provider from CreateGridFromSketch is removed, and the original one
	  // restored if there was one.
	  if (cellIdProviderReplaced)
	  {
		graph.RemoveDataProvider(PartitionGrid.PartitionCellIdDpKey);
		if (originalCellIdProvider != null)
		{
		  graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, originalCellIdProvider);
		}
	  }

	  RestoreSpanningGroups(graph, spanningGroupHider);

	  // reset all edge paths
	  LayoutGraphUtilities.ResetPaths(graph, true);

	  // clean up
	  if (xOffsets != null)
	  {
		graph.DisposeNodeMap(xOffsets);
	  }
	  if (yOffsets != null)
	  {
		graph.DisposeNodeMap(yOffsets);
	  }
	  // Per-run state is cleared so a later call starts fresh and holds no references to this
	  // graph.
	  cellNodes = null;
	  cellIds = null;
	  descriptorProvider = null;
	  cellIdProviderReplaced = false;
	  originalCellIdProvider = null;
	  xOffsets = null;
	  yOffsets = null;
	}

	private static void RestoreSpanningGroups(LayoutGraph graph, global::zaldaNia.Algorithms.Util.LayoutGraphHider hider)
	{
	  if (hider != null) // Spanning group nodes were hidden.
	  {
		global::zaldaNia.Algorithms.NodeList nl = new global::zaldaNia.Algorithms.NodeList(hider.GetHiddenNodeCursor());
		hider.UnhideAll();
		IDataProvider pcid = graph.GetDataProvider(global::zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
		global::zaldaNia.Algorithms.INodeCursor nc = nl.Nodes();
		while (nc.Ok)
		{
		  Node v = nc.Node;
		  PartitionCellId pp = (PartitionCellId) pcid.Get(v);
		  double minCX = double.MaxValue;
		  double minCY = double.MaxValue;
		  double maxCX = double.MinValue;
		  double maxCY = double.MinValue;
		  foreach (PartitionCellId.Cell sp in pp.Cells)
		  {
			ColumnDescriptor cd = sp.Column;
			minCX = Math.Min(minCX, cd.ComputedPosition);
			maxCX = Math.Max(maxCX, cd.ComputedPosition + cd.ComputedWidth);
			RowDescriptor rd = sp.Row;
			minCY = Math.Min(minCY, rd.ComputedPosition);
			maxCY = Math.Max(maxCY, rd.ComputedPosition + rd.ComputedHeight);
		  }

			// fit the group node to the cells it spans
		  graph.SetSize(v, maxCX - minCX, maxCY - minCY);
		  graph.SetLocation(v, minCX, minCY);

			nc.Next();
		}
	  }
	}

	private static global::zaldaNia.Algorithms.Util.LayoutGraphHider HideSpanningGroups(LayoutGraph graph)
	{
	  if (GroupingSupport.IsGrouped(graph))
	  {
		// Hide group nodes that span multiple partition cells.
		// They are fitted to their cells after the layout.
		global::zaldaNia.Algorithms.Util.LayoutGraphHider hider = new global::zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
		global::zaldaNia.Algorithms.NodeList spanningGroups = new global::zaldaNia.Algorithms.NodeList();
		IDataProvider pcid = graph.GetDataProvider(global::zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
		if (pcid != null)
		{
		  GroupingSupport gs = new GroupingSupport(graph);
		  global::zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor();
		  while (nc.Ok)
		  {
			Node v = nc.Node;
			PartitionCellId pcidv = (PartitionCellId) pcid.Get(v);
			if (gs.IsGroupNode(v) && pcidv != null && pcidv.IsSpanning)
			{
			  spanningGroups.Add(v);
			}
			nc.Next();
		  }
		  gs.Dispose();
		}
		hider.Hide(spanningGroups);
		return hider;
	  }
	  return null;
	}

	private static void RestoreGroupContents(LayoutGraph graph, global::zaldaNia.Algorithms.Util.LayoutGraphHider hider, INodeMap offsets)
	{
	  if (hider != null && offsets != null)
	  {
		global::zaldaNia.Algorithms.NodeList nodeList = new global::zaldaNia.Algorithms.NodeList(hider.GetHiddenNodeCursor());
		hider.UnhideAll(); // make sure hidden nodes get handled
		GroupingSupport gs = new GroupingSupport(graph);

		global::zaldaNia.Algorithms.INodeCursor nc = nodeList.Nodes();
		while (nc.Ok)
		{
		  Node v = nc.Node;

		  Object tmp = offsets.Get(v);
		  if (tmp != null)
		  {
			NodeOffset tmpHolder = (NodeOffset) tmp;
			INodeLayout groupNodeLayout = graph.GetNodeLayout(tmpHolder.groupNode);
			// The node goes back to its group's new position plus the saved offset, keeping the
			// group's inner arrangement.
			graph.SetLocation(v, groupNodeLayout.X + tmpHolder.offsetX, groupNodeLayout.Y + tmpHolder.offsetY);
		  }
		  nc.Next();
		}
		gs.Dispose();
	  }
	}

	private static global::zaldaNia.Algorithms.Util.LayoutGraphHider HideGroupContents(LayoutGraph graph, INodeMap offsets)
	{
	  if (GroupingSupport.IsGrouped(graph))
	  {

		// Hide the content of all top-level group nodes. They could disturb layout of their parents
		// and children.
		global::zaldaNia.Algorithms.NodeList containersToHide = new global::zaldaNia.Algorithms.NodeList();
		GroupingSupport gs = new GroupingSupport(graph);
		global::zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
		  Node v = nc.Node;
		  // Only top-level groups are handled; their whole descendant trees are hidden, so nested
		  // groups move with them.
		  if (gs.IsGroupNode(v) && gs.GetParent(v) == null)
		  {
			INodeLayout groupNodeLayout = graph.GetNodeLayout(v);
			global::zaldaNia.Algorithms.INodeCursor gc = gs.GetDescendants(v).Nodes();
			while (gc.Ok)
			{
			  Node descendant = gc.Node;
			  INodeLayout descendantNodeL = graph.GetNodeLayout(descendant);
			  // Offset is taken from the current positions before layout; e.g. a child at (120,
			  // 40) in a group at (100, 30) stores (20, 10).
			  offsets.Set(descendant, new NodeOffset(descendantNodeL.X - groupNodeLayout.X, descendantNodeL.Y - groupNodeLayout.Y, v));

				containersToHide.Add(descendant);
				gc.Next();
			}
		  }
		  nc.Next();
		}
		gs.Dispose();
		global::zaldaNia.Algorithms.Util.LayoutGraphHider hider = new global::zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
		hider.Hide(containersToHide);
		return hider;
	  }
	  return null;
	}

	/// <summary>
	/// Initialize the <see cref="PartitionGrid"/> with the information specified
	/// for the node set.
	/// </summary>
	private void AssignCells(LayoutGraph graph, PartitionGrid partitionGrid)
	{
	  global::zaldaNia.Algorithms.NodeList noPartitionPlacement = new global::zaldaNia.Algorithms.NodeList();

	  // decide on the number of rows/columns.
	  int numRows = partitionGrid.GetRowsInternal().Count;
	  int numColumns = partitionGrid.GetColumnsInternal().Count;

	  // Under FromScratch the partition cell ids in the graph are ignored and every node is placed
	  // in input order (or comparer order), filling cells row by row.
	  bool useIndexOrder = policy == (sbyte) LayoutPolicy.FromScratch;

	  // realize this partition layout
	  IDataProvider pcidp = graph.GetDataProvider(global::zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);

	  int cellCount = numRows * numColumns;
	  bool[] occupied = new bool[cellCount];
	  cellNodes = new Node[cellCount];
	  cellIds = new PartitionCellId[cellCount];

	  global::zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor();
	  while (nc.Ok)
	  {
		Node v = nc.Node;
		bool partitionCellPlaced = false;
		if (pcidp != null && !useIndexOrder)
		{
		  PartitionCellId pcidv = (PartitionCellId) pcidp.Get(v);
		  if (pcidv != null)
		  { // map it.
			// a multi-cell is specified.
			IEnumerable<PartitionCellId.Cell> pcidvCells = pcidv.Cells;
			// Each node may occupy exactly one cell here; spanning ids are only accepted for group
			// nodes, which were hidden before this step.
			if (pcidvCells.Count() > 1)
			{
			  throw new ArgumentException("Multi-cells are not allowed.");
			}
			// there is only one entry in the collection
			PartitionCellId.Cell pc = (PartitionCellId.Cell) CollectionExtensions.AsObjectIterator(pcidvCells).GetValue();
			// Cells are stored row-major; e.g. with 4 columns the cell at row 2, column 1 has
			// index 2 * 4 + 1 = 9.
			int idx = ToCellIndex(numColumns, pc.Row.Index, pc.Column.Index);
			// check for empty cells.
			if (occupied[idx])
			{
			  throw new ArgumentException("Multiple nodes mapped to same partition cell.");
			}
			occupied[idx] = true;
			cellNodes[idx] = v;
			cellIds[idx] = pcidv;
			partitionCellPlaced = true;
		  }
		}
		if (!partitionCellPlaced)
		{
		  noPartitionPlacement.Add(v);
		}
		nc.Next();
	  }

	  if (!noPartitionPlacement.IsEmpty() && nodeComparer != null)
	  {
		noPartitionPlacement.Sort(nodeComparer);
	  }
	  // Free cells are taken in ascending index, so unplaced nodes fill the gaps left by fixed
	  // nodes in row-major order.
	  int actRow1 = FindFreeCell(occupied, 0);
	  while (!noPartitionPlacement.IsEmpty())
	  {
		// Can only happen when fixed cells plus remaining nodes exceed the cell count, which the
		// FixedSize check above guards only by node count, not by fixed positions.
		if (actRow1 < 0)
		{
		  throw new InvalidOperationException("No free cells left for non-fixed nodes");
		}
		Node v = noPartitionPlacement.PopNode();
		int[] c = ToRowAndColumn(actRow1, numColumns);
		// finally add the new cell id
		PartitionCellId @new = partitionGrid.CreateCellId(c[0], c[1]);

		// The new cell id is written back only when the provider accepts data; otherwise it lives
		// in cellIds alone for this run.
		if (pcidp is IDataAcceptor) // default data structures
		{
		  ((IDataAcceptor) pcidp).Set(v, @new);
		}
		cellIds[actRow1] = @new;
		cellNodes[actRow1] = v;

		// The freshly filled cell is never marked occupied, so the search must resume after it
		// rather than from it.
		actRow1 = FindFreeCell(occupied, actRow1 + 1);
	  }

	  // fill up remaining nodes (only if used)
	  while (actRow1 >= 0)
	  {
		int[] vu = ToRowAndColumn(actRow1, numColumns);
		cellIds[actRow1] = partitionGrid.CreateCellId(vu[0], vu[1]);

		actRow1 = FindFreeCell(occupied, actRow1 + 1);
	  }
	}

	// returns index of found free cell; -1 if none available.
	private static int FindFreeCell(bool[] occupied, int start)
	{
	  int index = start;
	  for (; index < occupied.Length; index++)
	  {
		if (!occupied[index])
		{
		  break;
		}
	  }
	  // Returns -1 when no free cell exists at or after start; a start equal to the array length
	  // also yields -1.
	  return index == occupied.Length ? - 1 : index;
	}

	/// <summary>
	/// Adjusts the heights of the <see cref="RowDescriptor"/>s in accordance to the
	/// required heights of the nodes to be placed in the cells of the row.
	/// </summary>
	private void ComputeRowHeights(LayoutGraph graph, PartitionGrid partitionGrid)
	{
	  YList rowDescriptors = partitionGrid.GetRowsInternal();
	  int colCount = partitionGrid.GetColumnsInternal().Count;

	  // first determine minimumHeight of row so that all nodes fit in.
	  IToggleable it = rowDescriptors.GetForwardIterator();
	  while (it.IsEnabled())
	  {
		// nodes are placed in line order. Remaining empty cells default max/min.
		RowDescriptor rowDescriptor = (RowDescriptor) it.GetValue();
		double minHeight = rowDescriptor.MinimumHeight;
		bool noNodes = true;
		int index = 0;
		// Cells of one row are contiguous in the row-major arrays, so walking colCount entries
		// from the row start covers the row.
		int start = ToCellIndex(colCount, rowDescriptor.Index, 0);
		while (index < colCount)
		{
		  Node v = cellNodes[start];
		  if (v != null)
		  {
			minHeight = Math.Max(minHeight, graph.GetHeight(v));
			noNodes = false;
		  }
		  index++;
		  start++;
		}
		double topSpace = 0;
		double bottomSpace = 0;
		if (!noNodes)
		{
		  int row = 0;
		  int rowStart = ToCellIndex(colCount, rowDescriptor.Index, 0);
		  while (row < colCount)
		  {
			Node v = cellNodes[rowStart];
			if (v != null)
			{
			  INodeLayout nodeLayout = graph.GetNodeLayout(v);
			  double oHeightTop = 0;
			  double oHeightBottom = 0;
			  if (considerNodeLabels) // Consider labels in the placement.
			  {
				global::zaldaNia.Algorithms.Geometry.YRectangle labelBB = GetLabelBounds(graph, v);
				if (labelBB.Y < nodeLayout.Y)
				{
				  oHeightTop = nodeLayout.Y - labelBB.Y;
				}
				if (labelBB.Y + labelBB.Height > nodeLayout.Y + nodeLayout.Height)
				{
				  oHeightBottom = labelBB.Y + labelBB.Height - (nodeLayout.Y + nodeLayout.Height);
				}
			  }

			  NodeHalo halo = NodeHalo.GetHalo(graph, v);

			  // the highest overlap with the boundaries
			  double oHeightT = Math.Max(halo.Top, oHeightTop);
			  double oHeightB = Math.Max(halo.bottom, oHeightBottom);
			  // compute potentially different outer boundaries
			  double vAlign = GetDescriptor(v).VerticalAlignment;
			  // adjust space of all cells in accordance to this node
			  topSpace = Math.Max(topSpace, oHeightT + rowDescriptor.TopInset - (minHeight - nodeLayout.Height) * vAlign);
			  // Mirrors the top case with the slack below the node, which is the share 1 - vAlign
			  // of the free height.
			  bottomSpace = Math.Max(bottomSpace, oHeightB + rowDescriptor.BottomInset - (minHeight - nodeLayout.Height) * (1 - vAlign));
			}

			row++;
			rowStart++;
		  }

		  // place the nodes accordingly
		  int r = 0;
		  int rowStart1 = ToCellIndex(colCount, rowDescriptor.Index, 0);
		  while (r < colCount)
		  {
			Node v = cellNodes[rowStart1];
			if (v != null)
			{
			  double vv = GetDescriptor(v).VerticalAlignment;
			  // absolute placement = topspace + place node with respect to minHeight
			  double pos = topSpace + (minHeight - graph.GetHeight(v)) * vv;
			  yOffsets.SetDouble(v, pos);
			}
			r++;
			rowStart1++;
		  }
		}

		// adjust height for the cells in this row. Include labelBBs.
		// extra space is allocated only if the nodes need it.
		rowDescriptor.ComputedHeight = minHeight + topSpace + bottomSpace;
	  }
	}

	/// <summary>
	/// Adjusts the widths of the <see cref="ColumnDescriptor"/>s in accordance to the
	/// required widths of the nodes to be placed in the cells of the column.
	/// </summary>
	private void ComputeColumnWidths(LayoutGraph graph, PartitionGrid partitionGrid)
	{
	  YList colDescriptors = partitionGrid.GetColumnsInternal();
	  int colCount = colDescriptors.Count;
	  int rowCount = partitionGrid.GetRowsInternal().Count;

	  // first determine minimumWidth of column so that all nodes fit in.
	  IToggleable it = colDescriptors.GetForwardIterator();
	  while (it.IsEnabled())
	  {
		ColumnDescriptor columnDescriptor = (ColumnDescriptor) it.GetValue();

		// nodes are placed in line order. Remaining empty cells default max/min.
		int start = ToCellIndex(colCount, 0, columnDescriptor.Index);
		double minWidth = columnDescriptor.MinimumWidth;
		bool noNodes = true;
		int index = 0;
		int start1 = start;
		while (index < rowCount)
		{
		  Node v = cellNodes[start1];
		  if (v != null)
		  {
			minWidth = Math.Max(minWidth, graph.GetWidth(v));
			noNodes = false;
		  }
		  index++;
		  start1 += colCount;
		}
		double leftSpace = 0;
		double rightSpace = 0;

		if (!noNodes)
		{
		  int col = 0;
		  int colStart = start;
		  while (col < rowCount)
		  {
			Node v = cellNodes[colStart];
			if (v != null)
			{
			  INodeLayout nodeLayout = graph.GetNodeLayout(v);
			  double oWidthLeft = 0;
			  double oWidthRight = 0;
			  if (considerNodeLabels) // Consider labels in the placement.
			  {
				global::zaldaNia.Algorithms.Geometry.YRectangle labelBB = GetLabelBounds(graph, v);

				if (labelBB.X < nodeLayout.X)
				{
				  oWidthLeft = nodeLayout.X - labelBB.X;
				}
				if (labelBB.X + labelBB.Width > nodeLayout.X + nodeLayout.Width)
				{
				  oWidthRight = labelBB.X + labelBB.Width - (nodeLayout.X + nodeLayout.Width);
				}
			  }

			  NodeHalo halo = NodeHalo.GetHalo(graph, v);

			  // the highest overlap with the boundaries
			  double oWidthL = Math.Max(halo.left, oWidthLeft);
			  double oWidthR = Math.Max(halo.right, oWidthRight);
			  // compute potentially different outer boundaries
			  double hAlign = GetDescriptor(v).HorizontalAlignment;
			  // adjust space of all cells in accordance to this node
			  leftSpace = Math.Max(leftSpace, oWidthL + columnDescriptor.LeftInset - (minWidth - nodeLayout.Width) * hAlign);
			  rightSpace = Math.Max(rightSpace, oWidthR + columnDescriptor.RightInset - (minWidth - nodeLayout.Width) * (1 - hAlign));
			}
			colStart += colCount;
			col++;
		  }
		  // place the nodes accordingly
		  int c = 0;
		  int rowStart = start;
		  while (c < rowCount)
		  {
			Node v = cellNodes[rowStart];
			if (v != null)
			{
			  double h = GetDescriptor(v).HorizontalAlignment;
			  // absolute placement = leftSpace + place node wrt minWidth
			  double pos = leftSpace + (minWidth - graph.GetWidth(v)) * h;
			  xOffsets.SetDouble(v, pos);
			}
			c++;
			rowStart += colCount;
		  }
		}

		// adjust width for the cells in this column
		// extra space is allocated only if the nodes need it.
		columnDescriptor.ComputedWidth = minWidth + leftSpace + rightSpace;
	  }
	}

	/// <summary>
	/// Sort the nodes in the graph so that the preserved order will yield the
	/// exact same sketch as had been input additionally allowing for small
	/// deviations in the node locations.
	/// </summary>
	private void CreateGridFromSketch(LayoutGraph graph, PartitionGrid partitionGrid)
	{
	  // first well determine the rows of the graph

	  // second we will try to sort by columns
	  INodeMap rowOfNodeMap = global::zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
	  INodeMap columnOfNodeMap = global::zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
	  int maxRowSize = 0;
	  int maxColumnSize = 0;

	  Node[] nodeArray = graph.GetNodeArray();
	  ReferenceDictionary nodeOrder = new ReferenceDictionary();

	  ArrayUtilities.SortArrayWithComparer(nodeArray, new NodeYComparer(graph));

	  // simulate row building
	  ObjectArrayList rows = new ObjectArrayList();
	  // Nodes are swept top to bottom; a node starts a new row only if its top lies at or below
	  // the lowest bottom seen in the current row, so vertically overlapping nodes share a row.
	  ObjectArrayList row = new ObjectArrayList();
	  rows.Add(row);
	  // we require at least one node in the graph, otherwise this stage would not be called.
	  INodeLayout rowNodeLayout = graph.GetNodeLayout(nodeArray[0]);
	  // The first node opens the first row and never gets an entry in rowOfNodeMap, so it reads as
	  // row 0 from the map's default.
	  double rowY = rowNodeLayout.Y + rowNodeLayout.Height;
	  row.Add(nodeArray[0]);
	  for (int i1 = 1; i1 < nodeArray.Length; i1++)
	  {
		Node v = nodeArray[i1];
		INodeLayout layout = graph.GetNodeLayout(v);

		double bottom = layout.Y + layout.Height;
		if (layout.Y >= rowY) // allow small distortions upward
		{
		  row = new ObjectArrayList();
		  rows.Add(row);
		  rowY = bottom;
		}
		else if (bottom > rowY) // fix it
		{
		  // Extends the row band downward so a tall node keeps later overlapping nodes in the same
		  // row.
		  rowY = bottom;
		}

		row.Add(v);
		rowOfNodeMap.SetInt(v, rows.Count - 1);
		maxRowSize = Math.Max(maxRowSize, row.Count);
	  }

	  // second we will create the columns without changing the order of the nodes in each row.

	  ArrayUtilities.SortArrayWithComparer(nodeArray, new NodeXComparer(graph));

	  // simulate column building
	  ObjectArrayList columns = new ObjectArrayList();
	  ObjectArrayList column = new ObjectArrayList();
	  columns.Add(column);
	  // we require at least one node in the graph, otherwise this stage would not be called.
	  INodeLayout columnNodeLayout = graph.GetNodeLayout(nodeArray[0]);
	  double columnX = columnNodeLayout.X + columnNodeLayout.Width;
	  column.Add(nodeArray[0]);
	  for (int i1 = 1; i1 < nodeArray.Length; i1++)
	  {
		Node v = nodeArray[i1];
		INodeLayout layout = graph.GetNodeLayout(v);

		double right = layout.X + layout.Width;
		if (layout.X >= columnX) // allow small distortions to the left.
		{
		  column = new ObjectArrayList();
		  columns.Add(column);
		  columnX = right;
		}
		else if (right > columnX) // fix it
		{
		  columnX = right;
		}

		column.Add(v);
		columnOfNodeMap.SetInt(v, columns.Count - 1);
		maxColumnSize = Math.Max(maxColumnSize, column.Count);
	  }

	  // third we will determine if the resulting grid will be dense or sparse
	  // i.e. if all or most grid cells are occupied

	  // not really exact but will suffice
	  int maxRowWidth = columns.Count;
	  // not really exact but will suffice
	  int maxColumnWidth = rows.Count;

	  bool grid = true;

	  global::zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor();
	  while (nc.Ok)
	  {
		Node v = nc.Node;
		int r = rowOfNodeMap.GetInt(v);
		int c = columnOfNodeMap.GetInt(v);
		// Each node gets a row-major cell index from its row band and column band; two nodes in
		// the same band pair mean the sketch is not a clean grid.
		int arrayIndex = ToCellIndex(columns.Count, r, c);
		// we found a conflict. do not produce a grid and try offset preserving sorting.
		if (nodeOrder.ContainsKey(arrayIndex))
		{
		  grid = false;
		  break;
		}
		nodeOrder[arrayIndex] = v;
		nc.Next();
	  }

	  if (!grid)
	  {
		// ok there is no grid like layout or we produced an ugly structure.
		nodeOrder = new ReferenceDictionary();
		int rowDistortion = Math.Abs(rows.Count - maxRowSize);
		int columnDistortion = Math.Abs(columns.Count - maxColumnSize);
		maxRowWidth = 0;
		maxColumnWidth = 0;

		// best way to model this is to base the whole thing on columns or rows instead of
		// their combination.
		if (rowDistortion < columnDistortion)// distribute nodes on their rows
		{
		  int rowIndex = 0;
		  IToggleable nodes = rows.GetIterator();
		  while (nodes.IsEnabled())
		  {
			ObjectArrayList rowL = (ObjectArrayList) nodes.GetValue();
			// it is only required to sort this small node list now instead of ALL nodes as before.
			ListUtilities.SortWithComparer(rowL, new NodeXComparer(graph));

			int columnIndex = 0;
			IToggleable rowNodes = rowL.GetIterator();
			while (rowNodes.IsEnabled())
			{
			  Node v = (Node) rowNodes.GetValue();
			  // Row-major with maxRowSize columns, so the widest row fits without wrapping.
			  nodeOrder[ToCellIndex(maxRowSize, rowIndex, columnIndex)] = v;
			  maxColumnWidth = Math.Max(rowIndex + 1, maxColumnWidth);
			  maxRowWidth = Math.Max(columnIndex + 1, maxRowWidth);
			  columnIndex++;
			}
			rowIndex++;
		  }
		}
		else// distribute nodes on their columns
		{
		  int columnIndex = 0;
		  IToggleable nodes = columns.GetIterator();
		  while (nodes.IsEnabled())
		  {
			ObjectArrayList columnL = (ObjectArrayList) nodes.GetValue();
			// it is only required to sort this small node list now instead of ALL nodes as before.
			ListUtilities.SortWithComparer(columnL, new NodeYComparer(graph));

			int rowIndex = 0;
			IToggleable columnNodes = columnL.GetIterator();
			while (columnNodes.IsEnabled())
			{
			  Node v = (Node) columnNodes.GetValue();
			  // Indexed with columns.Count as the stride, which matches the column count when
			  // nodes are distributed by columns.
			  nodeOrder[ToCellIndex(columns.Count, rowIndex, columnIndex)] = v;
			  maxColumnWidth = Math.Max(rowIndex + 1, maxColumnWidth);
			  maxRowWidth = Math.Max(columnIndex + 1, maxRowWidth);
			  rowIndex++;
			}
			columnIndex++;
		  }
		}
	  }

	  // remove cells
	  RowDescriptor rowDescriptor = partitionGrid.GetRow(0);
	  ColumnDescriptor columnDescriptor = partitionGrid.GetColumn(0);

	  partitionGrid.GetRowsInternal().Clear();
	  partitionGrid.GetColumnsInternal().Clear();

	  // create rows
	  for (int index = 0; index < maxColumnWidth; index++)
	  {
		RowDescriptor rd = partitionGrid.AddRow();
		if (rowDescriptor != null)
		{
		  CopyRowSettings(rd, rowDescriptor);
		}
	  }

	  // create columns
	  for (int index = 0; index < maxRowWidth; index++)
	  {
		ColumnDescriptor cd = partitionGrid.AddColumn();
		if (columnDescriptor != null)
		{
		  CopyColumnSettings(cd, columnDescriptor);
		}
	  }

	  IDataProvider pcidp = graph.GetDataProvider(global::zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
	  // A provider that cannot accept data is replaced for this run by a temporary map holding the
	  // new cell ids; ApplyLayout removes it afterward and puts the original back.
	  if (pcidp == null || !(pcidp is IDataAcceptor))
	  {
		// the partition grid information is now outdated. We can't keep the old datasource. We replace it
		// with our new information IN PARTITION CELL TERMS ONLY and remove it later.
		// This prevents the original cell information to pollute our intermediary result
		// when getting read by other modules.
		graph.AddDataProvider(global::zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey, global::zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap());
		originalCellIdProvider = pcidp;
		cellIdProviderReplaced = true;
	  }
	  IDataAcceptor pcidp2 = ((IDataAcceptor) graph.GetDataProvider(global::zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey));
	  for (int index = 0; index < maxRowWidth * maxColumnWidth; index++)
	  {
		Node v = (Node) nodeOrder[index];
		if (v != null)
		{
		  // The grid has maxRowWidth columns, so indices are decoded with that stride; this must
		  // match the stride used to fill nodeOrder.
		  int[] c = ToRowAndColumn(index, maxRowWidth);
		  PartitionCellId pc = partitionGrid.CreateCellId(c[0], c[1]);
		  pcidp2.Set(v, pc);
		}
	  }
	}

	private void PlaceNodes(LayoutGraph graph, PartitionGrid partitionGrid)
	{
	  int columnCount = partitionGrid.GetColumnsInternal().Count;
	  // initial placement; origin is upper-left corner
	  double gxpos = 0;
	  double gypos = 0;
	  // Walks cells in row-major order, accumulating x along a row and advancing y after the last
	  // column, so column and row positions are set as a side effect.
	  for (int cell = 0; cell < cellIds.Length; cell++)
	  {
		PartitionCellId pc = cellIds[cell];
		Node v = cellNodes[cell];
		if (v != null)
		{
		  graph.SetLocation(v, gxpos + xOffsets.GetDouble(v), gypos + yOffsets.GetDouble(v));
		}
		ColumnDescriptor columnDescriptor = pc.Column;
		columnDescriptor.ComputedPosition = gxpos;
		gxpos += columnDescriptor.ComputedWidth;
		// Only on the last column is the row's position recorded and its height added, then x
		// resets for the next row.
		if (columnDescriptor.Index == columnCount - 1)
		{
		  RowDescriptor rowDescriptor = pc.Row;
		  rowDescriptor.ComputedPosition = gypos;
		  gypos += rowDescriptor.ComputedHeight;
		  gxpos = 0;
		}
	  }
	}

	private NodeLayoutDescriptor GetDescriptor(Node node)
	{
	  // return either the specific info or default one.
	  if (descriptorProvider != null && descriptorProvider.Get(node) != null)
	  {
		return (NodeLayoutDescriptor) descriptorProvider.Get(node);
	  }
	  return defaultDescriptor;
	}

	private static global::zaldaNia.Algorithms.Geometry.YRectangle GetLabelBounds(LayoutGraph graph, Node node)
	{
	  // Starts from the node's own bounds so the result is never smaller than the node, even with
	  // no labels.
	  global::zaldaNia.Algorithms.Geometry.YRectangle box = graph.GetBoundingBox(node);
	  double minx = box.X;
	  double maxx = box.X + box.Width;
	  double miny = box.Y;
	  double maxy = box.Y + box.Height;

	  foreach (INodeLabelLayout nll in graph.GetNodeLabelLayout(node))
	  {
		global::zaldaNia.Algorithms.Geometry.YRectangle rect = nll.BoundingBox;
		minx = Math.Min(minx, rect.X);
		maxx = Math.Max(maxx, rect.X + rect.Width);
		miny = Math.Min(miny, rect.Y);
		maxy = Math.Max(maxy, rect.Y + rect.Height);
	  }
	  return new global::zaldaNia.Algorithms.Geometry.YRectangle(minx, miny, maxx - minx, maxy - miny);
	}

	private static void CopyRowSettings(RowDescriptor target, RowDescriptor source)
	{
	  target.MinimumHeight = source.MinimumHeight;
	  target.BottomInset = source.BottomInset;
	  target.TopInset = source.TopInset;
	  target.OriginalHeight = source.OriginalHeight;
	  target.OriginalPosition = source.OriginalPosition;
	  target.Tightness = source.Tightness;
	  target.IndexFixed = source.IndexFixed;
	}

	private static void CopyColumnSettings(ColumnDescriptor target, ColumnDescriptor source)
	{
	  target.MinimumWidth = source.MinimumWidth;
	  target.RightInset = source.RightInset;
	  target.LeftInset = source.LeftInset;
	  target.OriginalWidth = source.OriginalWidth;
	  target.OriginalPosition = source.OriginalPosition;
	  target.Tightness = source.Tightness;
	  target.IndexFixed = source.IndexFixed;
	}

	private static PartitionGrid GetPartitionGrid(LayoutGraph graph)
	{
	  PartitionGrid p = null;
	  IDataProvider dp = graph.GetDataProvider(global::zaldaNia.Layout.Grid.PartitionGrid.PartitionGridDpKey);
	  if (dp != null)
	  {
		p = (PartitionGrid) dp.Get(graph);
	  }
	  return p;
	}

	private static int ToCellIndex(int columnCount, int row, int column)
	{
	  return row * columnCount + column;
	}

	private static int[] ToRowAndColumn(int index, int columnCount)
	{
	  // Inverse of ToCellIndex; e.g. index 9 with 4 columns gives row 2, column 1.
	  int row = index / columnCount;
	  return new[]{row, index - row * columnCount};
	}

	 private class NodeYComparer : IComparer<object>
	 {
		private readonly LayoutGraph graph;
		internal NodeYComparer(LayoutGraph graph)
		{
		  this.graph = graph;
		}
		public virtual int Compare(Object edge1, Object edge2)
		{
		  INodeLayout l1 = graph.GetNodeLayout((Node) edge1);
		  INodeLayout l2 = graph.GetNodeLayout((Node) edge2);
		  return global::zaldaNia.Algorithms.Util.Comparers.Compare(l1.Y, l2.Y);
		}
	 }

	 private class NodeXComparer : IComparer<object>
	 {
		private readonly LayoutGraph graph;
		internal NodeXComparer(LayoutGraph graph)
		{
		  this.graph = graph;
		}
		public virtual int Compare(Object edge1, Object edge2)
		{
		  INodeLayout l1 = graph.GetNodeLayout((Node) edge1);
		  INodeLayout l2 = graph.GetNodeLayout((Node) edge2);
		  return global::zaldaNia.Algorithms.Util.Comparers.Compare(l1.X, l2.X);
		}
	 }

	 private sealed class NodeOffset
	 {
	   internal double offsetX;

	   internal double offsetY;

	   internal Node groupNode;
	   public NodeOffset(double offsetX, double offsetY, Node groupNode)
	   {
		 this.offsetX = offsetX;
		 this.offsetY = offsetY;
		 this.groupNode = groupNode;
	   }
	 }
  }
}
