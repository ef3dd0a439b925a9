/*
 * Lets a core layout respect a partition grid when the layout orientation may be rotated or
 * mirrored. When the graph has a grid, the stage rejects groups with fixed contents or bounds and
 * reorders rows and columns only on a full, non-incremental run. It then builds an oriented copy
 * of the grid, rewrites each node's cell id to point into it, and hides groups whose cell spans
 * several cells. After running the core layout, it sizes those groups to the union of their cells,
 * copies the computed geometry back onto the original descriptors, and restores the providers it
 * replaced. The orientation, mirrored flag and both mappings are set in CreateOrientedGrid and
 * read afterwards, so that call must come first on each run.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;
#pragma warning disable 618

namespace zaldaNia.Layout.Organic
{
	public class OrganicPartitionGridLayoutStage : LayoutStageBase
	{
		/// <summary>
		/// Key under which an OrientationLayout publishes itself on the graph; GetOrientationLayout
		/// reads it.
		/// </summary>
		private static readonly GraphDpKey<OrientationLayout> orientationLayoutKey = OrientationLayout.partitionOrientationKey;

		/// <summary>
		/// Grid provider that was registered before this stage swapped in the oriented grid.
		/// RestoreComputedGeometry reads the original grid from it, and ApplyLayout puts it back at
		/// the end.
		/// </summary>
		private IDataProvider originalGridProvider;

		/// <summary>
		/// Orientation of the current run, stored as an sbyte and compared against
		/// LayoutOrientation values through casts.
		/// </summary>
		private sbyte orientation;

		/// <summary>
		/// True when the orientation layout reports its orientation as mirrored; this decides which
		/// axis is reversed in CreateOrientedGrid and RestoreComputedGeometry.
		/// </summary>
		private bool mirrored;

		/// <summary>
		/// Maps each original RowDescriptor to its counterpart in the oriented grid. The
		/// counterpart is a RowDescriptor for top-to-bottom and bottom-to-top, and a
		/// ColumnDescriptor when the axes are swapped.
		/// </summary>
		private DescriptorMap rowMapping;

		/// <summary>
		/// Maps each original ColumnDescriptor to its oriented counterpart. The counterpart is a
		/// ColumnDescriptor, or a RowDescriptor for left-to-right and right-to-left.
		/// </summary>
		private DescriptorMap columnMapping;

		/// <summary>
		/// Non-null only when the core is an OrganicLayout or the internal constructor supplied
		/// one. When it is null, IsIncrementalLayout treats every run as incremental.
		/// </summary>
		private OrganicLayout organicLayout;

		public OrganicPartitionGridLayoutStage(ILayoutAlgorithm core)
			: base(core)
		{
			if (core is OrganicLayout)
			{
				organicLayout = (OrganicLayout)core;
			}
		}

		/// <summary>
		/// Passes a null core to the base class. ApplyLayout returns at once while CoreLayout is
		/// null.
		/// </summary>
		internal OrganicPartitionGridLayoutStage(OrganicLayout layout)
			: base(null)
		{
			organicLayout = layout;
		}

		/// <summary>
		/// Returns true when no organic layout is known, or when its scope is not All and the
		/// affected-nodes provider marks at least one node. It returns false for scope All, for a
		/// missing provider, and when no node is marked. A true result prevents the grid's row and
		/// column reordering.
		/// </summary>
		private bool IsIncrementalLayout(LayoutGraph graph)
		{
			if (organicLayout == null)
			{
				return true;
			}
			if (organicLayout.Scope != Scope.All && graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey) != null)
			{
				IDataProvider dataProvider = graph.GetDataProvider(OrganicLayout.AffectedNodesDpKey);
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					if (dataProvider.GetBool(nodeCursor.Node))
					{
						return true;
					}
					nodeCursor.Next();
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// For each top-level node that is a group, finds the one cell that the group and its
		/// descendants share. The group's own id wins; otherwise the first descendant with an id
		/// sets it. Every descendant then gets that id in a new map. Example: group G with no id,
		/// child a in (r0,c1) and child b with no id gives both a and b (r0,c1); if b were in
		/// (r0,c2) instead, the method throws.
		/// </summary>
		private static void PropagateGroupCellIds(LayoutGraph graph)
		{
			// Does nothing without a grid or on a flat graph.
			if (PartitionGrid.GetPartitionGrid(graph) != null && !GroupingSupport.IsFlat(graph))
			{
				GroupingSupport groupingSupport = new GroupingSupport(graph);
				IDataProvider dataProvider = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
				INodeMap nodeMap = Maps.CreateHashedNodeMap();
				INodeCursor nodeCursor = groupingSupport.GetChildren(groupingSupport.Root).Nodes();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					PartitionCellId partitionCellId = (PartitionCellId)dataProvider.Get(node);
					nodeMap.Set(node, partitionCellId);
					if (groupingSupport.IsGroupNode(node))
					{
						PartitionCellId groupCellId = partitionCellId;
						NodeList descendants = groupingSupport.GetDescendants(node);
						INodeCursor descendantCursor = descendants.Nodes();
						while (descendantCursor.Ok)
						{
							Node descendant = descendantCursor.Node;
							PartitionCellId descendantCellId = (PartitionCellId)dataProvider.Get(descendant);
							if (descendantCellId != null)
							{
								if (groupCellId == null)
								{
									groupCellId = descendantCellId;
								}
								else if (!descendantCellId.Equals(groupCellId))
								{
									// The grouping support is disposed before throwing so that its
									// resources are released on the error path too.
									groupingSupport.Dispose();
									throw new InvalidGraphStructureException("Found group that spans multiple cell!");
								}
							}
							descendantCursor.Next();
						}
						if (groupCellId != null)
						{
							INodeCursor assignCursor = descendants.Nodes();
							while (assignCursor.Ok)
							{
								nodeMap.Set(assignCursor.Node, groupCellId);
								assignCursor.Next();
							}
						}
					}
					nodeCursor.Next();
				}
				groupingSupport.Dispose();
				// The new map is layered over the previous cell-id provider through
				// PartitionCellIdProvider and registered under the same key.
				graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, new PartitionCellIdProvider(nodeMap, dataProvider));
			}
		}

		/// <summary>
		/// Reports whether any group node has GroupNodeMode FixContents or FixBounds, stopping at
		/// the first match. It returns false when there is no group-node-mode provider or the graph
		/// has no grouping.
		/// </summary>
		private bool HasFixedGroupNodes(LayoutGraph graph)
		{
			IDataProvider dataProvider = graph.GetDataProvider(OrganicLayout.GroupNodeModeDpKey);
			if (dataProvider != null && GroupingSupport.IsGrouped(graph))
			{
				GroupingSupport groupingSupport = new GroupingSupport(graph);
				bool result = false;
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					if (groupingSupport.IsGroupNode(node))
					{
						object obj = dataProvider.Get(node);
						if (GroupNodeMode.FixContents.Equals(obj) || GroupNodeMode.FixBounds.Equals(obj))
						{
							result = true;
							break;
						}
					}
					nodeCursor.Next();
				}
				groupingSupport.Dispose();
				return result;
			}
			return false;
		}

		/// <summary>
		/// Order matters here: save providers, optionally reorder, build the oriented grid, hide
		/// spanning groups, propagate cell ids, lay out, unhide, size the spanning groups, then
		/// restore geometry and providers.
		/// </summary>
		public override void ApplyLayout(LayoutGraph graph)
		{
			if (CoreLayout == null)
			{
				return;
			}
			PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(graph);
			// Without a grid the core runs unchanged and no provider is touched.
			if (partitionGrid == null)
			{
				ApplyLayoutCore(graph);
				return;
			}
			if (HasFixedGroupNodes(graph))
			{
				throw new InvalidGraphStructureException("Found group that has fixed contents or bounds!");
			}
			// Both providers are captured before CreateOrientedGrid replaces them, so they can be
			// restored at the end.
			originalGridProvider = graph.GetDataProvider(PartitionGrid.PartitionGridDpKey);
			IDataProvider originalCellIds = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
			// Reordering changes row and column indices, so it runs only for a full layout of a
			// non-empty graph.
			if (!IsIncrementalLayout(graph) && !graph.Empty)
			{
				if (partitionGrid.OptimizeColumnOrder)
				{
					partitionGrid.OptimizeColumns(graph);
				}
				if (partitionGrid.OptimizeRowOrder)
				{
					partitionGrid.OptimizeRows(graph);
				}
			}
			// From here on, the graph's grid and cell-id providers refer to the oriented grid.
			partitionGrid = CreateOrientedGrid(graph, partitionGrid);
			// Saved because CollectSpanningGroups registers its own parent-id map under this key.
			IDataProvider originalParentIds = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
			NodeList spanningGroups = new NodeList();
			LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
			if (GroupingSupport.IsGrouped(graph))
			{
				CollectSpanningGroups(spanningGroups, graph);
				// Spanning groups are hidden so the core layout never places them. Their children
				// have already been re-parented in the parent-id map.
				layoutGraphHider.Hide(spanningGroups);
			}
			PropagateGroupCellIds(graph);
			// If hiding left no nodes, the core is skipped and the grid still gets positions from
			// the minimum sizes.
			if (graph.NodeCount > 0)
			{
				ApplyLayoutCore(graph);
			}
			else
			{
				ApplyMinimumSizes(partitionGrid);
			}
			// Unhiding must come before the sizing loop, because the hidden groups get their size
			// and location set next.
			layoutGraphHider.UnhideAll();
			// These are the oriented cell ids, so the descriptors below carry the values the core
			// computed.
			IDataProvider cellIds = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
			INodeCursor nodeCursor = spanningGroups.Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				PartitionCellId partitionCellId = (PartitionCellId)cellIds.Get(node);
				// Bounding box over all cells of the group. Example: columns at 0 (width 100) and
				// 100 (width 50), and one row at 20 (height 30), give size 150 x 30 at (0, 20).
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				foreach (PartitionCellId.Cell cell in partitionCellId.Cells)
				{
					ColumnDescriptor column = cell.Column;
					minX = Math.Min(minX, column.ComputedPosition);
					maxX = Math.Max(maxX, column.ComputedPosition + column.ComputedWidth);
					RowDescriptor row = cell.Row;
					minY = Math.Min(minY, row.ComputedPosition);
					maxY = Math.Max(maxY, row.ComputedPosition + row.ComputedHeight);
				}
				graph.SetSize(node, maxX - minX, maxY - minY);
				graph.SetLocation(node, minX, minY);
				nodeCursor.Next();
			}
			// Paths of edges at spanning groups are reset, because those groups were just moved
			// and resized after routing.
			INodeCursor groupCursor = spanningGroups.Nodes();
			while (groupCursor.Ok)
			{
				IEdgeCursor edgeCursor = groupCursor.Node.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					LayoutGraphUtilities.ResetPath(graph, edgeCursor.Edge, true);
					edgeCursor.Next();
				}
				groupCursor.Next();
			}
			// Must run after the oriented descriptors hold computed values and while the mappings
			// of this run are still in place.
			RestoreComputedGeometry(graph);
			if (originalParentIds != null)
			{
				graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, originalParentIds);
			}
			// The cell-id and grid providers are put back unconditionally, so the graph ends with
			// what it had on entry.
			graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, originalCellIds);
			graph.AddDataProvider(PartitionGrid.PartitionGridDpKey, originalGridProvider);
		}

		/// <summary>
		/// Copies computed position and extent from each oriented descriptor back to its original.
		/// When the axes were swapped, width and height trade places. Where the axis was reversed,
		/// the mapped descriptor's far edge (position plus extent) becomes the position. Example:
		/// mirrored top-to-bottom, with a mapped column at 200 and width 80, gives the original
		/// column position 280 and width 80.
		/// </summary>
		private void RestoreComputedGeometry(LayoutGraph graph)
		{
			// Reads the grid through the saved provider, because the graph's own provider still
			// holds the oriented grid at this point.
			PartitionGrid partitionGrid = (PartitionGrid)originalGridProvider.Get(graph);
			if (orientation == (sbyte) LayoutOrientation.TopToBottom)
			{
				ICursor columnCursor = partitionGrid.GetColumnsInternal().Cursor();
				while (columnCursor.Ok)
				{
					ColumnDescriptor column = (ColumnDescriptor)columnCursor.Current;
					ColumnDescriptor mapped = (ColumnDescriptor)columnMapping[column];
					if (mirrored)
					{
						column.ComputedPosition = mapped.ComputedPosition + mapped.ComputedWidth;
					}
					else
					{
						column.ComputedPosition = mapped.ComputedPosition;
					}
					column.ComputedWidth = mapped.ComputedWidth;
					columnCursor.Next();
				}
				ICursor rowCursor = partitionGrid.GetRowsInternal().Cursor();
				while (rowCursor.Ok)
				{
					RowDescriptor row = (RowDescriptor)rowCursor.Current;
					RowDescriptor mapped = (RowDescriptor)rowMapping[row];
					row.ComputedPosition = mapped.ComputedPosition;
					row.ComputedHeight = mapped.ComputedHeight;
					rowCursor.Next();
				}
			}
			else if (orientation == (sbyte) LayoutOrientation.LeftToRight)
			{
				ICursor columnCursor = partitionGrid.GetColumnsInternal().Cursor();
				while (columnCursor.Ok)
				{
					ColumnDescriptor column = (ColumnDescriptor)columnCursor.Current;
					// Under left-to-right, columnMapping holds RowDescriptors, so a column's width
					// comes from the row's height.
					RowDescriptor mapped = (RowDescriptor)columnMapping[column];
					column.ComputedPosition = mapped.ComputedPosition;
					column.ComputedWidth = mapped.ComputedHeight;
					columnCursor.Next();
				}
				ICursor rowCursor = partitionGrid.GetRowsInternal().Cursor();
				while (rowCursor.Ok)
				{
					RowDescriptor row = (RowDescriptor)rowCursor.Current;
					// Here rowMapping holds ColumnDescriptors, so a row's height comes from the
					// column's width.
					ColumnDescriptor mapped = (ColumnDescriptor)rowMapping[row];
					if (mirrored)
					{
						row.ComputedPosition = mapped.ComputedPosition;
					}
					else
					{
						row.ComputedPosition = mapped.ComputedPosition + mapped.ComputedWidth;
					}
					row.ComputedHeight = mapped.ComputedWidth;
					rowCursor.Next();
				}
			}
			else if (orientation == (sbyte) LayoutOrientation.RightToLeft)
			{
				ICursor columnCursor = partitionGrid.GetColumnsInternal().Cursor();
				while (columnCursor.Ok)
				{
					ColumnDescriptor column = (ColumnDescriptor)columnCursor.Current;
					RowDescriptor mapped = (RowDescriptor)columnMapping[column];
					column.ComputedPosition = mapped.ComputedPosition + mapped.ComputedHeight;
					column.ComputedWidth = mapped.ComputedHeight;
					columnCursor.Next();
				}
				ICursor rowCursor = partitionGrid.GetRowsInternal().Cursor();
				while (rowCursor.Ok)
				{
					RowDescriptor row = (RowDescriptor)rowCursor.Current;
					ColumnDescriptor mapped = (ColumnDescriptor)rowMapping[row];
					if (mirrored)
					{
						row.ComputedPosition = mapped.ComputedPosition + mapped.ComputedWidth;
					}
					else
					{
						row.ComputedPosition = mapped.ComputedPosition;
					}
					row.ComputedHeight = mapped.ComputedWidth;
					rowCursor.Next();
				}
			}
			else if (orientation == (sbyte) LayoutOrientation.BottomToTop)
			{
				ICursor columnCursor = partitionGrid.GetColumnsInternal().Cursor();
				while (columnCursor.Ok)
				{
					ColumnDescriptor column = (ColumnDescriptor)columnCursor.Current;
					ColumnDescriptor mapped = (ColumnDescriptor)columnMapping[column];
					if (mirrored)
					{
						column.ComputedPosition = mapped.ComputedPosition;
					}
					else
					{
						column.ComputedPosition = mapped.ComputedPosition + mapped.ComputedWidth;
					}
					column.ComputedWidth = mapped.ComputedWidth;
					columnCursor.Next();
				}
				ICursor rowCursor = partitionGrid.GetRowsInternal().Cursor();
				while (rowCursor.Ok)
				{
					RowDescriptor row = (RowDescriptor)rowCursor.Current;
					RowDescriptor mapped = (RowDescriptor)rowMapping[row];
					row.ComputedPosition = mapped.ComputedPosition + mapped.ComputedHeight;
					row.ComputedHeight = mapped.ComputedHeight;
					rowCursor.Next();
				}
			}
		}

		/// <summary>
		/// Used when no node remains to lay out. Columns are placed side by side from 0 at their
		/// minimum widths, and rows are stacked the same way. Example: column widths 30 and 50 give
		/// positions 0 and 30.
		/// </summary>
		private void ApplyMinimumSizes(PartitionGrid partitionGrid)
		{
			double position = 0.0;
			for (int i = 0; i < partitionGrid.GetColumnsInternal().Count; i++)
			{
				ColumnDescriptor column = partitionGrid.GetColumn(i);
				column.ComputedPosition = position;
				column.ComputedWidth = column.MinimumWidth;
				position += column.ComputedWidth;
			}
			double rowPosition = 0.0;
			for (int j = 0; j < partitionGrid.GetRowsInternal().Count; j++)
			{
				RowDescriptor row = partitionGrid.GetRow(j);
				row.ComputedPosition = rowPosition;
				row.ComputedHeight = row.MinimumHeight;
				rowPosition += row.ComputedHeight;
			}
		}

		/// <summary>
		/// Collects group nodes whose cell id spans several cells. Every other node is re-parented
		/// to its nearest ancestor whose cell id is not spanning, recorded by node id when the
		/// NodeIdDpKey provider has one and by the node itself otherwise. It then rebuilds cell ids
		/// on the new hierarchy so each group and its descendants share one cell.
		/// </summary>
		private void CollectSpanningGroups(NodeList spanningGroups, LayoutGraph graph)
		{
			IDataProvider dataProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
			PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(graph);
			if (partitionGrid != null)
			{
				GroupingSupport groupingSupport = new GroupingSupport(graph);
				INodeMap nodeMap = Maps.CreateHashedNodeMap();
				IDataProvider dataProvider2 = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					PartitionCellId partitionCellId = (PartitionCellId)dataProvider2.Get(node);
					// Spanning groups get no parent entry, which removes them from the hierarchy
					// that the second GroupingSupport sees.
					if (groupingSupport.IsGroupNode(node) && partitionCellId != null && partitionCellId.IsSpanning)
					{
						spanningGroups.Add(node);
					}
					else
					{
						Node parent = groupingSupport.GetParent(node);
						PartitionCellId parentCellId = (PartitionCellId)dataProvider2.Get(parent);
						// Climbs while the ancestor's id is spanning, and stops at the first
						// ancestor whose id is single-cell or null.
						while (parentCellId != null)
						{
							if (!parentCellId.IsSpanning)
							{
								break;
							}
							parent = groupingSupport.GetParent(parent);
							parentCellId = (PartitionCellId)dataProvider2.Get(parent);
						}
						object value = ((dataProvider == null || dataProvider.Get(parent) == null) ? parent : dataProvider.Get(parent));
						nodeMap.Set(node, value);
					}
					nodeCursor.Next();
				}
				groupingSupport.Dispose();
				graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, nodeMap);
				// The cell ids are copied into a fresh map registered under the same key, so the
				// assignments below leave the oriented map from CreateOrientedGrid untouched.
				INodeMap cellIdMap = Maps.CreateHashedNodeMap();
				graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, cellIdMap);
				// Built after the new parent map is registered, so descendants of a spanning group
				// count as descendants of its nearest non-spanning ancestor.
				GroupingSupport groupingSupport2 = new GroupingSupport(graph);
				INodeCursor copyCursor = graph.GetNodeCursor();
				while (copyCursor.Ok)
				{
					Node node3 = copyCursor.Node;
					cellIdMap.Set(node3, dataProvider2.Get(node3));
					copyCursor.Next();
				}
				// Each group takes the first single-cell id among its descendants. If only
				// spanning ids occur, it takes a single cell made from the Row and Column of the
				// first spanning id. That id is written to the group and every descendant; with
				// nested groups, the group visited last in node order writes their shared
				// descendants last.
				INodeCursor groupCursor = graph.GetNodeCursor();
				while (groupCursor.Ok)
				{
					Node group = groupCursor.Node;
					if (groupingSupport2.IsGroupNode(group))
					{
						NodeList descendants = groupingSupport2.GetDescendants(group);
						PartitionCellId groupCellId = null;
						INodeCursor descendantCursor = descendants.Nodes();
						PartitionCellId descendantCellId;
						while (descendantCursor.Ok)
						{
							Node descendant = descendantCursor.Node;
							descendantCellId = (PartitionCellId)cellIdMap.Get(descendant);
							if (descendantCellId != null)
							{
								if (!descendantCellId.IsSpanning)
								{
									groupCellId = descendantCellId;
									break;
								}
								if (groupCellId == null)
								{
									groupCellId = partitionGrid.CreateCellId(descendantCellId.Row, descendantCellId.Column);
								}
							}
							descendantCursor.Next();
						}
						if (groupCellId != null)
						{
							cellIdMap.Set(group, groupCellId);
							INodeCursor assignCursor = descendants.Nodes();
							while (assignCursor.Ok)
							{
								cellIdMap.Set(assignCursor.Node, groupCellId);
								assignCursor.Next();
							}
						}
					}
					groupCursor.Next();
				}
				groupingSupport2.Dispose();
			}
		}

		/// <summary>
		/// Returns null when no orientation layout is registered. The run then uses top-to-bottom
		/// without mirroring.
		/// </summary>
		private static OrientationLayout GetOrientationLayout(LayoutGraph graph)
		{
			IDataProvider dataProvider = graph.GetDataProvider(orientationLayoutKey);
			if (dataProvider != null)
			{
				return (OrientationLayout)dataProvider.Get(graph);
			}
			return null;
		}

		/// <summary>
		/// Builds a new grid whose axes match the orientation and copies index fixing, minimum
		/// extent, tightness and insets onto each counterpart. Top-to-bottom keeps both axes and
		/// reverses columns only when mirrored. Bottom-to-top reverses rows, and reverses columns
		/// unless mirrored. Left-to-right turns columns into rows in order, and rows into columns
		/// reversed unless mirrored. Right-to-left reverses columns into rows, and reverses rows
		/// into columns only when mirrored. It then registers the translated cell ids and the new
		/// grid as the graph's providers.
		/// </summary>
		private PartitionGrid CreateOrientedGrid(LayoutGraph graph, PartitionGrid partitionGrid)
		{
			OrientationLayout orientationLayout = GetOrientationLayout(graph);
			orientation = (sbyte)(orientationLayout == null ? LayoutOrientation.TopToBottom : orientationLayout.Orientation);
			mirrored = orientationLayout != null && orientationLayout.IsOrientationMirrored(orientationLayout.Orientation);
			rowMapping = new DescriptorMap();
			columnMapping = new DescriptorMap();
			IDataProvider dataProvider = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
			PartitionGrid orientedGrid = null;
			INodeMap nodeMap = Maps.CreateHashedNodeMap();
			if (orientation == (sbyte) LayoutOrientation.TopToBottom)
			{
				// Example: with 4 columns, mirrored, original column 0 maps to oriented column 3,
				// and its left inset becomes that column's right inset.
				int lastColumn = partitionGrid.GetColumnsInternal().Count - 1;
				orientedGrid = new PartitionGrid(partitionGrid.GetRowsInternal().Count, partitionGrid.GetColumnsInternal().Count);
				ICursor columnCursor = partitionGrid.GetColumnsInternal().Cursor();
				while (columnCursor.Ok)
				{
					ColumnDescriptor column = (ColumnDescriptor)columnCursor.Current;
					ColumnDescriptor target;
					if (mirrored)
					{
						target = orientedGrid.GetColumn(lastColumn - column.Index);
						target.RightInset = column.LeftInset;
						target.LeftInset = column.RightInset;
					}
					else
					{
						target = orientedGrid.GetColumn(column.Index);
						target.RightInset = column.RightInset;
						target.LeftInset = column.LeftInset;
					}
					target.IndexFixed = column.IndexFixed;
					target.MinimumWidth = column.MinimumWidth;
					target.Tightness = column.Tightness;
					columnMapping[column] = target;
					columnCursor.Next();
				}
				ICursor rowCursor = partitionGrid.GetRowsInternal().Cursor();
				while (rowCursor.Ok)
				{
					RowDescriptor row = (RowDescriptor)rowCursor.Current;
					RowDescriptor target = orientedGrid.GetRow(row.Index);
					target.IndexFixed = row.IndexFixed;
					target.MinimumHeight = row.MinimumHeight;
					target.TopInset = row.TopInset;
					target.BottomInset = row.BottomInset;
					target.Tightness = row.Tightness;
					rowMapping[row] = target;
					rowCursor.Next();
				}
				TranslateCellIds(graph, orientedGrid, dataProvider, nodeMap, true);
			}
			else if (orientation == (sbyte) LayoutOrientation.LeftToRight)
			{
				// Axes swap here: original column i becomes oriented row i, so the dimensions are
				// passed in the opposite order from the top-to-bottom case.
				orientedGrid = new PartitionGrid(partitionGrid.GetColumnsInternal().Count, partitionGrid.GetRowsInternal().Count);
				ICursor columnCursor = partitionGrid.GetColumnsInternal().Cursor();
				while (columnCursor.Ok)
				{
					ColumnDescriptor column = (ColumnDescriptor)columnCursor.Current;
					RowDescriptor target = orientedGrid.GetRow(column.Index);
					target.IndexFixed = column.IndexFixed;
					target.MinimumHeight = column.MinimumWidth;
					target.TopInset = column.LeftInset;
					target.BottomInset = column.RightInset;
					target.Tightness = column.Tightness;
					columnMapping[column] = target;
					columnCursor.Next();
				}
				// Unless mirrored, original row j becomes oriented column lastRow - j. With 3
				// rows, row 0 lands in column 2, and its bottom inset becomes the left inset.
				int lastRow = partitionGrid.GetRowsInternal().Count - 1;
				ICursor rowCursor = partitionGrid.GetRowsInternal().Cursor();
				while (rowCursor.Ok)
				{
					RowDescriptor row = (RowDescriptor)rowCursor.Current;
					ColumnDescriptor target = null;
					if (mirrored)
					{
						target = orientedGrid.GetColumn(row.Index);
						target.RightInset = row.BottomInset;
						target.LeftInset = row.TopInset;
					}
					else
					{
						target = orientedGrid.GetColumn(lastRow - row.Index);
						target.RightInset = row.TopInset;
						target.LeftInset = row.BottomInset;
					}
					target.IndexFixed = row.IndexFixed;
					target.MinimumWidth = row.MinimumHeight;
					target.Tightness = row.Tightness;
					rowMapping[row] = target;
					rowCursor.Next();
				}
				TranslateCellIds(graph, orientedGrid, dataProvider, nodeMap, false);
			}
			else if (orientation == (sbyte) LayoutOrientation.RightToLeft)
			{
				orientedGrid = new PartitionGrid(partitionGrid.GetColumnsInternal().Count, partitionGrid.GetRowsInternal().Count);
				int lastColumn = partitionGrid.GetColumnsInternal().Count - 1;
				ICursor columnCursor = partitionGrid.GetColumnsInternal().Cursor();
				while (columnCursor.Ok)
				{
					ColumnDescriptor column = (ColumnDescriptor)columnCursor.Current;
					RowDescriptor target = orientedGrid.GetRow(lastColumn - column.Index);
					target.IndexFixed = column.IndexFixed;
					target.MinimumHeight = column.MinimumWidth;
					target.TopInset = column.RightInset;
					target.BottomInset = column.LeftInset;
					target.Tightness = column.Tightness;
					columnMapping[column] = target;
					columnCursor.Next();
				}
				int lastRow = partitionGrid.GetRowsInternal().Count - 1;
				ICursor rowCursor = partitionGrid.GetRowsInternal().Cursor();
				while (rowCursor.Ok)
				{
					RowDescriptor row = (RowDescriptor)rowCursor.Current;
					ColumnDescriptor target;
					if (mirrored)
					{
						target = orientedGrid.GetColumn(lastRow - row.Index);
						target.RightInset = row.TopInset;
						target.LeftInset = row.BottomInset;
					}
					else
					{
						target = orientedGrid.GetColumn(row.Index);
						target.RightInset = row.BottomInset;
						target.LeftInset = row.TopInset;
					}
					target.IndexFixed = row.IndexFixed;
					target.MinimumWidth = row.MinimumHeight;
					target.Tightness = row.Tightness;
					rowMapping[row] = target;
					rowCursor.Next();
				}
				TranslateCellIds(graph, orientedGrid, dataProvider, nodeMap, false);
			}
			else if (orientation == (sbyte) LayoutOrientation.BottomToTop)
			{
				// Rows are always reversed here, and the top and bottom insets are swapped to
				// match.
				orientedGrid = new PartitionGrid(partitionGrid.GetRowsInternal().Count, partitionGrid.GetColumnsInternal().Count);
				int lastColumn = partitionGrid.GetColumnsInternal().Count - 1;
				ICursor columnCursor = partitionGrid.GetColumnsInternal().Cursor();
				while (columnCursor.Ok)
				{
					ColumnDescriptor column = (ColumnDescriptor)columnCursor.Current;
					ColumnDescriptor target = null;
					if (mirrored)
					{
						target = orientedGrid.GetColumn(column.Index);
						target.RightInset = column.RightInset;
						target.LeftInset = column.LeftInset;
					}
					else
					{
						target = orientedGrid.GetColumn(lastColumn - column.Index);
						target.RightInset = column.LeftInset;
						target.LeftInset = column.RightInset;
					}
					target.IndexFixed = column.IndexFixed;
					target.MinimumWidth = column.MinimumWidth;
					target.Tightness = column.Tightness;
					columnMapping[column] = target;
					columnCursor.Next();
				}
				int lastRow = partitionGrid.GetRowsInternal().Count - 1;
				ICursor rowCursor = partitionGrid.GetRowsInternal().Cursor();
				while (rowCursor.Ok)
				{
					RowDescriptor row = (RowDescriptor)rowCursor.Current;
					RowDescriptor target = orientedGrid.GetRow(lastRow - row.Index);
					target.IndexFixed = row.IndexFixed;
					target.MinimumHeight = row.MinimumHeight;
					target.TopInset = row.BottomInset;
					target.BottomInset = row.TopInset;
					target.Tightness = row.Tightness;
					rowMapping[row] = target;
					rowCursor.Next();
				}
				TranslateCellIds(graph, orientedGrid, dataProvider, nodeMap, true);
			}
			// Nodes without a cell id have no entry in this map.
			graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, nodeMap);
			graph.AddDataProvider(PartitionGrid.PartitionGridDpKey, DataProviders.CreateConstantDataProvider(orientedGrid));
			return orientedGrid;
		}

		/// <summary>
		/// Rewrites every node's cell id to use descriptors of the oriented grid, looking each one
		/// up through the mappings. Spanning ids are rebuilt from the full lists of their cells;
		/// single ids become one cell. keepAxes is true when rows stay rows.
		/// </summary>
		private void TranslateCellIds(LayoutGraph graph, PartitionGrid orientedGrid, IDataProvider cellIds, INodeMap newCellIds, bool keepAxes)
		{
			// With swapped axes, original column descriptors are the keys that yield oriented
			// rows, so rows are looked up in columnMapping and columns in rowMapping.
			DescriptorMap rowSource = (keepAxes ? rowMapping : columnMapping);
			DescriptorMap columnSource = (keepAxes ? columnMapping : rowMapping);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				PartitionCellId partitionCellId = (PartitionCellId)cellIds.Get(node);
				if (partitionCellId != null)
				{
					if (partitionCellId.IsSpanning)
					{
						YList columns = new YList();
						YList rows = new YList();
						foreach (PartitionCellId.Cell cell in partitionCellId.Cells)
						{
							// The row key is the cell's column when the axes are swapped, and the
							// column key below is the cell's row.
							object rowKey = ((!keepAxes) ? cell.Column : cell.Row);
							RowDescriptor row = (RowDescriptor)rowSource[rowKey];
							rows.Add(row);
							object columnKey = ((!keepAxes) ? cell.Row : cell.Column);
							ColumnDescriptor column = (ColumnDescriptor)columnSource[columnKey];
							columns.Add(column);
						}
						// rows and columns are filled in step, one entry per original cell, so the
						// two lists stay parallel.
						PartitionCellId spanCellId = orientedGrid.CreateCellSpanId(rows, columns);
						newCellIds.Set(node, spanCellId);
					}
					else
					{
						object rowKey = ((!keepAxes) ? partitionCellId.Column : partitionCellId.Row);
						RowDescriptor row = (RowDescriptor)rowSource[rowKey];
						object columnKey = ((!keepAxes) ? partitionCellId.Row : partitionCellId.Column);
						ColumnDescriptor column = (ColumnDescriptor)columnSource[columnKey];
						PartitionCellId cellId = orientedGrid.CreateCellId(row, column);
						newCellIds.Set(node, cellId);
					}
				}
				nodeCursor.Next();
			}
		}
	}
}
