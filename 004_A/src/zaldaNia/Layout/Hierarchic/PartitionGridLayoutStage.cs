/*
 * Runs a hierarchic core layout on a graph whose nodes sit in cells of a partition grid, by
 * rewriting the grid and the graph's data providers into a form the core layout consumes and then
 * mapping the results back. ApplyLayout first decides which group nodes the core layout still
 * treats as groups and installs a cell id provider that drops or fills in ids. Convert then
 * rotates or reverses the grid for the layout orientation, PreprocessForSwimlaneLayout hides group
 * nodes that span cells, and ComputeSwimlaneDescriptors turns occupied columns into swimlanes
 * before the core layout runs. PostprocessFromSwimlaneLayout spreads each lane's width back over
 * its columns, the hidden nodes are sized to their cells, converted grid positions are copied to
 * the original grid, and every replaced provider is restored. Instance fields carry state between
 * these steps within one ApplyLayout call, so the steps depend on running in this order.
 */
namespace zaldaNia.Layout.Hierarchic
{
/// <summary>
/// Layout stage that wraps a core layout; the constructor hands null to the base class, and
/// ApplyLayout delegates to whatever CoreLayout holds when it runs.
/// </summary>
public class PartitionGridLayoutStage : LayoutStageBase
{
		#region Parameters

		/** key to retrieve the swimlane descriptors of the nodes */
		private static readonly zaldaNia.Algorithms.NodeDpKey<SwimlaneDescriptor> nodeDpKey = HierarchicLayout.SwimlaneDescriptorDpKey;

		/** Key to retrieve the underlying {@link OrientationLayout} of the <code>LayoutGraph</code>. */
		private static readonly zaldaNia.Algorithms.GraphDpKey<OrientationLayout> graphDpKey = OrientationLayout.partitionOrientationKey;
		#endregion

		/** Creates a new instance of PartitionGridLayoutStage */
public PartitionGridLayoutStage() : base(null)
{
}

		/**
		 * Returns true for grouping nodes whose children are all grouping nodes with spanning cell ids.
		 */
		private static bool IsUntouchableGroupNode(zaldaNia.Algorithms.Node node, zaldaNia.Layout.Grouping.GroupingSupport groups, zaldaNia.Algorithms.IDataProvider partitionCellIdDp)
		{
			// Plain nodes never qualify. A group node with no children does qualify, because the
			// loop below never runs and the method falls through to true.
			if (!groups.IsGroupNode(node))
			{
				return false;
			}
			zaldaNia.Algorithms.INodeCursor childrenCursor = groups.GetChildren(node).Nodes();
			while (childrenCursor.Ok)
			{
				zaldaNia.Algorithms.Node child = childrenCursor.Node;

				zaldaNia.Layout.Grid.PartitionCellId sccId = (zaldaNia.Layout.Grid.PartitionCellId) partitionCellIdDp.Get(child);
				// A single child that is a plain node, has no cell id or has a one-cell id is
				// enough to make the parent a group the core layout must still handle.
				if (!groups.IsGroupNode(child) || sccId == null || !sccId.IsSpanning)
				{
					return false;
				}
				childrenCursor.Next();
			}
			return true;
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			zaldaNia.Layout.Grid.PartitionGrid grid = zaldaNia.Layout.Grid.PartitionGrid.GetPartitionGrid(graph);
			// Without a partition grid the core layout runs unchanged, and the stop flag is
			// cleared so that a request to stop early only ever lasts for one run.
			if (grid == null)
			{
				CoreLayout.ApplyLayout(graph);
				stopAfterLayeringOrSequencing = false;
				return;
			}

			// The original grid and cell id providers are kept so they can be reinstated at the
			// end, because both keys are overwritten below, first by the wrapping provider and
			// then inside Convert.
			origPartitionGridDp = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionGridDpKey);
			origPartitionCellIdDp = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);

			bool hasSpanningCells = false;
			// Starts true and is cleared by the first node outside the core group map that carries
			// any cell id, so it stays true only when no such node has one; in that case all of
			// them are put into cell (0,0) below.
			bool hasUnassignedNodes = true;
			zaldaNia.Algorithms.IDataProvider partitionCellIdDp = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
			zaldaNia.Algorithms.IDataProvider origGroupDp = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
			zaldaNia.Layout.Grouping.GroupingSupport groups = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
			zaldaNia.Algorithms.INodeMap isCoreGroupNodeNodeMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			for (zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				zaldaNia.Algorithms.Node node = nc.Node;
				zaldaNia.Layout.Grid.PartitionCellId sccId = (zaldaNia.Layout.Grid.PartitionCellId) partitionCellIdDp.Get(node);
				// Nodes kept as plain nodes are non-group nodes and non-spanning untouchable
				// groups. Everything else, that is spanning group nodes and group nodes with at
				// least one child that is not a spanning group, is marked. Example: a group
				// without a cell id whose only child is a plain node is marked; a group whose two
				// children are spanning groups stays plain.
				if (!(groups.IsGroupNode(node) && sccId != null && sccId.IsSpanning) && (!groups.IsGroupNode(node) || IsUntouchableGroupNode(node, groups, partitionCellIdDp)))
				{
					if (sccId != null)
					{
						if (sccId.IsSpanning)
						{
							hasSpanningCells = true;
						}
						hasUnassignedNodes = false;
					}
				}
				else
				{
					// This map becomes the group provider below, so from then on IsGroupNode,
					// GroupingSupport and the core layout regard only the marked nodes as groups.
					isCoreGroupNodeNodeMap.SetBool(node, true);
				}
			}
			// The grouping view was built on the original group provider and is released before
			// that provider is swapped out.
			groups.Dispose();

			graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, isCoreGroupNodeNodeMap);

			if (!graph.Empty)
			{
				// Column and row order are only optimized when no plain node spans several cells,
				// and only for a non-empty graph.
				if (!hasSpanningCells && grid.OptimizeColumnOrder)
				{
					grid.OptimizeColumns(graph);
				}
				if (!hasSpanningCells && grid.OptimizeRowOrder)
				{
					grid.OptimizeRows(graph);
				}
				// Example: if no plain node carries a cell id, every plain node is given cell
				// (0,0) of the grid; otherwise plain nodes without an id keep getting null.
				zaldaNia.Layout.Grid.PartitionCellId frozenCellId = hasUnassignedNodes ? grid.CreateCellId(0, 0) : null;
				// The wrapper reads the saved original cell id provider through this stage
				// instance, so that field has to be set before this provider is queried.
				zaldaNia.Algorithms.IDataProvider modifiedPartitionCellIdDp = new CellIdDataProvider(this, isCoreGroupNodeNodeMap, frozenCellId);
				graph.AddDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey, modifiedPartitionCellIdDp);
			}

			// Convert reads cell ids through the wrapper, then installs its own per-node cell id
			// map and a constant grid provider; all later steps work on the returned converted
			// grid.
			grid = Convert(graph, grid);

			// Saved after Convert but before PreprocessForSwimlaneLayout installs its own parent
			// id map, so it holds the caller's provider, if any.
			zaldaNia.Algorithms.IDataProvider origParentNodeIdDp = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);

			// The returned nodes are spanning group nodes, which the core layout must not place;
			// they are hidden for the duration of the core layout.
			zaldaNia.Algorithms.NodeList fixedNodes = PreprocessForSwimlaneLayout(graph);

			zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(graph);
			hider.Hide(fixedNodes);
			// If hiding left no node, the core layout is skipped and the converted columns and
			// rows just get their minimum sizes stacked from 0, unless the run stops early.
			if (graph.NodeCount > 0)
			{
				ComputeSwimlaneDescriptors(grid, graph);
				CoreLayout.ApplyLayout(graph);
				PostprocessFromSwimlaneLayout(graph);
			}
			else if (!stopAfterLayeringOrSequencing)
			{
				InitializeColumnAndRowDescriptors(grid);
			}
			// Nodes are unhidden before they are placed, since the placement loop below sets their
			// bounds in the graph.
			hider.UnhideAll();

			if (!stopAfterLayeringOrSequencing)
			{
// apply column and row descriptor positions to node bounds
				zaldaNia.Algorithms.IDataProvider gridCellIds = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
				for (zaldaNia.Algorithms.INodeCursor they = fixedNodes.Nodes(); they.Ok; they.Next())
				{
					zaldaNia.Algorithms.Node node = they.Node;

					zaldaNia.Layout.Grid.PartitionCellId cellId = (zaldaNia.Layout.Grid.PartitionCellId) gridCellIds.Get(node);

					// The node's bounds are the union of its cells. Example: cells in columns at 0
					// (width 100) and 100 (width 50), both in a row at 20 (height 40), give
					// location (0, 20) and size 150 by 40.
					double minX = double.MaxValue;
					double minY = double.MaxValue;
					double maxX = double.MinValue;
					double maxY = double.MinValue;

					IToggleable cellIterator = CollectionExtensions.AsObjectIterator(cellId.Cells);
					while (cellIterator.IsEnabled())
					{
						zaldaNia.Layout.Grid.PartitionCellId.Cell cell = (zaldaNia.Layout.Grid.PartitionCellId.Cell) cellIterator.GetValue();

						zaldaNia.Layout.Grid.ColumnDescriptor cd = cell.Column;
						minX = System.Math.Min(minX, cd.ComputedPosition);
						maxX = System.Math.Max(maxX, cd.ComputedPosition + cd.ComputedWidth);

						zaldaNia.Layout.Grid.RowDescriptor rd = cell.Row;
						minY = System.Math.Min(minY, rd.ComputedPosition);
						maxY = System.Math.Max(maxY, rd.ComputedPosition + rd.ComputedHeight);
					}
					graph.SetSize(node, maxX - minX, maxY - minY);
					graph.SetLocation(node, minX, minY);
				}

// reset the edge paths at the fixed nodes
				for (zaldaNia.Algorithms.INodeCursor siblings = fixedNodes.Nodes(); siblings.Ok; siblings.Next())
				{
					// Every edge touching a fixed node has its path reset, since the node only
					// received its size and location after the core layout ran.
					for (zaldaNia.Algorithms.IEdgeCursor incEdges = siblings.Node.GetEdgeCursor(); incEdges.Ok; incEdges.Next())
					{
						LayoutGraphUtilities.ResetPath(graph, incEdges.Edge, true);
					}
				}

				// transfer the computed positions of the converted grid back to the original grid
				TransferConvertedGridPositions(graph);
			}

			// set old parent node id data provider if it existed
			if (origParentNodeIdDp != null)
			{
				// The parent id provider is put back as the caller had it, or the map installed by
				// PreprocessForSwimlaneLayout is removed when the caller had none.
				graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, origParentNodeIdDp);
			}
			else if (graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey) != null)
			{
				graph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
			}

			// set or remove group DP
			if (origGroupDp != null)
			{
				// The core group map installed at the start is replaced by the caller's group
				// provider, or removed when there was none.
				graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey, origGroupDp);
			}
			else
			{
				graph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
			}

			// Reinstates the grid and cell id providers captured at the start, undoing both the
			// wrapper and Convert's replacements.
			graph.AddDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey, origPartitionCellIdDp);
			graph.AddDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionGridDpKey, origPartitionGridDp);

			// Cleared at the end of every run, so a stop request set through
			// SetStopAfterLayeringOrSequencing applies to the next run only.
			stopAfterLayeringOrSequencing = false;
		}

		private void TransferConvertedGridPositions(LayoutGraph graph)
		{
			// Reads the original grid from the provider saved at the start, since the grid key
			// currently points at the converted grid.
			zaldaNia.Layout.Grid.PartitionGrid partitions = (zaldaNia.Layout.Grid.PartitionGrid) origPartitionGridDp.Get(graph);
			// Each branch mirrors the matching branch of Convert: an axis whose index order
			// Convert reversed takes the far edge (position plus extent) of its converted
			// descriptor, and other axes take the position. Example: top to bottom with mirrored
			// coordinates, a converted column at 200 with width 80 gives the original column
			// position 280.
			if (orientation == LayoutOrientation.TopToBottom)
			{
				for (zaldaNia.Algorithms.ICursor it = partitions.GetColumnsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.ColumnDescriptor column = (zaldaNia.Layout.Grid.ColumnDescriptor) it.Current;
					zaldaNia.Layout.Grid.ColumnDescriptor convertedColumn = (zaldaNia.Layout.Grid.ColumnDescriptor) columnDescriptorMap[column];

					if (mirrorCoords)
					{
						column.ComputedPosition = convertedColumn.ComputedPosition + convertedColumn.ComputedWidth;
					}
					else
					{
						column.ComputedPosition = convertedColumn.ComputedPosition;
					}
					column.ComputedWidth = convertedColumn.ComputedWidth;
				}
				for (zaldaNia.Algorithms.ICursor it = partitions.GetRowsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.RowDescriptor row = (zaldaNia.Layout.Grid.RowDescriptor) it.Current;
					zaldaNia.Layout.Grid.RowDescriptor convertedRow = (zaldaNia.Layout.Grid.RowDescriptor) rowDescriptorMap[row];

					row.ComputedPosition = convertedRow.ComputedPosition;
					row.ComputedHeight = convertedRow.ComputedHeight;
				}
			}
			else if (orientation == LayoutOrientation.LeftToRight)
			{
				// Left to right turns original columns into converted rows, so a column's width
				// comes from the row's height.
				for (zaldaNia.Algorithms.ICursor it = partitions.GetColumnsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.ColumnDescriptor column = (zaldaNia.Layout.Grid.ColumnDescriptor) it.Current;
					// In this orientation the column map holds row descriptors, as filled in by
					// Convert.
					zaldaNia.Layout.Grid.RowDescriptor convertedRow = (zaldaNia.Layout.Grid.RowDescriptor) columnDescriptorMap[column];

					column.ComputedPosition = convertedRow.ComputedPosition;
					column.ComputedWidth = convertedRow.ComputedHeight;
				}
				for (zaldaNia.Algorithms.ICursor it = partitions.GetRowsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.RowDescriptor row = (zaldaNia.Layout.Grid.RowDescriptor) it.Current;
					zaldaNia.Layout.Grid.ColumnDescriptor convertedColumn = (zaldaNia.Layout.Grid.ColumnDescriptor) rowDescriptorMap[row];
					// Convert kept row order when mirrored and reversed it otherwise, hence the
					// far edge only in the unmirrored case.
					if (mirrorCoords)
					{
						row.ComputedPosition = convertedColumn.ComputedPosition;
					}
					else
					{
						row.ComputedPosition = convertedColumn.ComputedPosition + convertedColumn.ComputedWidth;
					}
					row.ComputedHeight = convertedColumn.ComputedWidth;
				}
			}
			else if (orientation == LayoutOrientation.RightToLeft)
			{
				for (zaldaNia.Algorithms.ICursor it = partitions.GetColumnsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.ColumnDescriptor column = (zaldaNia.Layout.Grid.ColumnDescriptor) it.Current;
					zaldaNia.Layout.Grid.RowDescriptor convertedRow = (zaldaNia.Layout.Grid.RowDescriptor) columnDescriptorMap[column];

					// Convert reversed the column order for right to left, so every column takes
					// the far edge of its converted row.
					column.ComputedPosition = convertedRow.ComputedPosition + convertedRow.ComputedHeight;
					column.ComputedWidth = convertedRow.ComputedHeight;
				}
				for (zaldaNia.Algorithms.ICursor it = partitions.GetRowsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.RowDescriptor row = (zaldaNia.Layout.Grid.RowDescriptor) it.Current;
					zaldaNia.Layout.Grid.ColumnDescriptor convertedColumn = (zaldaNia.Layout.Grid.ColumnDescriptor) rowDescriptorMap[row];

					if (mirrorCoords)
					{
						row.ComputedPosition = convertedColumn.ComputedPosition + convertedColumn.ComputedWidth;
					}
					else
					{
						row.ComputedPosition = convertedColumn.ComputedPosition;
					}
					row.ComputedHeight = convertedColumn.ComputedWidth;
				}
			}
			else if (orientation == LayoutOrientation.BottomToTop)
			{
				// Bottom to top reverses columns only when not mirrored, which is why the far edge
				// is taken only in the unmirrored case here.
				for (zaldaNia.Algorithms.ICursor it = partitions.GetColumnsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.ColumnDescriptor column = (zaldaNia.Layout.Grid.ColumnDescriptor) it.Current;
					zaldaNia.Layout.Grid.ColumnDescriptor convertedColumn = (zaldaNia.Layout.Grid.ColumnDescriptor) columnDescriptorMap[column];
					if (mirrorCoords)
					{
						column.ComputedPosition = convertedColumn.ComputedPosition;
					}
					else
					{
						column.ComputedPosition = convertedColumn.ComputedPosition + convertedColumn.ComputedWidth;
					}
					column.ComputedWidth = convertedColumn.ComputedWidth;
				}
				for (zaldaNia.Algorithms.ICursor it = partitions.GetRowsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.RowDescriptor row = (zaldaNia.Layout.Grid.RowDescriptor) it.Current;
					zaldaNia.Layout.Grid.RowDescriptor convertedRow = (zaldaNia.Layout.Grid.RowDescriptor) rowDescriptorMap[row];

					// Rows are always reversed for bottom to top, so each row takes the far edge
					// of its converted row.
					row.ComputedPosition = convertedRow.ComputedPosition + convertedRow.ComputedHeight;
					row.ComputedHeight = convertedRow.ComputedHeight;
				}
			}
		}

		private void PostprocessFromSwimlaneLayout(LayoutGraph layoutGraph)
		{
			// This is the converted grid, because Convert's constant provider is still installed
			// at this point.
			zaldaNia.Layout.Grid.PartitionGrid partitionGrid = zaldaNia.Layout.Grid.PartitionGrid.GetPartitionGrid(layoutGraph);
			if (partitionGrid == null)
			{
				return;
			}

			zaldaNia.Algorithms.NodeDpKey<SwimlaneDescriptor> swimlaneDpKey = PartitionGridLayoutStage.nodeDpKey;
			// The swimlane provider from ComputeSwimlaneDescriptors is removed even when the run
			// stops early; the caller's provider is put back if there was one.
			layoutGraph.RemoveDataProvider(swimlaneDpKey);
			if (origSwimlaneDp != null)
			{
				layoutGraph.AddDataProvider(swimlaneDpKey, origSwimlaneDp);
			}

			// When stopping early, column positions are left exactly as the core layout produced
			// them.
			if (stopAfterLayeringOrSequencing)
			{
				return;
			}

			zaldaNia.Algorithms.YList columnDescriptors = partitionGrid.GetColumnsInternal();
			if (columnDescriptors != null)
			{
				IToggleable columnIterator = columnDescriptors.GetForwardIterator();
				while (columnIterator.IsEnabled())
				{
					zaldaNia.Layout.Grid.ColumnDescriptor cd = (zaldaNia.Layout.Grid.ColumnDescriptor) columnIterator.GetValue();

					// Only columns that received a swimlane are found here; unoccupied columns are
					// handled through the list attached to the swimlane that follows them, or
					// through the trailing list.
					SwimlaneDescriptor groupSwimlane = (SwimlaneDescriptor) swimlaneDescriptorColumnDescriptorMap[cd];

					// handle swimlane cell areas
					if (groupSwimlane != null)
					{
						// Empty columns before this one are laid out at their minimum widths from
						// the lane start, and the column gets the rest. Example: a lane at 100
						// with width 300 and preceding empty columns of minimum width 20 and 30
						// gives them 100 and 120, and the column position 150 with width 250.
						double cumulatedComputedPosition = groupSwimlane.ComputedLanePosition;
						double firstSwimlaneMinWidth = 0;
						zaldaNia.Algorithms.YList swimlaneChildCds = (zaldaNia.Algorithms.YList) cellDescriptorsMap[groupSwimlane];
						if (swimlaneChildCds != null)
						{
							zaldaNia.Algorithms.ICursor childCdCursor = swimlaneChildCds.Cursor();
							while (childCdCursor.Ok)
							{
								zaldaNia.Layout.Grid.ColumnDescriptor childCd = (zaldaNia.Layout.Grid.ColumnDescriptor) childCdCursor.Current;
								childCd.ComputedPosition = cumulatedComputedPosition;
								childCd.ComputedWidth = childCd.MinimumWidth;

								firstSwimlaneMinWidth += childCd.ComputedWidth;
								cumulatedComputedPosition += childCd.ComputedWidth;
								childCdCursor.Next();
							}
						}
						cd.ComputedPosition = cumulatedComputedPosition;
						cd.ComputedWidth = groupSwimlane.ComputedLaneWidth - firstSwimlaneMinWidth;
					}
				}

				// handle trailing cell areas
				if (trailingCellDescriptors != null)
				{
					// Trailing empty columns are packed leftwards from the right edge of the last
					// swimlane column, which shrinks to make room. Example: last column at 400
					// with width 200 and trailing minimum widths 10 and 20 gives 580 for the
					// second, 570 for the first, and width 170 for the last column.
					double cumulatedComputedPosition = lastColumnDescriptor.ComputedPosition + lastColumnDescriptor.ComputedWidth;
					// Reversing works in place on the field's list, so the right-most trailing
					// column is handled first.
					trailingCellDescriptors.Reverse();
					for (zaldaNia.Algorithms.ICursor trailCursor = trailingCellDescriptors.Cursor(); trailCursor.Ok; trailCursor.Next())
					{
						zaldaNia.Layout.Grid.ColumnDescriptor trailCd = (zaldaNia.Layout.Grid.ColumnDescriptor) trailCursor.Current;

						cumulatedComputedPosition -= trailCd.MinimumWidth;
						trailCd.ComputedPosition = cumulatedComputedPosition;
						trailCd.ComputedWidth = trailCd.MinimumWidth;
					}
					lastColumnDescriptor.ComputedWidth = cumulatedComputedPosition - lastColumnDescriptor.ComputedPosition;
				}
			}
		}

		/** Sets column positions/widths and row positions/heights to the minimum sizes. */
		private void InitializeColumnAndRowDescriptors(zaldaNia.Layout.Grid.PartitionGrid partitionGrid)
		{
			// Columns and rows are packed at their minimum sizes starting from 0. Example: minimum
			// widths 30 and 50 give positions 0 and 30 and total extent 80.
			double cumulatedDoubleValue = 0;
			double coordinate;
			for (int i = 0; i < partitionGrid.GetColumnsInternal().Count; i++)
			{
				zaldaNia.Layout.Grid.ColumnDescriptor columnDescriptor = partitionGrid.GetColumn(i);
				columnDescriptor.ComputedPosition = cumulatedDoubleValue;
				columnDescriptor.ComputedWidth = columnDescriptor.MinimumWidth;
				cumulatedDoubleValue += columnDescriptor.ComputedWidth;
			}
			coordinate = 0;
			for (int i = 0; i < partitionGrid.GetRowsInternal().Count; i++)
			{
				zaldaNia.Layout.Grid.RowDescriptor rowDescriptor = partitionGrid.GetRow(i);
				rowDescriptor.ComputedPosition = coordinate;
				rowDescriptor.ComputedHeight = rowDescriptor.MinimumHeight;
				coordinate += rowDescriptor.ComputedHeight;
			}
		}

		private zaldaNia.Algorithms.NodeList PreprocessForSwimlaneLayout(LayoutGraph layoutGraph)
		{

			// An empty list is returned when the graph has no groups or no cell ids, in which case
			// no parent id map is installed either.
			zaldaNia.Algorithms.NodeList fixedNodes = new zaldaNia.Algorithms.NodeList();

			// Checked against the core group map installed by ApplyLayout, so only marked groups
			// count here.
			if (!zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(layoutGraph))
			{
				return fixedNodes;
			}

			zaldaNia.Algorithms.IDataProvider graphNodeIdDp = layoutGraph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey);
			// This is the converted per-node cell id map installed by Convert.
			zaldaNia.Algorithms.IDataProvider sccDp = layoutGraph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
			if (sccDp == null)
			{
				return fixedNodes;
			}

			zaldaNia.Layout.Grouping.GroupingSupport groups = new zaldaNia.Layout.Grouping.GroupingSupport(layoutGraph);

			zaldaNia.Algorithms.INodeMap parentNodeIdNodeMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();

			for (zaldaNia.Algorithms.INodeCursor nc = layoutGraph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				zaldaNia.Algorithms.Node node = nc.Node;
				zaldaNia.Layout.Grid.PartitionCellId sccId = (zaldaNia.Layout.Grid.PartitionCellId) sccDp.Get(node);
				// Spanning group nodes become fixed nodes and get no parent entry, as they are
				// hidden from the core layout.
				if (groups.IsGroupNode(node) && sccId != null && sccId.IsSpanning)
				{
					fixedNodes.Add(node);
					continue;
				}

				// Parent ids skip spanning ancestors, because those are hidden. Example: with A
				// containing spanning group B containing node n, n's parent becomes A; with no
				// non-spanning ancestor it becomes null.
				zaldaNia.Algorithms.Node parentGroup = groups.GetParent(node);
				zaldaNia.Layout.Grid.PartitionCellId parentSccId = parentGroup == null ? null : (zaldaNia.Layout.Grid.PartitionCellId) sccDp.Get(parentGroup);
				// find first supernode that is kept by partition layout algorithm
				while (parentSccId != null && parentSccId.IsSpanning)
				{
					parentGroup = groups.GetParent(parentGroup);
					parentSccId = parentGroup == null ? null : (zaldaNia.Layout.Grid.PartitionCellId) sccDp.Get(parentGroup);
				}

				// get original id
				object parentNodeId = (graphNodeIdDp == null) || (parentGroup == null) || (graphNodeIdDp.Get(parentGroup) == null) ? parentGroup : graphNodeIdDp.Get(parentGroup);
				parentNodeIdNodeMap.Set(node, parentNodeId);
			}

			groups.Dispose();

			// install the parent node ids, using the original ids where available
			layoutGraph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, parentNodeIdNodeMap);

			return fixedNodes;
		}

		private static bool IsGroupNode(zaldaNia.Algorithms.Node node, LayoutGraph graph)
		{
			// Reads whichever group provider is installed at call time, which during ApplyLayout
			// is the core group map; with no provider every node counts as plain.
			zaldaNia.Algorithms.IDataProvider groupDp = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.GroupDpKey);
			if(groupDp == null)
			{
				return false;
			}
			else
			{
				return groupDp.GetBool(node);
			}
		}

		private static zaldaNia.Layout.Grid.PartitionCellId[][] RetrieveGridStructureByCellId(LayoutGraph graph)
		{

			// Reads the converted grid and cell ids, because it runs after Convert.
			zaldaNia.Layout.Grid.PartitionGrid grid = zaldaNia.Layout.Grid.PartitionGrid.GetPartitionGrid(graph);
			if (grid == null)
			{
				return null;
			}

			// The array is indexed first by column index and then by row index, and every slot
			// starts empty.
			zaldaNia.Layout.Grid.PartitionCellId[][] result = (zaldaNia.Layout.Grid.PartitionCellId[][]) ArrayUtilities.CreateArray(typeof(zaldaNia.Layout.Grid.PartitionCellId), grid.GetColumnsInternal().Count, grid.GetRowsInternal().Count);

			zaldaNia.Algorithms.IDataProvider cellDp = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);

			for (zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				zaldaNia.Algorithms.Node node = nc.Node;

				zaldaNia.Layout.Grid.PartitionCellId cellId = (zaldaNia.Layout.Grid.PartitionCellId) cellDp.Get(node);

				// Group nodes and nodes without a cell id are left out, so only plain nodes occupy
				// cells.
				if (cellId == null || IsGroupNode(node, graph))
				{
					continue;
				}
				IToggleable cellIterator = CollectionExtensions.AsObjectIterator(cellId.Cells);
				while (cellIterator.IsEnabled())
				{
					zaldaNia.Layout.Grid.PartitionCellId.Cell cell = (zaldaNia.Layout.Grid.PartitionCellId.Cell) cellIterator.GetValue();
					// Several nodes may share one cell id, but two different ids in the same cell
					// abort the layout. Example: node a with cell (0,0) and node b with a span
					// covering (0,0) and (1,0) throw the ArgumentException.
					zaldaNia.Layout.Grid.PartitionCellId occupant = result[cell.Column.Index][cell.Row.Index];
					if (occupant == null)
					{
						result[cell.Column.Index][cell.Row.Index] = cellId;
					}
					else if (!occupant.Equals(cellId))
					{
						throw new System.ArgumentException("Grid assignment is not valid!");
					}
				}
			}

			return result;
		}

		private void ComputeSwimlaneDescriptors(zaldaNia.Layout.Grid.PartitionGrid grid, LayoutGraph graph)
		{

			// The per-run maps and the trailing list are rebuilt here, so state from a previous
			// run never leaks into this one.
			zaldaNia.Layout.Grid.PartitionCellId[][] cellIds = RetrieveGridStructureByCellId(graph);

			// this maps swimlane descriptors per column descriptor
			swimlaneDescriptorColumnDescriptorMap = new ReferenceDictionary();
			cellDescriptorsMap = new ReferenceDictionary();

			SwimlaneFactory swimlaneFactory = new SwimlaneFactory();
			trailingCellDescriptors = null;

			// collect the columns of non-virtual layout nodes
			HashSet occupiedColumns = new HashSet();
			// Null is in the set, so a null column descriptor counts as occupied.
			occupiedColumns.TryAdd(null);
			zaldaNia.Algorithms.IDataProvider cellIdDp = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
			for (zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				zaldaNia.Algorithms.Node node = nc.Node;
				zaldaNia.Layout.Grid.PartitionCellId cell = (zaldaNia.Layout.Grid.PartitionCellId) cellIdDp.Get(node);
				if (cell == null)
				{
					// skip nodes without cell id
					continue;
				}

				// Group nodes that span cells do not mark a column as occupied; every other node
				// with a cell id marks the column of its id.
				if (!IsGroupNode(node, graph) || !cell.IsSpanning)
				{
					occupiedColumns.TryAdd(cell.Column);
				}
			}

			ReferenceDictionary descriptors2ColumnDescriptor = new ReferenceDictionary();

			// create a swimlane descriptor for each occupied column
			zaldaNia.Algorithms.YList columnDescriptors = grid.GetColumnsInternal();
			// With no columns, no swimlane provider is installed and the node map stays unset.
			if(columnDescriptors == null || columnDescriptors.IsEmpty())
			{
				return;
			}
			// The columns are sorted before they are walked, so unoccupied columns are grouped
			// with the next occupied one in that order.
			ListUtilities.SortWithComparer(columnDescriptors, null);

			IToggleable it = columnDescriptors.GetForwardIterator();
			while (it.IsEnabled())
			{
				zaldaNia.Algorithms.YList cellDescriptorsList = new zaldaNia.Algorithms.YList();

				double inset = 0;
				zaldaNia.Layout.Grid.ColumnDescriptor columnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) it.GetValue();
				// Consecutive unoccupied columns are collected and their minimum widths summed,
				// until an occupied column is found or the columns run out.
				while(!occupiedColumns.Contains(columnDescriptor))
				{
					inset += columnDescriptor.MinimumWidth;
					cellDescriptorsList.Add(columnDescriptor); // add some even empty swimlane
					if (!it.IsEnabled())
					{
						break;
					}
					columnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) it.GetValue();
				}

				if (occupiedColumns.Contains(columnDescriptor))
				{
					// found column with frozen cell, create a real swimlane
					SwimlaneDescriptor swimlaneDescriptor = swimlaneFactory.CreateSwimlane(columnDescriptor);
					// The empty columns before this lane widen it on the left. Example: a column
					// of minimum width 100 preceded by empty columns of 20 and 30 gives a lane of
					// minimum width 150 with 50 added to its left inset.
					swimlaneDescriptor.LeftLaneInset = swimlaneDescriptor.LeftLaneInset + inset;
					swimlaneDescriptor.MinimumLaneWidth = swimlaneDescriptor.MinimumLaneWidth + inset;

					cellDescriptorsMap[swimlaneDescriptor] = cellDescriptorsList;

					swimlaneDescriptorColumnDescriptorMap[columnDescriptor] = swimlaneDescriptor;
					descriptors2ColumnDescriptor[swimlaneDescriptor] = columnDescriptor;
					lastColumnDescriptor = columnDescriptor;
				}
				else
				{
					// we still didn't find a real swimlane, these cells will be moved to the right of the last swimlane descriptor
					trailingCellDescriptors = cellDescriptorsList;

					// add the inset size
					SwimlaneDescriptor frozenSwimlaneDescriptor = (SwimlaneDescriptor) swimlaneDescriptorColumnDescriptorMap[lastColumnDescriptor];
					frozenSwimlaneDescriptor.RightLaneInset = frozenSwimlaneDescriptor.RightLaneInset + inset;
					frozenSwimlaneDescriptor.MinimumLaneWidth = frozenSwimlaneDescriptor.MinimumLaneWidth + inset;
				}
			}

			// The factory hands out swimlanes in creation order, which is also their lane index
			// order.
			IToggleable swimlaneIterator = CollectionExtensions.AsIterator<object>(swimlaneFactory.GetSwimlanes());
			while (swimlaneIterator.IsEnabled())
			{
				SwimlaneDescriptor swimlaneDescriptor = (SwimlaneDescriptor) swimlaneIterator.GetValue();

				zaldaNia.Layout.Grid.ColumnDescriptor columnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) descriptors2ColumnDescriptor[swimlaneDescriptor];

				// create minmax pattern for swimlane
				swimlaneDescriptor.SetRow2MinMaxSwimlaneIndex(createMinMaxArray(columnDescriptor, swimlaneDescriptorColumnDescriptorMap, cellIds));
			}

			// mark all PartitionCells with their column swimlane
			zaldaNia.Algorithms.INodeMap descriptorsAtNodes = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			// Each plain node with a cell id is tied to the swimlane of its id's column; group
			// nodes get no entry.
			for (zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				zaldaNia.Algorithms.Node node = nc.Node;
				zaldaNia.Layout.Grid.PartitionCellId cellId = (zaldaNia.Layout.Grid.PartitionCellId) cellIdDp.Get(node);

				if (cellId == null || PartitionGridLayoutStage.IsGroupNode(node, graph))
				{
					continue;
				}
				SwimlaneDescriptor swimlaneDescriptor = (SwimlaneDescriptor) swimlaneDescriptorColumnDescriptorMap[cellId.Column];
				descriptorsAtNodes.Set(node, swimlaneDescriptor);
			}

			// install data provider
			origSwimlaneDp = graph.GetDataProvider(nodeDpKey);
			graph.AddDataProvider(nodeDpKey, descriptorsAtNodes);
		}

		private static SwimlaneDescriptor.MinMaxSwimlaneIndex[] createMinMaxArray(zaldaNia.Layout.Grid.ColumnDescriptor leftmost, ReferenceDictionary descriptor2Column, zaldaNia.Layout.Grid.PartitionCellId[][] cellIds)
		{
			// One entry per row of the lane's column; rows with no occupying cell stay null.
			// Example: a cell spanning columns 1 to 3 where only columns 1 and 3 have lanes with
			// indices 0 and 1 yields the range 0 to 1 for that row.
			int index = leftmost.Index;
			zaldaNia.Layout.Grid.PartitionCellId[] cellsInThisColumn = cellIds[index];
			SwimlaneDescriptor.MinMaxSwimlaneIndex[] descriptors = new SwimlaneDescriptor.MinMaxSwimlaneIndex[cellsInThisColumn.Length];
			for (int row = 0; row < cellsInThisColumn.Length; row++)
			{
				zaldaNia.Layout.Grid.PartitionCellId cell = cellsInThisColumn[row];

				if (cell != null)
				{
					zaldaNia.Layout.Grid.ColumnDescriptor minColumnDescriptor = null;
					zaldaNia.Layout.Grid.ColumnDescriptor maxColumnDescriptor = null;
					IToggleable cellIterator = CollectionExtensions.AsObjectIterator(cell.Cells);
					while (cellIterator.IsEnabled())
					{
						zaldaNia.Layout.Grid.ColumnDescriptor columnDescriptor = ((zaldaNia.Layout.Grid.PartitionCellId.Cell) cellIterator.GetValue()).Column;
						// Columns without a swimlane are ignored, so the range covers only columns
						// that became lanes.
						if (descriptor2Column.ContainsKey(columnDescriptor))
						{
							if (minColumnDescriptor == null || minColumnDescriptor.Index > columnDescriptor.Index)
							{
								minColumnDescriptor = columnDescriptor;
							}
							if (maxColumnDescriptor == null || maxColumnDescriptor.Index < columnDescriptor.Index)
							{
								maxColumnDescriptor = columnDescriptor;
							}
						}
					}
					SwimlaneDescriptor min = (SwimlaneDescriptor) descriptor2Column[minColumnDescriptor];
					SwimlaneDescriptor max = (SwimlaneDescriptor) descriptor2Column[maxColumnDescriptor];
					descriptors[row] = new SwimlaneDescriptor.MinMaxSwimlaneIndex(min.ComputedLaneIndex, max.ComputedLaneIndex);
				}
			}
			return descriptors;
		}

		#region PartitionGrid handling and conversion

		/**
		 * Returns the {@link OrientationLayout} registered at the graph, if any.
		 */
		private static OrientationLayout GetOrientationLayout(LayoutGraph graph)
		{
			// The orientation layout is stored as a graph-level value, so it is looked up with the
			// graph itself as key.
			zaldaNia.Algorithms.IDataProvider orientationLayoutDp = graph.GetDataProvider(graphDpKey);
			if(orientationLayoutDp != null)
			{
				return (OrientationLayout) orientationLayoutDp.Get(graph);
			}
			else
			{
				return null;
			}
		}

		/**
		 * This method manipulates the PartitionGrid before it is passed on to the core layout.
		 * Depending on the layout orientation it transposes/rotates the partition grid structure
		 * so it can be given to the underlying layout algorithm, and it assigns the new cell ids to the nodes.
		 * @return the new partitiongrid
		 */
		private zaldaNia.Layout.Grid.PartitionGrid Convert(LayoutGraph graph, zaldaNia.Layout.Grid.PartitionGrid partitionGrid)
		{
			// Without an orientation layout the grid is converted as top to bottom and unmirrored.
			OrientationLayout orientationLayout = GetOrientationLayout(graph);
			this.orientation = orientationLayout == null ? LayoutOrientation.TopToBottom : orientationLayout.Orientation;
			this.mirrorCoords = orientationLayout != null && orientationLayout.IsOrientationMirrored(orientationLayout.Orientation);
			rowDescriptorMap = new ReferenceDictionary();
			columnDescriptorMap = new ReferenceDictionary();

			zaldaNia.Algorithms.IDataProvider partitionCellIdDp = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);

			zaldaNia.Layout.Grid.PartitionGrid newPartitionGrid = null;

			zaldaNia.Algorithms.INodeMap newCellIdMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();

			// Each branch builds the converted grid, maps every original descriptor to its
			// converted one in the two maps, then maps every node's cell id onto the converted
			// grid.
			if (orientation == LayoutOrientation.TopToBottom)
			{
				// new column uses old columns inset
				int rightColumnIndex = partitionGrid.GetColumnsInternal().Count - 1;

				// Top to bottom keeps rows as rows and columns as columns.
				newPartitionGrid = new zaldaNia.Layout.Grid.PartitionGrid(partitionGrid.GetRowsInternal().Count, partitionGrid.GetColumnsInternal().Count);
				for (zaldaNia.Algorithms.ICursor it = partitionGrid.GetColumnsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.ColumnDescriptor column = (zaldaNia.Layout.Grid.ColumnDescriptor) it.Current;

					zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor;

					if(mirrorCoords)
					{
						// Mirroring reverses the column order and swaps left and right insets.
						// Example: with three columns, original index 0 maps to converted index 2.
						newColumnDescriptor = newPartitionGrid.GetColumn(rightColumnIndex - column.Index);
						newColumnDescriptor.RightInset = column.LeftInset;
						newColumnDescriptor.LeftInset = column.RightInset;
					}
					else
					{
						newColumnDescriptor = newPartitionGrid.GetColumn(column.Index);
						newColumnDescriptor.RightInset = column.RightInset;
						newColumnDescriptor.LeftInset = column.LeftInset;
					}

					newColumnDescriptor.IndexFixed = column.IndexFixed;
					newColumnDescriptor.MinimumWidth = column.MinimumWidth;
					newColumnDescriptor.Tightness = column.Tightness;

					columnDescriptorMap[column] = newColumnDescriptor;
				}
				for (zaldaNia.Algorithms.ICursor it = partitionGrid.GetRowsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.RowDescriptor row = (zaldaNia.Layout.Grid.RowDescriptor) it.Current;
					zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = newPartitionGrid.GetRow(row.Index);

					newRowDescriptor.IndexFixed = row.IndexFixed;
					newRowDescriptor.MinimumHeight = row.MinimumHeight;
					newRowDescriptor.TopInset = row.TopInset;
					newRowDescriptor.BottomInset = row.BottomInset;
					newRowDescriptor.Tightness = row.Tightness;

					rowDescriptorMap[row] = newRowDescriptor;
				}

				// Nodes without a cell id get no entry in the new map and so have no cell in the
				// converted grid.
				for (zaldaNia.Algorithms.INodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
				{
					zaldaNia.Algorithms.Node node = nodes.Node;
					zaldaNia.Layout.Grid.PartitionCellId cellId = (zaldaNia.Layout.Grid.PartitionCellId) partitionCellIdDp.Get(node);
					if (cellId == null)
					{
						// skip nodes without cell id
						continue;
					}

					if (cellId.IsSpanning)
					{
						// A span can list the same row or column in several cells; the sets keep
						// each converted descriptor once, in first-seen order.
						HashSet columnsInCellSpanAlreadySeen = new HashSet();
						zaldaNia.Algorithms.YList columnDescriptorsInCellSpan = new zaldaNia.Algorithms.YList();
						HashSet rowsInCellSpanAlreadySeen = new HashSet();
						zaldaNia.Algorithms.YList rowDescriptorsInCellSpan = new zaldaNia.Algorithms.YList();
						IToggleable cellIterator = CollectionExtensions.AsObjectIterator(cellId.Cells);
						while (cellIterator.IsEnabled())
						{
							zaldaNia.Layout.Grid.PartitionCellId.Cell cell = (zaldaNia.Layout.Grid.PartitionCellId.Cell) cellIterator.GetValue();
							zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = (zaldaNia.Layout.Grid.RowDescriptor) rowDescriptorMap[cell.Row];
							if (rowsInCellSpanAlreadySeen.TryAdd(newRowDescriptor))
							{
								rowDescriptorsInCellSpan.Add(newRowDescriptor);
							}

							zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) columnDescriptorMap[cell.Column];
							if (columnsInCellSpanAlreadySeen.TryAdd(newColumnDescriptor))
							{
								columnDescriptorsInCellSpan.Add(newColumnDescriptor);
							}
						}
						zaldaNia.Layout.Grid.PartitionCellId newCellSpan = newPartitionGrid.CreateCellSpanId(rowDescriptorsInCellSpan, columnDescriptorsInCellSpan);

						newCellIdMap.Set(node, newCellSpan);
					}
					else
					{
						zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = (zaldaNia.Layout.Grid.RowDescriptor) rowDescriptorMap[cellId.Row];
						zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) columnDescriptorMap[cellId.Column];

						zaldaNia.Layout.Grid.PartitionCellId newCellId = newPartitionGrid.CreateCellId(newRowDescriptor, newColumnDescriptor);
						newCellIdMap.Set(node, newCellId);
					}
				}
			}
			else if (orientation == LayoutOrientation.LeftToRight)
			{
				// Left to right transposes the grid: original columns become rows with the same
				// index, and left and right insets become top and bottom insets.
				newPartitionGrid = new zaldaNia.Layout.Grid.PartitionGrid(partitionGrid.GetColumnsInternal().Count, partitionGrid.GetRowsInternal().Count);

				for (zaldaNia.Algorithms.ICursor it = partitionGrid.GetColumnsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.ColumnDescriptor column = (zaldaNia.Layout.Grid.ColumnDescriptor) it.Current;
					zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = newPartitionGrid.GetRow(column.Index);

					newRowDescriptor.IndexFixed = column.IndexFixed;
					newRowDescriptor.MinimumHeight = column.MinimumWidth;
					newRowDescriptor.TopInset = column.LeftInset;
					newRowDescriptor.BottomInset = column.RightInset;
					newRowDescriptor.Tightness = column.Tightness;

					columnDescriptorMap[column] = newRowDescriptor;
				}

				// old rows become new columns
				int rightColumnIndex = partitionGrid.GetRowsInternal().Count - 1;
				for (zaldaNia.Algorithms.ICursor it = partitionGrid.GetRowsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.RowDescriptor row = (zaldaNia.Layout.Grid.RowDescriptor) it.Current;

					zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = null;

					if(mirrorCoords)
					{
						newColumnDescriptor = newPartitionGrid.GetColumn(row.Index);
						newColumnDescriptor.RightInset = row.BottomInset;
						newColumnDescriptor.LeftInset = row.TopInset;
					} else {
						// Unless mirrored, original rows become columns in reversed order, with
						// the insets swapped to match. Example: with four rows, row 0 becomes
						// column 3.
						newColumnDescriptor = newPartitionGrid.GetColumn(rightColumnIndex - row.Index);
						newColumnDescriptor.RightInset = row.TopInset;
						newColumnDescriptor.LeftInset = row.BottomInset;
					}

					newColumnDescriptor.IndexFixed = row.IndexFixed;
					newColumnDescriptor.MinimumWidth = row.MinimumHeight;
					newColumnDescriptor.Tightness = row.Tightness;

					rowDescriptorMap[row] = newColumnDescriptor;
				}

				for (zaldaNia.Algorithms.INodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
				{
					zaldaNia.Algorithms.Node node = nodes.Node;
					zaldaNia.Layout.Grid.PartitionCellId cellId = (zaldaNia.Layout.Grid.PartitionCellId) partitionCellIdDp.Get(node);
					if (cellId == null)
					{
						// skip nodes without cell id
						continue;
					}

					if (cellId.IsSpanning)
					{
						HashSet columnsInCellSpanAlreadySeen = new HashSet();
						zaldaNia.Algorithms.YList columnDescriptorsInCellSpan = new zaldaNia.Algorithms.YList();
						HashSet rowsInCellSpanAlreadySeen = new HashSet();
						zaldaNia.Algorithms.YList rowDescriptorsInCellSpan = new zaldaNia.Algorithms.YList();
						IToggleable cellIterator = CollectionExtensions.AsObjectIterator(cellId.Cells);
						while (cellIterator.IsEnabled())
						{
							zaldaNia.Layout.Grid.PartitionCellId.Cell cell = (zaldaNia.Layout.Grid.PartitionCellId.Cell) cellIterator.GetValue();
							// After transposition a cell's column selects the converted row and
							// its row selects the converted column.
							zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = (zaldaNia.Layout.Grid.RowDescriptor) columnDescriptorMap[cell.Column];
							if (rowsInCellSpanAlreadySeen.TryAdd(newRowDescriptor))
							{
								rowDescriptorsInCellSpan.Add(newRowDescriptor);
							}

							zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) rowDescriptorMap[cell.Row];
							if (columnsInCellSpanAlreadySeen.TryAdd(newColumnDescriptor))
							{
								columnDescriptorsInCellSpan.Add(newColumnDescriptor);
							}
						}
						zaldaNia.Layout.Grid.PartitionCellId newCellSpan = newPartitionGrid.CreateCellSpanId(rowDescriptorsInCellSpan, columnDescriptorsInCellSpan);

						newCellIdMap.Set(node, newCellSpan);
					}
					else
					{
						zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = (zaldaNia.Layout.Grid.RowDescriptor) columnDescriptorMap[cellId.Column];
						zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) rowDescriptorMap[cellId.Row];

						zaldaNia.Layout.Grid.PartitionCellId newCellId = newPartitionGrid.CreateCellId(newRowDescriptor, newColumnDescriptor);
						newCellIdMap.Set(node, newCellId);
					}
				}
			}
			else if (orientation == LayoutOrientation.RightToLeft)
			{
				// Right to left also transposes, but original columns become rows in reversed
				// order, with right inset on top and left inset at the bottom.
				newPartitionGrid = new zaldaNia.Layout.Grid.PartitionGrid(partitionGrid.GetColumnsInternal().Count, partitionGrid.GetRowsInternal().Count);
				int bottomRowIndex = partitionGrid.GetColumnsInternal().Count - 1;

				for (zaldaNia.Algorithms.ICursor it = partitionGrid.GetColumnsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.ColumnDescriptor column = (zaldaNia.Layout.Grid.ColumnDescriptor) it.Current;

					zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = newPartitionGrid.GetRow(bottomRowIndex - column.Index);
					newRowDescriptor.IndexFixed = column.IndexFixed;
					newRowDescriptor.MinimumHeight = column.MinimumWidth;
					newRowDescriptor.TopInset = column.RightInset;
					newRowDescriptor.BottomInset = column.LeftInset;
					newRowDescriptor.Tightness = column.Tightness;

					columnDescriptorMap[column] = newRowDescriptor;
				}

				// old rows become new columns
				int leftColumnIndex = partitionGrid.GetRowsInternal().Count - 1;
				for (zaldaNia.Algorithms.ICursor it = partitionGrid.GetRowsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.RowDescriptor row = (zaldaNia.Layout.Grid.RowDescriptor) it.Current;

					zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = null;

					if(mirrorCoords)
					{
						// Here mirroring reverses the converted column order, the opposite of the
						// left to right case.
						newColumnDescriptor = newPartitionGrid.GetColumn(leftColumnIndex - row.Index);
						newColumnDescriptor.RightInset = row.TopInset;
						newColumnDescriptor.LeftInset = row.BottomInset;
					} else {
						newColumnDescriptor = newPartitionGrid.GetColumn(row.Index);
						newColumnDescriptor.RightInset = row.BottomInset;
						newColumnDescriptor.LeftInset = row.TopInset;
					}

					newColumnDescriptor.IndexFixed = row.IndexFixed;
					newColumnDescriptor.MinimumWidth = row.MinimumHeight;
					newColumnDescriptor.Tightness = row.Tightness;

					rowDescriptorMap[row] = newColumnDescriptor;
				}

				for (zaldaNia.Algorithms.INodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
				{
					zaldaNia.Algorithms.Node node = nodes.Node;
					zaldaNia.Layout.Grid.PartitionCellId cellId = (zaldaNia.Layout.Grid.PartitionCellId) partitionCellIdDp.Get(node);
					if (cellId == null)
					{
						// skip nodes without cell id
						continue;
					}

					if (cellId.IsSpanning)
					{
						HashSet columnsInCellSpanAlreadySeen = new HashSet();
						zaldaNia.Algorithms.YList columnDescriptorsInCellSpan = new zaldaNia.Algorithms.YList();
						HashSet rowsInCellSpanAlreadySeen = new HashSet();
						zaldaNia.Algorithms.YList rowDescriptorsInCellSpan = new zaldaNia.Algorithms.YList();
						IToggleable cellIterator = CollectionExtensions.AsObjectIterator(cellId.Cells);
						while (cellIterator.IsEnabled())
						{
							zaldaNia.Layout.Grid.PartitionCellId.Cell cell = (zaldaNia.Layout.Grid.PartitionCellId.Cell) cellIterator.GetValue();
							zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = (zaldaNia.Layout.Grid.RowDescriptor) columnDescriptorMap[cell.Column];
							if (rowsInCellSpanAlreadySeen.TryAdd(newRowDescriptor))
							{
								rowDescriptorsInCellSpan.Add(newRowDescriptor);
							}

							zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) rowDescriptorMap[cell.Row];
							if (columnsInCellSpanAlreadySeen.TryAdd(newColumnDescriptor))
							{
								columnDescriptorsInCellSpan.Add(newColumnDescriptor);
							}
						}
						zaldaNia.Layout.Grid.PartitionCellId newCellSpan = newPartitionGrid.CreateCellSpanId(rowDescriptorsInCellSpan, columnDescriptorsInCellSpan);

						newCellIdMap.Set(node, newCellSpan);
					}
					else
					{
						zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = (zaldaNia.Layout.Grid.RowDescriptor) columnDescriptorMap[cellId.Column];
						zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) rowDescriptorMap[cellId.Row];

						zaldaNia.Layout.Grid.PartitionCellId newCellId = newPartitionGrid.CreateCellId(newRowDescriptor, newColumnDescriptor);
						newCellIdMap.Set(node, newCellId);
					}
				}
			}
			else if (orientation == LayoutOrientation.BottomToTop)
			{
				// Bottom to top keeps the grid's axes but reverses row order, with top and bottom
				// insets swapped.
				newPartitionGrid = new zaldaNia.Layout.Grid.PartitionGrid(partitionGrid.GetRowsInternal().Count, partitionGrid.GetColumnsInternal().Count);
				// new column uses old column inset
				int bottomColumnIndex = partitionGrid.GetColumnsInternal().Count - 1;

				for (zaldaNia.Algorithms.ICursor it = partitionGrid.GetColumnsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.ColumnDescriptor column = (zaldaNia.Layout.Grid.ColumnDescriptor) it.Current;
					zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = null;

					if(mirrorCoords)
					{
						newColumnDescriptor = newPartitionGrid.GetColumn(column.Index);
						newColumnDescriptor.RightInset = column.RightInset;
						newColumnDescriptor.LeftInset = column.LeftInset;
					} else {
						// Columns are reversed only when not mirrored, with left and right insets
						// swapped to match.
						newColumnDescriptor = newPartitionGrid.GetColumn(bottomColumnIndex - column.Index);
						newColumnDescriptor.RightInset = column.LeftInset;
						newColumnDescriptor.LeftInset = column.RightInset;
					}
					newColumnDescriptor.IndexFixed = column.IndexFixed;
					newColumnDescriptor.MinimumWidth = column.MinimumWidth;
					newColumnDescriptor.Tightness = column.Tightness;
					columnDescriptorMap[column] = newColumnDescriptor;
				}

				// rows are taken in reverse order
				int bottomRowIndex = partitionGrid.GetRowsInternal().Count - 1;
				for (zaldaNia.Algorithms.ICursor it = partitionGrid.GetRowsInternal().Cursor(); it.Ok; it.Next())
				{
					zaldaNia.Layout.Grid.RowDescriptor row = (zaldaNia.Layout.Grid.RowDescriptor) it.Current;
					zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = newPartitionGrid.GetRow(bottomRowIndex - row.Index);
					newRowDescriptor.IndexFixed = row.IndexFixed;
					newRowDescriptor.MinimumHeight = row.MinimumHeight;
					newRowDescriptor.TopInset = row.BottomInset;
					newRowDescriptor.BottomInset = row.TopInset;
					newRowDescriptor.Tightness = row.Tightness;

					rowDescriptorMap[row] = newRowDescriptor;
				}

				for (zaldaNia.Algorithms.INodeCursor nodes = graph.GetNodeCursor(); nodes.Ok; nodes.Next())
				{
					zaldaNia.Algorithms.Node node = nodes.Node;
					zaldaNia.Layout.Grid.PartitionCellId cellId = (zaldaNia.Layout.Grid.PartitionCellId) partitionCellIdDp.Get(node);
					if (cellId == null)
					{
						// skip nodes without cell id
						continue;
					}

					if (cellId.IsSpanning)
					{
						HashSet columnsInCellSpanAlreadySeen = new HashSet();
						zaldaNia.Algorithms.YList columnDescriptorsInCellSpan = new zaldaNia.Algorithms.YList();
						HashSet rowsInCellSpanAlreadySeen = new HashSet();
						zaldaNia.Algorithms.YList rowDescriptorsInCellSpan = new zaldaNia.Algorithms.YList();
						IToggleable cellIterator = CollectionExtensions.AsObjectIterator(cellId.Cells);
						while (cellIterator.IsEnabled())
						{
							zaldaNia.Layout.Grid.PartitionCellId.Cell cell = (zaldaNia.Layout.Grid.PartitionCellId.Cell) cellIterator.GetValue();
							zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = (zaldaNia.Layout.Grid.RowDescriptor) rowDescriptorMap[cell.Row];
							if (rowsInCellSpanAlreadySeen.TryAdd(newRowDescriptor))
							{
								rowDescriptorsInCellSpan.Add(newRowDescriptor);
							}

							zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) columnDescriptorMap[cell.Column];
							if (columnsInCellSpanAlreadySeen.TryAdd(newColumnDescriptor))
							{
								columnDescriptorsInCellSpan.Add(newColumnDescriptor);
							}
						}
						zaldaNia.Layout.Grid.PartitionCellId newCellSpan = newPartitionGrid.CreateCellSpanId(rowDescriptorsInCellSpan, columnDescriptorsInCellSpan);

						newCellIdMap.Set(node, newCellSpan);
					}
					else
					{
						zaldaNia.Layout.Grid.RowDescriptor newRowDescriptor = (zaldaNia.Layout.Grid.RowDescriptor) rowDescriptorMap[cellId.Row];
						zaldaNia.Layout.Grid.ColumnDescriptor newColumnDescriptor = (zaldaNia.Layout.Grid.ColumnDescriptor) columnDescriptorMap[cellId.Column];

						zaldaNia.Layout.Grid.PartitionCellId newCellId = newPartitionGrid.CreateCellId(newRowDescriptor, newColumnDescriptor);
						newCellIdMap.Set(node, newCellId);
					}
				}
			}
			// These providers replace the wrapper and the original grid for all later steps;
			// ApplyLayout restores the saved originals at the end.
			graph.AddDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey, newCellIdMap);
			graph.AddDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionGridDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(newPartitionGrid));

			return newPartitionGrid;
		}
		#endregion

		#region Internal Methods

		/** Returns whether the algorithm stops after layering or after sequencing. */
		internal virtual bool IsStopAfterLayeringOrSequencing()
		{
			// Read-only access to the flag that makes ApplyLayout skip the postprocessing and
			// placement steps.
			return stopAfterLayeringOrSequencing;
		}

		/** Forces the algorithm to stop after layering or after sequencing. */
		internal virtual void SetStopAfterLayeringOrSequencing(bool stopAfterLayeringOrSequencing)
		{
			// Setting this affects only the next ApplyLayout run, which clears it on finishing.
			this.stopAfterLayeringOrSequencing = stopAfterLayeringOrSequencing;
		}
		#endregion

		#region Instance variables

		/// <summary>
		/// Maps each converted column that became a lane to its swimlane descriptor, rebuilt per
		/// run.
		/// </summary>
		private ReferenceDictionary swimlaneDescriptorColumnDescriptorMap;
		/// <summary>
		/// The caller's swimlane provider, restored after the core layout.
		/// </summary>
		private zaldaNia.Algorithms.IDataProvider origSwimlaneDp;
		/// <summary>
		/// Maps each swimlane to the list of empty columns placed before its own column.
		/// </summary>
		private ReferenceDictionary cellDescriptorsMap;
		/// <summary>
		/// Empty columns after the last occupied column, or null when there are none.
		/// </summary>
		private zaldaNia.Algorithms.YList trailingCellDescriptors;
		/// <summary>
		/// The most recent occupied column seen while building swimlanes; trailing columns are
		/// packed inside its lane.
		/// </summary>
		private zaldaNia.Layout.Grid.ColumnDescriptor lastColumnDescriptor;
		/// <summary>
		/// Grid provider as it was before this stage replaced it, restored at the end and used to
		/// find the original grid.
		/// </summary>
		private zaldaNia.Algorithms.IDataProvider origPartitionGridDp;
		/// <summary>
		/// Cell id provider as it was before this stage replaced it; also read by the wrapping cell
		/// id provider.
		/// </summary>
		private zaldaNia.Algorithms.IDataProvider origPartitionCellIdDp;
		/// <summary>
		/// Orientation decided in Convert and reused by TransferConvertedGridPositions to undo the
		/// conversion.
		/// </summary>
		private LayoutOrientation orientation;
		/// <summary>
		/// Whether the orientation is mirrored, decided in Convert; it selects the reversed index
		/// mapping there and the matching edge when positions are copied back.
		/// </summary>
		private bool mirrorCoords;
		/// <summary>
		/// Maps each original row to its converted row or column, depending on orientation.
		/// </summary>
		private ReferenceDictionary rowDescriptorMap;
		/// <summary>
		/// Maps each original column to its converted column or row, depending on orientation.
		/// </summary>
		private ReferenceDictionary columnDescriptorMap;
		/// <summary>
		/// When set, the stage skips the steps that follow the core layout; cleared at the end of
		/// ApplyLayout.
		/// </summary>
		private bool stopAfterLayeringOrSequencing;

		#endregion


		#region Local Class CellIdDataProvider
		/// <summary>
		/// Cell id provider seen by Convert: it hides single-cell ids of marked group nodes and
		/// gives a fallback cell to plain nodes without an id.
		/// </summary>
		private sealed class CellIdDataProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
		{
			private readonly zaldaNia.Algorithms.INodeMap isCoreGroupNodeNodeMap;
			private readonly zaldaNia.Layout.Grid.PartitionCellId frozenCellId;
			private readonly PartitionGridLayoutStage innerInstance;

			public CellIdDataProvider(PartitionGridLayoutStage innerInstance, zaldaNia.Algorithms.INodeMap isCoreGroupNodeNodeMap, zaldaNia.Layout.Grid.PartitionCellId frozenCellId)
			{
				this.innerInstance = innerInstance;
				this.isCoreGroupNodeNodeMap = isCoreGroupNodeNodeMap;
				this.frozenCellId = frozenCellId;
			}

			public override object Get(object dataHolder)
			{
				// A node with an original id keeps it, except a marked group with a one-cell id,
				// which gets null so the group does not occupy a cell.
				if (!(innerInstance.origPartitionCellIdDp == null) && innerInstance.origPartitionCellIdDp.Get(dataHolder) != null)
				{
					zaldaNia.Layout.Grid.PartitionCellId origcellId = (zaldaNia.Layout.Grid.PartitionCellId) innerInstance.origPartitionCellIdDp.Get(dataHolder);

					if (isCoreGroupNodeNodeMap.GetBool(dataHolder) && !origcellId.IsSpanning)
					{
						return null;
					}
					return origcellId;
				}
				else
				{
					// A plain node without an id receives the fallback cell, which is null unless
					// no plain node had an id; marked groups without an id get null.
					if (!isCoreGroupNodeNodeMap.GetBool(dataHolder))
					{
						return frozenCellId;
					}
					else
					{
						return null;
					}
				}
			}
		}
		#endregion
		#region Local Class SwimlaneFactory

		/// <summary>
		/// Creates swimlane descriptors numbered in creation order and exposes them as a read-only
		/// collection.
		/// </summary>
		private sealed class SwimlaneFactory
		{
			private readonly ObjectArrayList swimlanes;
			private readonly System.Collections.Generic.ICollection<object> unmodifiableSwimlanes;

			internal SwimlaneFactory()
			{
				swimlanes = new ObjectArrayList();
				unmodifiableSwimlanes = ListUtilities.AsUnmodifiableCollection(swimlanes);
			}

			internal SwimlaneDescriptor CreateSwimlane(zaldaNia.Layout.Grid.ColumnDescriptor column)
			{
				// The next index equals the number of lanes made so far, so lanes are numbered 0,
				// 1, 2 and so on; the lane's own index is fixed and its size settings are copied
				// from the column.
				int index = swimlanes.Count;
				SwimlaneDescriptor swimlaneDescriptor = new SwimlaneDescriptor(index);
				swimlaneDescriptor.SetComputedLaneIndex(index);
				swimlaneDescriptor.IndexFixed = true;
				swimlaneDescriptor.MinimumLaneWidth = column.MinimumWidth;
				swimlaneDescriptor.LeftLaneInset = column.LeftInset;
				swimlaneDescriptor.RightLaneInset = column.RightInset;
				swimlaneDescriptor.LaneTightness = column.Tightness;

				swimlanes.Add(swimlaneDescriptor);
				return swimlaneDescriptor;
			}

			internal System.Collections.Generic.ICollection<object> GetSwimlanes()
			{
				return unmodifiableSwimlanes;
			}
		}
		#endregion

	}
}
