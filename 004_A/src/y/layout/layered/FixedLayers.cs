/*
 * Lays out nodes assigned to partition-grid cells in fixed columns by wrapping a layering stage,
 * then writes the computed geometry back to the caller's grid. doLayout first decides which group
 * nodes stay groups. It then builds a copy of the grid whose rows and columns are reversed or
 * transposed according to the orientation found under PARTITION_ORIENTATION_DPKEY, so the layering
 * stage always sees columns as swim lanes. Spanning groups are hidden, and each used column
 * becomes one lane that absorbs neighbouring unused columns; after layering, lane geometry is
 * split back onto columns. Hidden groups are sized to their cells' bounds, geometry is copied onto
 * the original grid through columnMap and rowMap, and the saved providers are restored, so the
 * private methods rely on the fields being set in that order.
 */
using y.layout;
using y.util;
using System;
using System.Collections;
namespace y.layout.layered
{
	using y.layout.grouping;
	/// <summary>
	/// Beyond delegating, everything this stage does happens only when the graph carries a
	/// partition grid.
	/// </summary>
	public class FixedLayers : AbstractLayoutStage
	{
		/// <summary>
		/// Maps each transformed column that became a lane to its lane; columns folded into a
		/// neighbouring lane have no entry, which arrangeColumns uses to skip them.
		/// </summary>
		private YHashMap columnToLane;
		/// <summary>
		/// Swim lane provider present before createSwimLanes installed its own; arrangeColumns puts
		/// it back.
		/// </summary>
		private DataProvider oldSwimLaneProvider;
		/// <summary>
		/// Maps each lane to the unused columns before its own column; they are given their minimum
		/// width at the lane's left end.
		/// </summary>
		private YHashMap laneToColumns;
		/// <summary>
		/// Unused columns after the last used one, or null when there are none; reset at the start
		/// of each createSwimLanes.
		/// </summary>
		private YList trailingColumns;
		/// <summary>
		/// Column of the most recently created lane, so after createSwimLanes it is the column that
		/// trailing columns are carved from.
		/// </summary>
		private ColumnDescriptor lastLaneColumn;
		/// <summary>
		/// The caller's grid provider; copyGeometryToOriginalGrid reads the untransformed grid from
		/// it.
		/// </summary>
		private DataProvider oldGridProvider;
		/// <summary>
		/// Also read by CellIdProvider on every lookup, so it must be set before that provider is
		/// installed.
		/// </summary>
		private DataProvider oldCellIdProvider;
		/// <summary>
		/// Orientation 0 to 3 taken from the orientation layouter, or 0 when none is registered; it
		/// selects both the grid transform and its inverse.
		/// </summary>
		private sbyte orientation;
		private bool mirrored;
		/// <summary>
		/// Maps an original row to its transformed descriptor, which is a ColumnDescriptor after a
		/// transposing orientation, so readers cast by orientation.
		/// </summary>
		private YHashMap rowMap;
		/// <summary>
		/// Maps an original column to its transformed descriptor, which is a RowDescriptor after a
		/// transposing orientation.
		/// </summary>
		private YHashMap columnMap;

		public FixedLayers()
		{
		}
		/// <summary>
		/// Key shared with HierarchicLayouter's swim lane descriptor provider.
		/// </summary>
		private static readonly object SWIMLANE_DPKEY = HierarchicLayouter.SWIMLANE_DESCRIPTOR_DPKEY;
		private static readonly string PARTITION_ORIENTATION_DPKEY = "PARTITION_ORIENTATION_DPKEY";
		/// <summary>
		/// Any graph is accepted when no layering stage is set.
		/// </summary>
		public override bool canLayout(LayoutGraph graph)
		{
			ILayoutStage coreLayering = LayeringStage;
			return coreLayering == null || coreLayering.canLayout(graph);
		}

		/// <summary>
		/// True only for a group node whose every child is a group node with a spanning cell id; a
		/// group with no children also yields true, because the loop never runs.
		/// </summary>
		private static bool hasOnlySpanningGroupChildren(YNode node, GraphGrouping grouping, DataProvider cellIds)
		{
			if (!grouping.isGroupNode(node))
			{
				return false;
			}
			for (NodeCursor nc = grouping.getChildren(node).Nodes; nc.Valid; nc.Step())
			{
				YNode child = nc.Node;
				PartitionCellId childCellId = (PartitionCellId) cellIds.get(child);
				if (!grouping.isGroupNode(child) || childCellId == null || !childCellId.IsSpanning)
				{
					return false;
				}
			}
			return true;
		}

		public override void doLayout(LayoutGraph graph)
		{
			PartitionGrid grid = PartitionGrid.getPartitionGrid(graph);
			if (grid == null)
			{
				// Without a grid the stage only delegates to the layering stage.
				LayeringStage.doLayout(graph);
				return;
			}
			// Saved before any provider is replaced, so the end of doLayout can restore them.
			oldGridProvider = graph.getDataProvider(PartitionGrid.PARTITION_GRID_DPKEY);
			oldCellIdProvider = graph.getDataProvider(PartitionGrid.PARTITION_CELL_DPKEY);
			bool spanningCellFound = false;
			bool noCellAssigned = true;
			DataProvider cellIds = graph.getDataProvider(PartitionGrid.PARTITION_CELL_DPKEY);
			DataProvider oldGroupProvider = graph.getDataProvider(GroupingKeys.GROUP_DPKEY);
			// Group structure is read here from the caller's group provider, before groupMap
			// replaces it.
			GraphGrouping grouping = new GraphGrouping(graph);
			NodeMap groupMap = Maps.createHashedNodeMap();
			// A node stays a group in groupMap if it has a spanning cell id or has at least one
			// child that is not a spanning group; any other group counts as an ordinary node, and
			// its cell id is counted like a leaf's.
			for (NodeCursor nc = graph.Nodes; nc.Valid; nc.Step())
			{
				YNode node = nc.Node;
				PartitionCellId cellId = (PartitionCellId) cellIds.get(node);
				bool isGroup = grouping.isGroupNode(node);
				bool spanningGroup = isGroup && cellId != null && cellId.IsSpanning;
				if (spanningGroup || (isGroup && !hasOnlySpanningGroupChildren(node, grouping, cellIds)))
				{
					groupMap.setBool(node, true);
				}
				else if (cellId != null)
				{
					if (cellId.IsSpanning)
					{
						spanningCellFound = true;
					}
					noCellAssigned = false;
				}
			}
			grouping.dispose();
			graph.addDataProvider(GroupingKeys.GROUP_DPKEY, groupMap);
			if (!graph.Empty)
			{
				// Row and column order are only optimised when no counted node spans several
				// cells.
				if (!spanningCellFound)
				{
					if (grid.ColumnOrderOptimizationEnabled)
					{
						grid.optimizeColumnOrder(graph);
					}
					if (grid.RowOrderOptimizationEnabled)
					{
						grid.optimizeRowOrder(graph);
					}
				}
				// When no counted node has a cell id, every non-group node falls into cell (0,0)
				// so the grid still has content.
				PartitionCellId defaultCellId = noCellAssigned ? grid.createCellId(0, 0) : null;
				// The wrapper hides non-spanning cell ids of nodes kept as groups and supplies the
				// default cell.
				graph.addDataProvider(PartitionGrid.PARTITION_CELL_DPKEY, new CellIdProvider(this, groupMap, defaultCellId));
			}

			// From here on the graph's cell and grid providers describe the transformed grid, not
			// the caller's.
			grid = createTransformedGrid(graph, grid);
			DataProvider oldParentProvider = graph.getDataProvider(GroupingKeys.PARENT_NODE_ID_DPKEY);
			// Parent ids are computed while all nodes are still visible; only then are the
			// spanning groups hidden, so the layering never sees them.
			NodeList hiddenNodes = collectSpanningGroups(graph);
			GraphHider hider = new GraphHider(graph);
			hider.hide(hiddenNodes);
			// If only spanning groups existed, columns and rows just get their minimum sizes,
			// packed from 0.
			if (graph.NodeCount <= 0)
			{
				assignDefaultGeometry(grid);
			}
			else
			{
				createSwimLanes(grid, graph);
				LayeringStage.doLayout(graph);
				arrangeColumns(graph);
			}
			hider.unhideAll();

			// These are the transformed cell ids, so the bounds are in layout coordinates; a group
			// over columns at 0 (width 100) and 100 (width 50) and a row at 20 (height 40) gets
			// location (0,20) and size 150 by 40.
			DataProvider layoutCellIds = graph.getDataProvider(PartitionGrid.PARTITION_CELL_DPKEY);
			for (NodeCursor nc = hiddenNodes.Nodes; nc.Valid; nc.Step())
			{
				YNode node = nc.Node;
				PartitionCellId cellId = (PartitionCellId) layoutCellIds.get(node);
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				for (Iterator it = cellId.Cells.iterator(); it.HasNext;)
				{
					PartitionCellId.Cell cell = (PartitionCellId.Cell) it.Next();
					ColumnDescriptor column = cell.Column;
					minX = Math.Min(minX, column.ComputedPosition);
					maxX = Math.Max(maxX, column.ComputedPosition + column.ComputedWidth);
					RowDescriptor row = cell.Row;
					minY = Math.Min(minY, row.ComputedPosition);
					maxY = Math.Max(maxY, row.ComputedPosition + row.ComputedHeight);
				}
				graph.setSize(node, maxX - minX, maxY - minY);
				graph.setLocation(node, minX, minY);
			}
			// The layering did not route edges of the hidden spanning groups, so their paths are
			// reset.
			for (NodeCursor nc = hiddenNodes.Nodes; nc.Valid; nc.Step())
			{
				for (EdgeCursor ec = nc.Node.Edges; ec.Valid; ec.Step())
				{
					LayoutTool.resetPath(graph, ec.Edge);
				}
			}

			copyGeometryToOriginalGrid(graph);
			// The parent id provider is put back, or removed if this call added it, so the graph
			// leaves with the providers it came with.
			if (oldParentProvider != null)
			{
				graph.addDataProvider(GroupingKeys.PARENT_NODE_ID_DPKEY, oldParentProvider);
			}
			else if (graph.getDataProvider(GroupingKeys.PARENT_NODE_ID_DPKEY) != null)
			{
				graph.removeDataProvider(GroupingKeys.PARENT_NODE_ID_DPKEY);
			}
			if (oldGroupProvider != null)
			{
				graph.addDataProvider(GroupingKeys.GROUP_DPKEY, oldGroupProvider);
			}
			else
			{
				graph.removeDataProvider(GroupingKeys.GROUP_DPKEY);
			}
			graph.addDataProvider(PartitionGrid.PARTITION_CELL_DPKEY, oldCellIdProvider);
			graph.addDataProvider(PartitionGrid.PARTITION_GRID_DPKEY, oldGridProvider);
		}

		/// <summary>
		/// Reverses createTransformedGrid: each original descriptor reads its counterpart from
		/// columnMap or rowMap, taking width from height where the orientation transposed them.
		/// Whenever a dimension was copied in reverse order, the stored position is the
		/// counterpart's far edge (position plus size). Example: for orientation 2 unmirrored, a
		/// layout column at 40 with width 60 gives the original column position 100.
		/// </summary>
		private void copyGeometryToOriginalGrid(LayoutGraph graph)
		{
			PartitionGrid grid = (PartitionGrid) oldGridProvider.get(graph);
			switch (orientation)
			{
				case 0:
					for (YCursor cc = grid.Columns.cursor(); cc.Valid; cc.Step())
					{
						ColumnDescriptor column = (ColumnDescriptor) cc.Current;
						ColumnDescriptor layoutColumn = (ColumnDescriptor) columnMap.get(column);
						column.ComputedPosition = mirrored ? layoutColumn.ComputedPosition + layoutColumn.ComputedWidth : layoutColumn.ComputedPosition;
						column.ComputedWidth = layoutColumn.ComputedWidth;
					}
					for (YCursor rc = grid.Rows.cursor(); rc.Valid; rc.Step())
					{
						RowDescriptor row = (RowDescriptor) rc.Current;
						RowDescriptor layoutRow = (RowDescriptor) rowMap.get(row);
						row.ComputedPosition = layoutRow.ComputedPosition;
						row.ComputedHeight = layoutRow.ComputedHeight;
					}
					break;
				case 1:
					for (YCursor cc = grid.Columns.cursor(); cc.Valid; cc.Step())
					{
						ColumnDescriptor column = (ColumnDescriptor) cc.Current;
						RowDescriptor layoutRow = (RowDescriptor) columnMap.get(column);
						column.ComputedPosition = layoutRow.ComputedPosition;
						column.ComputedWidth = layoutRow.ComputedHeight;
					}
					for (YCursor rc = grid.Rows.cursor(); rc.Valid; rc.Step())
					{
						RowDescriptor row = (RowDescriptor) rc.Current;
						ColumnDescriptor layoutColumn = (ColumnDescriptor) rowMap.get(row);
						row.ComputedPosition = mirrored ? layoutColumn.ComputedPosition : layoutColumn.ComputedPosition + layoutColumn.ComputedWidth;
						row.ComputedHeight = layoutColumn.ComputedWidth;
					}
					break;
				case 2:
					for (YCursor cc = grid.Columns.cursor(); cc.Valid; cc.Step())
					{
						ColumnDescriptor column = (ColumnDescriptor) cc.Current;
						ColumnDescriptor layoutColumn = (ColumnDescriptor) columnMap.get(column);
						column.ComputedPosition = mirrored ? layoutColumn.ComputedPosition : layoutColumn.ComputedPosition + layoutColumn.ComputedWidth;
						column.ComputedWidth = layoutColumn.ComputedWidth;
					}
					for (YCursor rc = grid.Rows.cursor(); rc.Valid; rc.Step())
					{
						RowDescriptor row = (RowDescriptor) rc.Current;
						RowDescriptor layoutRow = (RowDescriptor) rowMap.get(row);
						row.ComputedPosition = layoutRow.ComputedPosition + layoutRow.ComputedHeight;
						row.ComputedHeight = layoutRow.ComputedHeight;
					}
					break;
				case 3:
					for (YCursor cc = grid.Columns.cursor(); cc.Valid; cc.Step())
					{
						ColumnDescriptor column = (ColumnDescriptor) cc.Current;
						RowDescriptor layoutRow = (RowDescriptor) columnMap.get(column);
						column.ComputedPosition = layoutRow.ComputedPosition + layoutRow.ComputedHeight;
						column.ComputedWidth = layoutRow.ComputedHeight;
					}
					for (YCursor rc = grid.Rows.cursor(); rc.Valid; rc.Step())
					{
						RowDescriptor row = (RowDescriptor) rc.Current;
						ColumnDescriptor layoutColumn = (ColumnDescriptor) rowMap.get(row);
						row.ComputedPosition = mirrored ? layoutColumn.ComputedPosition + layoutColumn.ComputedWidth : layoutColumn.ComputedPosition;
						row.ComputedHeight = layoutColumn.ComputedWidth;
					}
					break;
			}
		}

		/// <summary>
		/// Splits each lane's computed extent back onto columns: leading unused columns take their
		/// minimum width from the lane's left end, and the lane's own column gets the rest.
		/// Example: a lane at 100 with width 300 and leading minimum widths 20 and 30 yields
		/// columns at 100 and 120, and the lane column at 150 with width 250.
		/// </summary>
		private void arrangeColumns(LayoutGraph graph)
		{
			PartitionGrid grid = PartitionGrid.getPartitionGrid(graph);
			if (grid == null)
			{
				return;
			}
			// The lane provider installed by createSwimLanes is removed, and whatever was there
			// before is restored.
			graph.removeDataProvider(SWIMLANE_DPKEY);
			if (oldSwimLaneProvider != null)
			{
				graph.addDataProvider(SWIMLANE_DPKEY, oldSwimLaneProvider);
			}
			YList columns = grid.Columns;
			if (columns == null)
			{
				return;
			}
			for (Iterator it = columns.iterator(); it.HasNext;)
			{
				ColumnDescriptor column = (ColumnDescriptor) it.Next();
				SwimLaneDescriptor lane = (SwimLaneDescriptor) columnToLane.get(column);
				if (lane == null)
				{
					continue;
				}
				double position = lane.ComputedLanePosition;
				double width = 0d;
				YList leadingColumns = (YList) laneToColumns.get(lane);
				if (leadingColumns != null)
				{
					for (YCursor cc = leadingColumns.cursor(); cc.Valid; cc.Step())
					{
						ColumnDescriptor leading = (ColumnDescriptor) cc.Current;
						leading.ComputedPosition = position;
						leading.ComputedWidth = leading.MinimumWidth;
						width += leading.ComputedWidth;
						position += leading.ComputedWidth;
					}
				}
				column.ComputedPosition = position;
				column.ComputedWidth = lane.ComputedLaneWidth - width;
			}
			if (trailingColumns != null)
			{
				// Trailing columns are cut from the right end of the last lane column, walked in
				// reverse so the last one ends flush. Example: lane column at 400 with width 200
				// and trailing widths 10 then 40 puts the second at 560 and the first at 550,
				// leaving the lane column 150 wide. The reverse changes the list in place.
				double end = lastLaneColumn.ComputedPosition + lastLaneColumn.ComputedWidth;
				trailingColumns.reverse();
				for (YCursor cc = trailingColumns.cursor(); cc.Valid; cc.Step())
				{
					ColumnDescriptor trailing = (ColumnDescriptor) cc.Current;
					end -= trailing.MinimumWidth;
					trailing.ComputedPosition = end;
					trailing.ComputedWidth = trailing.MinimumWidth;
				}
				lastLaneColumn.ComputedWidth = end - lastLaneColumn.ComputedPosition;
			}
		}

		/// <summary>
		/// Lays columns and rows end to end from 0 at their minimum size; widths 30 and 50 give
		/// positions 0 and 30.
		/// </summary>
		private void assignDefaultGeometry(PartitionGrid grid)
		{
			double position = 0d;
			for (int i = 0; i < grid.Columns.Count; i++)
			{
				ColumnDescriptor column = grid.getColumn(i);
				column.ComputedPosition = position;
				column.ComputedWidth = column.MinimumWidth;
				position += column.ComputedWidth;
			}
			position = 0d;
			for (int i = 0; i < grid.Rows.Count; i++)
			{
				RowDescriptor row = grid.getRow(i);
				row.ComputedPosition = position;
				row.ComputedHeight = row.MinimumHeight;
				position += row.ComputedHeight;
			}
		}

		/// <summary>
		/// Returns group nodes with spanning cell ids. For every other node it records as parent
		/// the nearest ancestor without a spanning cell id, so children are re-parented past
		/// spanning groups once those are hidden. The parent is replaced by its NODE_ID_DPKEY id
		/// where one exists. When the graph is ungrouped or has no cell ids, nothing is recorded
		/// and the list is empty.
		/// </summary>
		private NodeList collectSpanningGroups(LayoutGraph graph)
		{
			NodeList spanningGroups = new NodeList();
			if (GraphGrouping.isGrouped(graph))
			{
				DataProvider nodeIds = graph.getDataProvider(GroupingKeys.NODE_ID_DPKEY);
				DataProvider cellIds = graph.getDataProvider(PartitionGrid.PARTITION_CELL_DPKEY);
				if (cellIds != null)
				{
					GraphGrouping grouping = new GraphGrouping(graph);
					NodeMap parentIds = Maps.createHashedNodeMap();
					for (NodeCursor nc = graph.Nodes; nc.Valid; nc.Step())
					{
						YNode node = nc.Node;
						PartitionCellId cellId = (PartitionCellId) cellIds.get(node);
						if (grouping.isGroupNode(node) && cellId != null && cellId.IsSpanning)
						{
							spanningGroups.add(node);
						}
						else
						{
							YNode parent = grouping.getParent(node);
							PartitionCellId parentCellId = parent == null ? null : (PartitionCellId) cellIds.get(parent);
							while (parentCellId != null && parentCellId.IsSpanning)
							{
								parent = grouping.getParent(parent);
								parentCellId = parent == null ? null : (PartitionCellId) cellIds.get(parent);
							}
							object parentId = parent;
							if (nodeIds != null && parent != null && nodeIds.get(parent) != null)
							{
								parentId = nodeIds.get(parent);
							}
							parentIds.set(node, parentId);
						}
					}
					grouping.dispose();
					graph.addDataProvider(GroupingKeys.PARENT_NODE_ID_DPKEY, parentIds);
				}
			}
			return spanningGroups;
		}

		/// <summary>
		/// During doLayout GROUP_DPKEY holds groupMap; without any such provider every node counts
		/// as a non-group.
		/// </summary>
		private static bool isGroupNode(YNode node, LayoutGraph graph)
		{
			DataProvider groups = graph.getDataProvider(GroupingKeys.GROUP_DPKEY);
			if (groups == null)
			{
				return false;
			}
			return groups.getBool(node);
		}

		/// <summary>
		/// Builds a column-by-row table of the cell ids of visible non-group nodes. Nodes whose ids
		/// are equal may share cells, but two unequal ids covering one cell throw
		/// ArgumentException. Returns null when no grid is found.
		/// </summary>
		private static PartitionCellId[][] createCellMatrix(LayoutGraph graph)
		{
			PartitionGrid grid = PartitionGrid.getPartitionGrid(graph);
			if (grid == null)
			{
				return null;
			}
			PartitionCellId[][] matrix = new PartitionCellId[grid.Columns.Count][];
			for (int i = 0; i < matrix.Length; i++)
			{
				matrix[i] = new PartitionCellId[grid.Rows.Count];
			}
			DataProvider cellIds = graph.getDataProvider(PartitionGrid.PARTITION_CELL_DPKEY);
			for (NodeCursor nc = graph.Nodes; nc.Valid; nc.Step())
			{
				YNode node = nc.Node;
				PartitionCellId cellId = (PartitionCellId) cellIds.get(node);
				if (cellId == null || isGroupNode(node, graph))
				{
					continue;
				}
				for (Iterator it = cellId.Cells.iterator(); it.HasNext;)
				{
					PartitionCellId.Cell cell = (PartitionCellId.Cell) it.Next();
					PartitionCellId existing = matrix[cell.Column.Index][cell.Row.Index];
					if (existing == null)
					{
						matrix[cell.Column.Index][cell.Row.Index] = cellId;
					}
					else if (!existing.Equals(cellId))
					{
						throw new ArgumentException("Grid assignment is not valid!");
					}
				}
			}
			return matrix;
		}

		/// <summary>
		/// Turns each used column of the sorted column list into one lane with a fixed index. Runs
		/// of unused columns are folded into the next lane's left inset and minimum width, or into
		/// the last lane's right side when they follow every used column. Each lane then gets
		/// per-row ranges, and each non-group node with a cell id is mapped to its column's lane
		/// under SWIMLANE_DPKEY.
		/// </summary>
		private void createSwimLanes(PartitionGrid grid, LayoutGraph graph)
		{
			PartitionCellId[][] matrix = createCellMatrix(graph);
			columnToLane = new YHashMap();
			laneToColumns = new YHashMap();
			SwimLaneFactory factory = new SwimLaneFactory();
			trailingColumns = null;
			HashedSet usedColumns = new HashedSet();
			usedColumns.add(null);
			DataProvider cellIds = graph.getDataProvider(PartitionGrid.PARTITION_CELL_DPKEY);
			for (NodeCursor nc = graph.Nodes; nc.Valid; nc.Step())
			{
				YNode node = nc.Node;
				PartitionCellId cellId = (PartitionCellId) cellIds.get(node);
				// A column counts as used when some node that is not a spanning group lies in it.
				if (cellId != null && (!isGroupNode(node, graph) || !cellId.IsSpanning))
				{
					usedColumns.add(cellId.Column);
				}
			}
			YHashMap laneToColumn = new YHashMap();
			YList columns = grid.Columns;
			if (columns == null || columns.IsEmpty)
			{
				return;
			}
			Comparers.sort(columns, (IComparer) null);
			Iterator it = columns.iterator();
			while (it.HasNext)
			{
				YList skippedColumns = new YList();
				double skippedWidth = 0d;
				ColumnDescriptor column = (ColumnDescriptor) it.Next();
				// Collect unused columns until a used one appears or the list ends; with A unused
				// (minimum 20) before a used B, B's lane gains 20 of left inset and minimum width,
				// and A becomes its leading column.
				while (!usedColumns.contains(column))
				{
					skippedWidth += column.MinimumWidth;
					skippedColumns.add(column);
					if (!it.HasNext)
					{
						break;
					}
					column = (ColumnDescriptor) it.Next();
				}
				if (usedColumns.contains(column))
				{
					SwimLaneDescriptor lane = factory.createLane(column);
					lane.LeftLaneInset += skippedWidth;
					lane.MinimumLaneWidth += skippedWidth;
					laneToColumns.put(lane, skippedColumns);
					columnToLane.put(column, lane);
					laneToColumn.put(lane, column);
					lastLaneColumn = column;
				}
				else
				{
					// The scan ran out without a used column, so these columns trail the last lane
					// and widen it on the right.
					trailingColumns = skippedColumns;
					SwimLaneDescriptor lastLane = (SwimLaneDescriptor) columnToLane.get(lastLaneColumn);
					lastLane.RightLaneInset += skippedWidth;
					lastLane.MinimumLaneWidth += skippedWidth;
				}
			}
			for (Iterator lanes = factory.getLanes().iterator(); lanes.HasNext;)
			{
				SwimLaneDescriptor lane = (SwimLaneDescriptor) lanes.Next();
				ColumnDescriptor laneColumn = (ColumnDescriptor) laneToColumn.get(lane);
				lane.setRanges(calculateRanges(laneColumn, columnToLane, matrix));
			}
			NodeMap laneMap = Maps.createHashedNodeMap();
			for (NodeCursor nc = graph.Nodes; nc.Valid; nc.Step())
			{
				YNode node = nc.Node;
				PartitionCellId cellId = (PartitionCellId) cellIds.get(node);
				if (cellId != null && !isGroupNode(node, graph))
				{
					laneMap.set(node, columnToLane.get(cellId.Column));
				}
			}
			oldSwimLaneProvider = graph.getDataProvider(SWIMLANE_DPKEY);
			graph.addDataProvider(SWIMLANE_DPKEY, laneMap);
		}

		/// <summary>
		/// For each row of the lane's column, finds the cell id there and spans from the lane of
		/// its leftmost to the lane of its rightmost laned column; a cell covering columns in lanes
		/// 1 and 2 gives Range(1, 2). Rows with no cell keep a null entry.
		/// </summary>
		private static SwimLaneDescriptor.Range[] calculateRanges(ColumnDescriptor column, YHashMap columnToLane, PartitionCellId[][] matrix)
		{
			PartitionCellId[] cellIds = matrix[column.Index];
			SwimLaneDescriptor.Range[] ranges = new SwimLaneDescriptor.Range[cellIds.Length];
			for (int i = 0; i < cellIds.Length; i++)
			{
				PartitionCellId cellId = cellIds[i];
				if (cellId == null)
				{
					continue;
				}
				ColumnDescriptor first = null;
				ColumnDescriptor last = null;
				for (Iterator it = cellId.Cells.iterator(); it.HasNext;)
				{
					PartitionCellId.Cell cell = (PartitionCellId.Cell) it.Next();
					ColumnDescriptor cellColumn = cell.Column;
					if (!columnToLane.containsKey(cellColumn))
					{
						continue;
					}
					if (first == null || first.Index > cellColumn.Index)
					{
						first = cellColumn;
					}
					if (last == null || last.Index < cellColumn.Index)
					{
						last = cellColumn;
					}
				}
				SwimLaneDescriptor firstLane = (SwimLaneDescriptor) columnToLane.get(first);
				SwimLaneDescriptor lastLane = (SwimLaneDescriptor) columnToLane.get(last);
				ranges[i] = new SwimLaneDescriptor.Range(firstLane.Index, lastLane.Index);
			}
			return ranges;
		}

		/// <summary>
		/// Reads the orientation layouter stored as a graph-level value; returns null when no
		/// provider is registered.
		/// </summary>
		private static OrientationLayouter getOrientationLayouter(LayoutGraph graph)
		{
			DataProvider provider = graph.getDataProvider(PARTITION_ORIENTATION_DPKEY);
			if (provider != null)
			{
				return (OrientationLayouter) provider.get(graph);
			}
			return null;
		}

		/// <summary>
		/// Builds a new grid in which layout columns become lanes. Orientation 0 keeps rows and
		/// columns, reversing columns if mirrored. Orientation 2 reverses rows and, unless
		/// mirrored, columns. Orientations 1 and 3 transpose, turning original columns into rows
		/// and original rows into columns, with the reversal chosen per case. Cell ids are
		/// rewritten into the new grid, both replace the graph's providers, and orientation,
		/// mirrored, columnMap and rowMap are left for copyGeometryToOriginalGrid.
		/// </summary>
		private PartitionGrid createTransformedGrid(LayoutGraph graph, PartitionGrid grid)
		{
			OrientationLayouter orientationLayouter = getOrientationLayouter(graph);
			orientation = orientationLayouter == null ? (sbyte) 0 : (sbyte) orientationLayouter.Orientation;
			mirrored = orientationLayouter != null && orientationLayouter.isOrientationMirrored(orientationLayouter.Orientation);
			rowMap = new YHashMap();
			columnMap = new YHashMap();
			DataProvider cellIds = graph.getDataProvider(PartitionGrid.PARTITION_CELL_DPKEY);
			PartitionGrid result = null;
			NodeMap newCellIds = Maps.createHashedNodeMap();
			switch (orientation)
			{
				case 0:
					result = new PartitionGrid(grid.Rows.Count, grid.Columns.Count);
					copyColumns(grid, result, mirrored);
					copyRows(grid, result, false);
					assignCellIds(graph, cellIds, result, newCellIds, false);
					break;
				case 1:
					result = new PartitionGrid(grid.Columns.Count, grid.Rows.Count);
					copyColumnsToRows(grid, result, false);
					copyRowsToColumns(grid, result, !mirrored);
					assignCellIds(graph, cellIds, result, newCellIds, true);
					break;
				case 2:
					result = new PartitionGrid(grid.Rows.Count, grid.Columns.Count);
					copyColumns(grid, result, !mirrored);
					copyRows(grid, result, true);
					assignCellIds(graph, cellIds, result, newCellIds, false);
					break;
				case 3:
					result = new PartitionGrid(grid.Columns.Count, grid.Rows.Count);
					copyColumnsToRows(grid, result, true);
					copyRowsToColumns(grid, result, mirrored);
					assignCellIds(graph, cellIds, result, newCellIds, true);
					break;
			}
			graph.addDataProvider(PartitionGrid.PARTITION_CELL_DPKEY, newCellIds);
			graph.addDataProvider(PartitionGrid.PARTITION_GRID_DPKEY, DataProviders.createConstant(result));
			return result;
		}

		/// <summary>
		/// Copies settings to the target column with the same index, or index last minus index when
		/// reversing, which also swaps left and right insets; of 4 columns, index 0 then goes to 3.
		/// </summary>
		private void copyColumns(PartitionGrid source, PartitionGrid target, bool reverse)
		{
			int lastIndex = source.Columns.Count - 1;
			for (YCursor cc = source.Columns.cursor(); cc.Valid; cc.Step())
			{
				ColumnDescriptor column = (ColumnDescriptor) cc.Current;
				ColumnDescriptor copy = target.getColumn(reverse ? lastIndex - column.Index : column.Index);
				copy.LeftInset = reverse ? column.RightInset : column.LeftInset;
				copy.RightInset = reverse ? column.LeftInset : column.RightInset;
				copy.IndexFixed = column.IndexFixed;
				copy.MinimumWidth = column.MinimumWidth;
				copy.Tightness = column.Tightness;
				columnMap.put(column, copy);
			}
		}

		/// <summary>
		/// Same as copyColumns for rows, swapping top and bottom insets on reversal.
		/// </summary>
		private void copyRows(PartitionGrid source, PartitionGrid target, bool reverse)
		{
			int lastIndex = source.Rows.Count - 1;
			for (YCursor rc = source.Rows.cursor(); rc.Valid; rc.Step())
			{
				RowDescriptor row = (RowDescriptor) rc.Current;
				RowDescriptor copy = target.getRow(reverse ? lastIndex - row.Index : row.Index);
				copy.TopInset = reverse ? row.BottomInset : row.TopInset;
				copy.BottomInset = reverse ? row.TopInset : row.BottomInset;
				copy.IndexFixed = row.IndexFixed;
				copy.MinimumHeight = row.MinimumHeight;
				copy.Tightness = row.Tightness;
				rowMap.put(row, copy);
			}
		}

		/// <summary>
		/// Each source column becomes the target row at the same or reversed index, with left and
		/// right insets as top and bottom and minimum width as minimum height; the row is recorded
		/// in columnMap.
		/// </summary>
		private void copyColumnsToRows(PartitionGrid source, PartitionGrid target, bool reverse)
		{
			int lastIndex = source.Columns.Count - 1;
			for (YCursor cc = source.Columns.cursor(); cc.Valid; cc.Step())
			{
				ColumnDescriptor column = (ColumnDescriptor) cc.Current;
				RowDescriptor copy = target.getRow(reverse ? lastIndex - column.Index : column.Index);
				copy.TopInset = reverse ? column.RightInset : column.LeftInset;
				copy.BottomInset = reverse ? column.LeftInset : column.RightInset;
				copy.IndexFixed = column.IndexFixed;
				copy.MinimumHeight = column.MinimumWidth;
				copy.Tightness = column.Tightness;
				columnMap.put(column, copy);
			}
		}

		/// <summary>
		/// Source rows become target columns, recorded in rowMap, with top and bottom insets as
		/// left and right.
		/// </summary>
		private void copyRowsToColumns(PartitionGrid source, PartitionGrid target, bool reverse)
		{
			int lastIndex = source.Rows.Count - 1;
			for (YCursor rc = source.Rows.cursor(); rc.Valid; rc.Step())
			{
				RowDescriptor row = (RowDescriptor) rc.Current;
				ColumnDescriptor copy = target.getColumn(reverse ? lastIndex - row.Index : row.Index);
				copy.LeftInset = reverse ? row.BottomInset : row.TopInset;
				copy.RightInset = reverse ? row.TopInset : row.BottomInset;
				copy.IndexFixed = row.IndexFixed;
				copy.MinimumWidth = row.MinimumHeight;
				copy.Tightness = row.Tightness;
				rowMap.put(row, copy);
			}
		}

		/// <summary>
		/// When transposed, the transformed row comes from the original column, otherwise from the
		/// original row.
		/// </summary>
		private RowDescriptor mapToRow(ColumnDescriptor column, RowDescriptor row, bool transposed)
		{
			return (RowDescriptor) (transposed ? columnMap.get(column) : rowMap.get(row));
		}

		/// <summary>
		/// When transposed, the transformed column comes from the original row, otherwise from the
		/// original column.
		/// </summary>
		private ColumnDescriptor mapToColumn(ColumnDescriptor column, RowDescriptor row, bool transposed)
		{
			return (ColumnDescriptor) (transposed ? rowMap.get(row) : columnMap.get(column));
		}

		/// <summary>
		/// Rewrites each node's cell id into the result grid; nodes without a cell id get no entry.
		/// A single cell maps directly. A spanning id is rebuilt from the distinct transformed rows
		/// and columns of its cells, kept in first-seen order, with the hash sets filtering
		/// duplicates.
		/// </summary>
		private void assignCellIds(LayoutGraph graph, DataProvider cellIds, PartitionGrid result, NodeMap newCellIds, bool transposed)
		{
			for (NodeCursor nc = graph.Nodes; nc.Valid; nc.Step())
			{
				YNode node = nc.Node;
				PartitionCellId cellId = (PartitionCellId) cellIds.get(node);
				if (cellId == null)
				{
					continue;
				}
				if (!cellId.IsSpanning)
				{
					RowDescriptor row = mapToRow(cellId.Column, cellId.Row, transposed);
					ColumnDescriptor column = mapToColumn(cellId.Column, cellId.Row, transposed);
					newCellIds.set(node, result.createCellId(row, column));
				}
				else
				{
					HashedSet rowSet = new HashedSet();
					YList rows = new YList();
					HashedSet columnSet = new HashedSet();
					YList columns = new YList();
					for (Iterator it = cellId.Cells.iterator(); it.HasNext;)
					{
						PartitionCellId.Cell cell = (PartitionCellId.Cell) it.Next();
						RowDescriptor row = mapToRow(cell.Column, cell.Row, transposed);
						if (rowSet.add(row))
						{
							rows.add(row);
						}
						ColumnDescriptor column = mapToColumn(cell.Column, cell.Row, transposed);
						if (columnSet.add(column))
						{
							columns.add(column);
						}
					}
					newCellIds.set(node, result.createCellSpanId(rows, columns));
				}
			}
		}

		/// <summary>
		/// Returns a node's original cell id unless the node is kept as a group and that id does
		/// not span, in which case it returns null. Nodes without an original id get null if they
		/// are groups and defaultCellId otherwise. Each call reads the stage's current
		/// oldCellIdProvider.
		/// </summary>
		private sealed class CellIdProvider : DataProviderAdapter
		{
			private readonly NodeMap groupMap;
			private readonly PartitionCellId defaultCellId;
			private readonly FixedLayers stage;
			public CellIdProvider(FixedLayers stage, NodeMap groupMap, PartitionCellId defaultCellId)
			{
				this.stage = stage;
				this.groupMap = groupMap;
				this.defaultCellId = defaultCellId;
			}
			public override object get(object dataHolder)
			{
				if (stage.oldCellIdProvider != null && stage.oldCellIdProvider.get(dataHolder) != null)
				{
					PartitionCellId cellId = (PartitionCellId) stage.oldCellIdProvider.get(dataHolder);
					if (!groupMap.getBool(dataHolder) || cellId.IsSpanning)
					{
						return cellId;
					}
					return null;
				}
				if (groupMap.getBool(dataHolder))
				{
					return null;
				}
				return defaultCellId;
			}
		}

		/// <summary>
		/// Numbers lanes in creation order, so lane indices follow the column scan in
		/// createSwimLanes.
		/// </summary>
		private sealed class SwimLaneFactory
		{
			private readonly YArrayList lanes;
			private readonly YCollection readOnlyLanes;
			internal SwimLaneFactory()
			{
				lanes = new YArrayList();
				readOnlyLanes = CollectionUtil.readOnly(lanes);
			}
			/// <summary>
			/// The lane takes the column's minimum width, insets and tightness and gets a fixed
			/// index; createSwimLanes later adds the skipped widths.
			/// </summary>
			internal SwimLaneDescriptor createLane(ColumnDescriptor column)
			{
				int index = lanes.Count;
				SwimLaneDescriptor lane = new SwimLaneDescriptor(index);
				lane.setIndex(index);
				lane.IndexFixed = true;
				lane.MinimumLaneWidth = column.MinimumWidth;
				lane.LeftLaneInset = column.LeftInset;
				lane.RightLaneInset = column.RightInset;
				lane.LaneTightness = column.Tightness;
				lanes.add(lane);
				return lane;
			}
			/// <summary>
			/// Returns the read-only wrapper made over the lane list in the constructor.
			/// </summary>
			internal YCollection getLanes()
			{
				return readOnlyLanes;
			}
		}
	}
}
