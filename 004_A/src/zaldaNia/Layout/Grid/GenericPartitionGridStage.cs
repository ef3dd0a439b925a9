/*
 * Lays out a graph whose nodes are assigned to the cells of a row and column grid. Nodes are first
 * split into partitions, one per cell or one per merged connected component when multi-cell
 * components are kept together. Each partition is shown alone and laid out by the core layout
 * against its own sub-grid copy, and the widest column and tallest row sizes are recorded. Global
 * column and row positions are then computed and every partition is shifted into place. Grouping
 * data is overridden while this runs, and afterwards group bounds are recomputed, groups spanning
 * several cells are sized to their cells, and edges between partitions are routed.
 */
namespace zaldaNia.Layout.Grid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using zaldaNia.Algorithms;
    using zaldaNia.Algorithms.Geometry;
    using zaldaNia.Algorithms.Util;
    using zaldaNia.Layout;
    using zaldaNia.Layout.Grouping;
    using zaldaNia.Layout.Router;

    /// <summary>
    /// Stage that runs its core layout once per grid partition and then stitches the partitions
    /// together. With no core layout the stage does nothing, and with no partition grid on the
    /// graph it just runs the core layout once.
    /// </summary>
    public class GenericPartitionGridStage : LayoutStageBase
    {
        /// <summary>
        /// Per-edge boolean marks read only when SplitMultiCellComponents is false. A marked edge
        /// is hidden before components are computed, so it cannot join two components into one
        /// partition. It is unhidden afterwards and routed as an inter edge.
        /// </summary>
        public static readonly EdgeDpKey<bool> SplitEdgesDpKey = new EdgeDpKey<bool>(typeof(zaldaNia.Layout.Grid.GenericPartitionGridStage), "SplitEdgesDpKey");
        /// <summary>
        /// Fallback router for inter edges, used whenever InterEdgeRouter is null. Its
        /// AffectedEdgesDpKey is set to the current InterEdgesDpKey just before each use, so
        /// changing that key later still takes effect.
        /// </summary>
        private readonly StraightLineEdgeRouter straightLineEdgeRouter;
        /// <summary>
        /// When set, this algorithm replaces the straight-line router. It runs after the inter-edge
        /// marks have been registered under InterEdgesDpKey.
        /// </summary>
        private ILayoutAlgorithm interEdgeRouter;
        /// <summary>
        /// Key under which the inter-edge marks are published while edges are routed. It defaults
        /// to LayoutKeys.AffectedEdgesDpKey, and the setter rejects null.
        /// </summary>
        private object interEdgesDpKey;
        /// <summary>
        /// True gives one partition per cell, with groups that span cells taken out of the core
        /// layout. False gives one partition per connected component, and components are merged
        /// while their row or column ranges overlap.
        /// </summary>
        private bool splitMultiCellComponents = true;
        /// <summary>
        /// Only read in AdjustSingleCellGrid, where it decides whether labels count toward the
        /// bounding box of a single-cell partition.
        /// </summary>
        private bool considerLabels = true;

        public GenericPartitionGridStage(ILayoutAlgorithm coreLayouter = null) : base(coreLayouter)
        {
            this.interEdgesDpKey = LayoutKeys.AffectedEdgesDpKey;
            // The router is built without a core layout. With RouteAffectedEdges scope it routes
            // only the edges marked under its affected-edges key.
            this.straightLineEdgeRouter = new StraightLineEdgeRouter(null);
            this.straightLineEdgeRouter.Scope = zaldaNia.Layout.Router.Scope.RouteAffectedEdges;
        }

        public override void ApplyLayout(LayoutGraph graph)
        {
            if (this.CoreLayout == null)
            {
                return;
            }
            // The partition grid must be fetched before any provider is replaced, because
            // CreatePartitionGridView later swaps the grid provider for each partition.
            PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(graph);
            if (partitionGrid == null)
            {
                this.ApplyLayoutCore(graph);
            }
            else
            {
                // This is the original cell-id provider. It is held here because each partition
                // view removes or replaces the registered one, and it is registered again at the
                // end.
                IDataProvider dataProvider = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
                EdgeList splitEdges = new EdgeList();
                if (!this.splitMultiCellComponents)
                {
                    // Without this provider no edges are split, and every edge counts when
                    // components are computed.
                    IDataProvider splitEdgesProvider = graph.GetDataProvider(SplitEdgesDpKey);
                    if (splitEdgesProvider != null)
                    {
                        IEdgeCursor cursor = graph.GetEdgeCursor();
                        while (cursor.Ok)
                        {
                            Edge dataHolder = cursor.Edge;
                            if (splitEdgesProvider.GetBool(dataHolder))
                            {
                                // Hidden split edges also stay out of each partition's core layout
                                // until inter-edge routing.
                                graph.Hide(dataHolder);
                                splitEdges.Add(dataHolder);
                            }
                            cursor.Next();
                        }
                    }
                }
                // The original parent-id provider is saved before GetFakeGroupNodes and
                // GetEnclosedComponents register wrappers over it, so it can be restored before
                // the group pass below.
                IDataProvider parentMap = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
                // Group nodes whose own cell id spans several cells. They are hidden for the whole
                // partition phase, and their children report the nearest non-spanning ancestor as
                // parent.
                NodeList fakeGroupNodes = GetFakeGroupNodes(graph, dataProvider);
                HashSet fakeGroups = new HashSet(fakeGroupNodes);
                // Two hiders are used because enclosed components must reappear before the
                // group-bounds pass, while fake groups stay hidden until after it.
                LayoutGraphHider hider = new LayoutGraphHider(graph);
                hider.Hide(fakeGroupNodes);
                LayoutGraphHider componentHider = new LayoutGraphHider(graph);
                NodeList enclosedComponents = null;
                if (this.SplitMultiCellComponents)
                {
                    enclosedComponents = GetEnclosedComponents(graph, dataProvider);
                    // Enclosed groups join the set, so they get minimum-size bounds and their
                    // edges count as inter edges.
                    fakeGroups.AddAll(enclosedComponents);
                    componentHider.Hide(enclosedComponents);
                }
                IDataProvider gridProvider = graph.GetDataProvider(PartitionGrid.PartitionGridDpKey);
                // Maps every visible node to its partition representative. GraphPartitionManager
                // shows one partition at a time from it, and SplitEdgeDataProvider compares
                // endpoints through it. It is disposed near the end.
                INodeMap nodeMap = graph.CreateNodeMap();
                object[] nodesOfPartition = this.GetNodesOfPartition(graph, partitionGrid, nodeMap);
                GraphPartitionManager manager = new GraphPartitionManager(graph, nodeMap);
                double[] columnWidths = new double[partitionGrid.GetColumnsInternal().Count];
                // A value of -1 means no partition measured that column. ComputeColumnPositions
                // then falls back to the column's minimum width.
                ArrayUtilities.FillDoubles(columnWidths, -1.0);
                double[] rowHeights = new double[partitionGrid.GetRowsInternal().Count];
                ArrayUtilities.FillDoubles(rowHeights, -1.0);
                PartitionGridView[] partitionGrids = new PartitionGridView[nodesOfPartition.Length];
                // First pass: each partition is laid out in isolation. All measured sizes must be
                // collected before any global position can be computed, so moving nodes waits for
                // the second loop.
                for (int i = 0; i < nodesOfPartition.Length; i++)
                {
                    object partition = nodesOfPartition[i];
                    manager.DisplayPartition(partition);
                    // The view replaces the grid providers, so the core layout sees only this
                    // partition's sub-grid with indices starting at zero.
                    PartitionGridView gridView = this.CreatePartitionGridView(graph, dataProvider, partitionGrid);
                    partitionGrids[i] = gridView;
                    this.ApplyLayoutCore(graph);
                    // A single-cell view has its grid providers removed, so the cell's size and
                    // position come from the bounding box of the laid-out nodes instead.
                    if (partitionGrids[i].IsSingleCell())
                    {
                        this.AdjustSingleCellGrid(graph, gridView);
                    }
                    // Sizes are folded back onto original indices, keeping the largest over all
                    // partitions that use the same column or row.
                    UpdateColumnWidths(columnWidths, gridView);
                    UpdateRowHeights(rowHeights, gridView);
                }
                // Both calls also sort the grid's descriptor lists by index in place.
                ComputeColumnPositions(partitionGrid, columnWidths);
                ComputeRowPositions(partitionGrid, rowHeights);
                // Second pass: each partition is shifted so that its view origin lands on the
                // global position of the first original column and row it covers.
                for (int j = 0; j < nodesOfPartition.Length; j++)
                {
                    object partition = nodesOfPartition[j];
                    manager.DisplayPartition(partition);
                    PartitionGridView gridView = partitionGrids[j];
                    // For example, a view origin of (40, 10) and a target of (200, 0) move every
                    // node of the partition by (160, -10).
                    YPoint location = gridView.Origin();
                    YPoint targetOrigin = GetTargetOrigin(gridView);
                    // Only the current partition's nodes are visible here, so the node cursor
                    // moves just that partition.
                    LayoutGraphUtilities.MoveSubgraph(graph, graph.GetNodeCursor(), targetOrigin.X - location.X, targetOrigin.Y - location.Y);
                }
                // Partitions are shown again before the enclosed components, which were hidden by
                // the second hider.
                manager.UnhideAll();
                componentHider.UnhideAll();
                // The parent-id wrappers installed for partitioning must go before the group pass,
                // so that real parent links decide group membership.
                if (parentMap != null)
                {
                    graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, parentMap);
                }
                else
                {
                    graph.RemoveDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
                }
                // RecursiveGroupLayout runs with NullLayout as its core. The calculator gives
                // bounds fitted to the children only to groups in fakeGroups; every other group
                // keeps its current bounding box. Fake group nodes are still hidden at this point.
                new RecursiveGroupLayout(RecursiveGroupLayout.NullLayout) { 
                    GroupBoundsCalculator = new ContainedGroupBoundsCalculator(fakeGroups)
                }.ApplyLayout(graph);
                hider.UnhideAll();
                // Once unhidden, each fake group gets exactly the union of the cells its id spans,
                // using the computed column and row positions.
                INodeCursor fakeGroupCursor = fakeGroupNodes.Nodes();
                while (fakeGroupCursor.Ok)
                {
                    Node node = fakeGroupCursor.Node;
                    // The original provider is used, because the per-partition maps have already
                    // been replaced.
                    YRectangle rectangle = GetCellBounds((PartitionCellId) dataProvider.Get(node));
                    graph.SetSize(node, rectangle);
                    graph.SetLocation(node, rectangle.Location);
                    fakeGroupCursor.Next();
                }
                if (this.splitMultiCellComponents)
                {
                    // Marks edges whose endpoints have different representatives, or that touch a
                    // fake group or an enclosed component.
                    IDataProvider interEdges = new SplitEdgeDataProvider(nodeMap, fakeGroups);
                    this.RouteInterEdges(graph, interEdges);
                }
                else if (!splitEdges.IsEmpty())
                {
                    IEdgeMap edgeMap = Maps.CreateHashedEdgeMap();
                    IEdgeCursor edges = splitEdges.Edges();
                    while (edges.Ok)
                    {
                        Edge edge = edges.Edge;
                        graph.Unhide(edge);
                        edgeMap.SetBool(edge, true);
                        edges.Next();
                    }
                    this.RouteInterEdges(graph, edgeMap);
                }
                graph.DisposeNodeMap(nodeMap);
                // Both grid providers were removed or replaced per partition, so the originals are
                // registered again.
                graph.AddDataProvider(PartitionGrid.PartitionGridDpKey, gridProvider);
                graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, dataProvider);
            }
        }

        /// <summary>
        /// Publishes the inter-edge marks under InterEdgesDpKey, runs the router, and leaves the
        /// graph's providers as they were. A writable provider that is already registered is
        /// overwritten for every edge and stays registered. Otherwise the marks are added for the
        /// run only and removed afterwards.
        /// </summary>
        private void RouteInterEdges(LayoutGraph graph, IDataProvider interEdges)
        {
            bool hasAcceptor;
            if (hasAcceptor = graph.GetDataProvider(this.interEdgesDpKey) is IDataAcceptor)
            {
                IDataAcceptor acceptor = (IDataAcceptor) graph.GetDataProvider(this.interEdgesDpKey);
                IEdgeCursor edgeCursor = graph.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    Edge edge = edgeCursor.Edge;
                    acceptor.SetBool(edge, interEdges.GetBool(edge));
                    edgeCursor.Next();
                }
            }
            else
            {
                graph.AddDataProvider(this.interEdgesDpKey, interEdges);
            }
            // The straight-line router is pointed at the current key on each call, because the key
            // can change between layouts.
            if (this.interEdgeRouter == null)
            {
                this.straightLineEdgeRouter.AffectedEdgesDpKey = this.interEdgesDpKey;
                this.straightLineEdgeRouter.ApplyLayout(graph);
            }
            else
            {
                this.interEdgeRouter.ApplyLayout(graph);
            }
            if (!hasAcceptor)
            {
                graph.RemoveDataProvider(this.interEdgesDpKey);
            }
        }

        /// <summary>
        /// Finds group nodes whose direct children lie in different cells, together with every
        /// ancestor of such a group. These are returned for hiding, and a parent-id wrapper is
        /// registered that makes their children top-level. A graph without grouping yields an empty
        /// list and registers nothing.
        /// </summary>
        private static NodeList GetEnclosedComponents(LayoutGraph graph, IDataProvider cellIdProvider)
        {
            NodeList list = new NodeList();
            if (!GroupingSupport.IsGrouped(graph))
            {
                return list;
            }
            GroupingSupport support = new GroupingSupport(graph);
            NodeList groupNodes = new NodeList();
            // Walks the hierarchy from the root and collects every group node. A node is only
            // expanded after it is popped, so each parent is appended before its children.
            NodeList pending = new NodeList(support.GetChildren(support.Root));
            while (!pending.IsEmpty())
            {
                Node node = pending.PopNode();
                if (support.IsGroupNode(node))
                {
                    groupNodes.Add(node);
                    pending.AddAll(support.GetChildren(node));
                }
            }
            // After reversing, each group comes before its ancestors. A spanning inner group
            // therefore claims all its ancestors before they are tested themselves.
            groupNodes.Reverse();
            IDataProvider nodeIdProvider = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey);
            HashSet handled = new HashSet();
            HashSet removedIds = new HashSet();
            INodeCursor cursor = groupNodes.Nodes();
            while (cursor.Ok)
            {
                Node groupNode = cursor.Node;
                if (!handled.Contains(groupNode))
                {
                    // The group's own id, if any, is the reference for its children. Otherwise the
                    // first child with an id becomes the reference. Children without ids are
                    // skipped.
                    PartitionCellId id = (PartitionCellId) cellIdProvider.Get(groupNode);
                    bool spansMultipleCells = false;
                    INodeCursor childCursor = support.GetChildren(groupNode).Nodes();
                    while (childCursor.Ok)
                    {
                        Node child = childCursor.Node;
                        PartitionCellId childId = (PartitionCellId) cellIdProvider.Get(child);
                        if (childId != null)
                        {
                            if (id == null)
                            {
                                id = childId;
                            }
                            else if (!id.Equals(childId))
                            {
                                // For example, a group with children in cells (0,0) and (0,1)
                                // spans cells. Its parent group is then listed too, even if all of
                                // that parent's own children share one cell.
                                spansMultipleCells = true;
                                break;
                            }
                        }
                        childCursor.Next();
                    }
                    if (spansMultipleCells)
                    {
                        list.Add(groupNode);
                        handled.TryAdd(groupNode);
                        removedIds.TryAdd(GetNodeId(groupNode, nodeIdProvider));
                        for (Node parent = support.GetParent(groupNode); parent != null; parent = support.GetParent(parent))
                        {
                            list.Add(parent);
                            handled.TryAdd(parent);
                            removedIds.TryAdd(GetNodeId(parent, nodeIdProvider));
                        }
                    }
                }
                cursor.Next();
            }
            support.Dispose();
            IDataProvider parentIdProvider = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
            // Wraps whatever parent provider is current, which may already be the one from
            // GetFakeGroupNodes. Children whose parent id is in removedIds report no parent.
            graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, new UngroupedParentProvider(parentIdProvider, removedIds));
            return list;
        }

        /// <summary>
        /// Falls back to the node object itself when there is no id provider or no id.
        /// GetComponentPartitions keys its lookup the same way, so both sides match.
        /// </summary>
        private static object GetNodeId(Node node, IDataProvider nodeIdProvider)
        {
            if ((node != null) && ((nodeIdProvider != null) && (nodeIdProvider.Get(node) != null)))
            {
                return nodeIdProvider.Get(node);
            }
            return node;
        }

        /// <summary>
        /// Collects group nodes whose own cell id spans several cells. For every other node whose
        /// parent chain starts with such groups, it records a parent override to the first
        /// non-spanning ancestor. Grouped graphs get a wrapping parent provider; others get an
        /// empty list and no change.
        /// </summary>
        private static NodeList GetFakeGroupNodes(LayoutGraph graph, IDataProvider cellIdProvider)
        {
            NodeList list = new NodeList();
            if (!GroupingSupport.IsGrouped(graph))
            {
                return list;
            }
            IDataProvider parentIdProvider = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
            IDataProvider nodeIdProvider = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey);
            INodeMap parentOverrides = Maps.CreateHashedNodeMap();
            GroupingSupport support = new GroupingSupport(graph);
            INodeCursor cursor = graph.GetNodeCursor();
            while (cursor.Ok)
            {
                Node node = cursor.Node;
                PartitionCellId id = (PartitionCellId) cellIdProvider.Get(node);
                // A spanning non-group node is not collected. It goes down the parent-override
                // path instead.
                if (support.IsGroupNode(node) && (id != null) && id.IsSpanning)
                {
                    list.Add(node);
                }
                else
                {
                    Node parent = support.GetParent(node);
                    PartitionCellId parentId = (parent == null) ? null : ((PartitionCellId) cellIdProvider.Get(parent));
                    bool skippedSpanningParent = false;
                    // For example, a node inside spanning group G1, which sits inside non-spanning
                    // G2, climbs past G1 and is overridden to G2's id. If G1 is top-level, the
                    // climb ends at null.
                    while ((parentId != null) && parentId.IsSpanning)
                    {
                        parent = support.GetParent(parent);
                        parentId = (parent == null) ? null : ((PartitionCellId) cellIdProvider.Get(parent));
                        skippedSpanningParent = true;
                    }
                    if (skippedSpanningParent)
                    {
                        // A top-level override is stored as a marker, so ParentNodeDataProvider
                        // can tell it apart from a missing override.
                        parentOverrides.Set(node, (parent == null) ? ParentNodeDataProvider.TopLevelParent : GetNodeId(parent, nodeIdProvider));
                    }
                }
                cursor.Next();
            }
            support.Dispose();
            // Nodes without an override fall through to the original parent provider.
            graph.AddDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey, new ParentNodeDataProvider(parentOverrides, parentIdProvider));
            return list;
        }

        /// <summary>
        /// Unions the computed extents of every cell in the id, so computed positions must already
        /// be set. For example, columns at 0 (width 100) and 100 (width 50) in a row at 0 (height
        /// 80) give the rectangle (0, 0, 150, 80).
        /// </summary>
        private static YRectangle GetCellBounds(PartitionCellId cellId)
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            IObjectEnumerator iterator = EnumeratorFactory.FromEnumerable(cellId.Cells);
            while (iterator.HasNext())
            {
                PartitionCellId.Cell cell = (PartitionCellId.Cell) iterator.Next();
                ColumnDescriptor column = cell.Column;
                minX = Math.Min(minX, column.ComputedPosition);
                maxX = Math.Max(maxX, column.ComputedPosition + column.ComputedWidth);
                RowDescriptor row = cell.Row;
                minY = Math.Min(minY, row.ComputedPosition);
                maxY = Math.Max(maxY, row.ComputedPosition + row.ComputedHeight);
            }
            return new YRectangle(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Sizes the single column and row of a one-cell view around the laid-out nodes, adding the
        /// insets and respecting the minimums. For example, a box at x 20 with width 100, insets 5
        /// and 5, and minimum 50 gives width 110 at position 15.
        /// </summary>
        private void AdjustSingleCellGrid(LayoutGraph graph, PartitionGridView gridView)
        {
            Rectangle2D boundingBox = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor(), this.ConsiderLabels, this.ConsiderLabels, true);
            ColumnDescriptor column = gridView.GetColumn(0);
            double width = (boundingBox.Width + column.LeftInset) + column.RightInset;
            column.ComputedWidth = Math.Max(width, column.MinimumWidth);
            column.ComputedPosition = boundingBox.X - column.LeftInset;
            RowDescriptor row = gridView.GetRow(0);
            double height = (boundingBox.Height + row.TopInset) + row.BottomInset;
            row.ComputedHeight = Math.Max(height, row.MinimumHeight);
            row.ComputedPosition = boundingBox.Y - row.TopInset;
        }

        /// <summary>
        /// Reads the original descriptors behind the view's first column and row. Their computed
        /// positions only hold global values after ComputeColumnPositions and ComputeRowPositions.
        /// </summary>
        private static YPoint GetTargetOrigin(PartitionGridView gridView)
        {
            ColumnDescriptor column = gridView.GetColumn(0);
            RowDescriptor row = gridView.GetRow(0);
            return new YPoint(gridView.UnmapColumn(column).ComputedPosition, gridView.UnmapRow(row).ComputedPosition);
        }

        /// <summary>
        /// Sorts the columns by index and places them from left to right starting at 0, each at the
        /// running sum of the widths before it. For example, widths [120, -1, 80] with minimum 30
        /// give positions 0, 120 and 150 and widths 120, 30 and 80.
        /// </summary>
        private static void ComputeColumnPositions(PartitionGrid partitionGrid, double[] widths)
        {
            YList columnsInternal = partitionGrid.GetColumnsInternal();
            columnsInternal.Sort(new ColumnIndexComparer());
            double position = 0.0;
            ICursor iteratorPosition = columnsInternal.Cursor();
            while (iteratorPosition.Ok)
            {
                ColumnDescriptor current = (ColumnDescriptor) iteratorPosition.Current;
                current.ComputedPosition = position;
                double measured = widths[current.Index];
                double width = (measured < 0.0) ? current.MinimumWidth : measured;
                current.ComputedWidth = width;
                position += width;
                iteratorPosition.Next();
            }
        }

        /// <summary>
        /// Same as ComputeColumnPositions, for rows stacked from top to bottom. An unmeasured
        /// height of -1 becomes the row's minimum height.
        /// </summary>
        private static void ComputeRowPositions(PartitionGrid partitionGrid, double[] heights)
        {
            YList rowsInternal = partitionGrid.GetRowsInternal();
            rowsInternal.Sort(new RowIndexComparer());
            double position = 0.0;
            ICursor iteratorPosition = rowsInternal.Cursor();
            while (iteratorPosition.Ok)
            {
                RowDescriptor current = (RowDescriptor) iteratorPosition.Current;
                current.ComputedPosition = position;
                double measured = heights[current.Index];
                double height = (measured < 0.0) ? current.MinimumHeight : measured;
                current.ComputedHeight = height;
                position += height;
                iteratorPosition.Next();
            }
        }

        /// <summary>
        /// Folds each view column's computed width onto its original index as a running maximum.
        /// For example, two partitions sharing original column 2 with widths 90 and 140 leave 140.
        /// </summary>
        private static void UpdateColumnWidths(double[] widths, PartitionGridView gridView)
        {
            ICursor iteratorPosition = gridView.GetColumnsInternal().Cursor();
            while (iteratorPosition.Ok)
            {
                ColumnDescriptor current = (ColumnDescriptor) iteratorPosition.Current;
                ColumnDescriptor original = gridView.UnmapColumn(current);
                widths[original.Index] = Math.Max(widths[original.Index], current.ComputedWidth);
                iteratorPosition.Next();
            }
        }

        /// <summary>
        /// Running maximum of row heights by original row index, mirroring UpdateColumnWidths.
        /// </summary>
        private static void UpdateRowHeights(double[] heights, PartitionGridView gridView)
        {
            ICursor iteratorPosition = gridView.GetRowsInternal().Cursor();
            while (iteratorPosition.Ok)
            {
                RowDescriptor current = (RowDescriptor) iteratorPosition.Current;
                RowDescriptor original = gridView.UnmapRow(current);
                heights[original.Index] = Math.Max(heights[original.Index], current.ComputedHeight);
                iteratorPosition.Next();
            }
        }

        /// <summary>
        /// Builds the sub-grid for the nodes currently visible, which is one partition, covering
        /// only the rows and columns their ids reach. For a single cell it removes both grid
        /// providers. Otherwise every node's cell id is rebuilt against the view's descriptors, and
        /// the view is registered as the grid.
        /// </summary>
        private PartitionGridView CreatePartitionGridView(LayoutGraph graph, IDataProvider cellIdProvider, PartitionGrid partitionGrid)
        {
            CellSpanRange range = new CellSpanRange(graph.GetNodeCursor(), cellIdProvider);
            PartitionGridView gridView = new PartitionGridView(partitionGrid, range);
            if (gridView.IsSingleCell())
            {
                graph.RemoveDataProvider(PartitionGrid.PartitionGridDpKey);
                graph.RemoveDataProvider(PartitionGrid.PartitionCellIdDpKey);
            }
            else
            {
                // Nodes without a cell id get no entry in this map.
                INodeMap nodeMap = Maps.CreateHashedNodeMap();
                INodeCursor cursor = graph.GetNodeCursor();
                while (cursor.Ok)
                {
                    Node node = cursor.Node;
                    PartitionCellId id = (PartitionCellId) cellIdProvider.Get(node);
                    if (id != null)
                    {
                        // A spanning id is rebuilt from the mapped rows and columns of all its
                        // cells. Every cell lies inside the range, because the range was computed
                        // from these same nodes.
                        if (id.IsSpanning)
                        {
                            YList rows = new YList();
                            YList columns = new YList();
                            IObjectEnumerator iterator = EnumeratorFactory.FromEnumerable(id.Cells);
                            while (iterator.HasNext())
                            {
                                PartitionCellId.Cell cell = (PartitionCellId.Cell) iterator.Next();
                                rows.Add(gridView.MapRow(cell.Row));
                                columns.Add(gridView.MapColumn(cell.Column));
                            }
                            nodeMap.Set(node, new PartitionCellId(rows, columns));
                        }
                        else
                        {
                            RowDescriptor row = gridView.MapRow(id.Row);
                            ColumnDescriptor column = gridView.MapColumn(id.Column);
                            nodeMap.Set(node, new PartitionCellId(row, column));
                        }
                    }
                    cursor.Next();
                }
                graph.AddDataProvider(PartitionGrid.PartitionGridDpKey, DataProviders.CreateConstantDataProvider(gridView));
                graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, nodeMap);
            }
            return gridView;
        }

        /// <summary>
        /// Copies only the row's settings. Index and computed values stay those of the view's own
        /// descriptor, so view indices keep starting at zero.
        /// </summary>
        internal static void CopyRowDescriptor(RowDescriptor target, RowDescriptor source)
        {
            target.OriginalHeight = source.OriginalHeight;
            target.OriginalPosition = source.OriginalPosition;
            target.MinimumHeight = source.MinimumHeight;
            target.BottomInset = source.BottomInset;
            target.TopInset = source.TopInset;
            target.IndexFixed = source.IndexFixed;
            target.Tightness = source.Tightness;
        }

        /// <summary>
        /// Column counterpart of CopyRowDescriptor, with the same fields left alone.
        /// </summary>
        internal static void CopyColumnDescriptor(ColumnDescriptor target, ColumnDescriptor source)
        {
            target.OriginalWidth = source.OriginalWidth;
            target.OriginalPosition = source.OriginalPosition;
            target.MinimumWidth = source.MinimumWidth;
            target.RightInset = source.RightInset;
            target.LeftInset = source.LeftInset;
            target.IndexFixed = source.IndexFixed;
            target.Tightness = source.Tightness;
        }

        /// <summary>
        /// Builds one partition per connected component and writes each node's representative into
        /// partitionMap. In grouped graphs, temporary edges from each node to its parent make a
        /// group and its content one component. These edges are removed right after connectivity is
        /// computed. Components whose row or column ranges overlap are merged, and the first node
        /// of each unit represents it.
        /// </summary>
        private static object[] GetComponentPartitions(LayoutGraph graph, PartitionGrid partitionGrid, INodeMap partitionMap)
        {
            EdgeList auxiliaryEdges = new EdgeList();
            if (GroupingSupport.IsGrouped(graph))
            {
                IDataProvider nodeIdMap = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.NodeIdDpKey);
                IDataProvider parentIdProvider = graph.GetDataProvider(zaldaNia.Layout.Grouping.GroupingKeys.ParentNodeIdDpKey);
                ObjectDictionary nodesById = new ObjectDictionary();
                INodeCursor cursor = graph.GetNodeCursor();
                while (cursor.Ok)
                {
                    // Ids come from GetNodeId, so nodes without an id are keyed by themselves,
                    // matching how parent ids are looked up below.
                    nodesById[GetNodeId(cursor.Node, nodeIdMap)] = cursor.Node;
                    cursor.Next();
                }
                INodeCursor parentCursor = graph.GetNodeCursor();
                while (parentCursor.Ok)
                {
                    Node source = parentCursor.Node;
                    object key = parentIdProvider.Get(source);
                    Node target = (key == null) ? null : ((Node) nodesById[key]);
                    if (target != null)
                    {
                        // Nodes whose parent id matches no visible node, such as a hidden fake
                        // group, get no auxiliary edge.
                        auxiliaryEdges.Push(graph.CreateEdge(source, target));
                    }
                    parentCursor.Next();
                }
            }
            NodeList[] components = GraphConnectivity.ConnectedComponents(graph);
            IEdgeCursor edges = auxiliaryEdges.Edges();
            while (edges.Ok)
            {
                graph.RemoveEdge(edges.Edge);
                edges.Next();
            }
            IList<object> units = GetConnectedComponents(components, partitionGrid, graph);
            object[] representatives = new object[units.Count];
            int index = 0;
            IObjectEnumerator iterator = EnumeratorFactory.FromCollection(units);
            while (iterator.HasNext())
            {
                PartitionUnit unit = (PartitionUnit) iterator.Next();
                object representative = unit.Representative();
                representatives[index++] = representative;
                INodeCursor unitCursor = unit.Nodes().Nodes();
                while (unitCursor.Ok)
                {
                    partitionMap.Set(unitCursor.Node, representative);
                    unitCursor.Next();
                }
            }
            return representatives;
        }

        /// <summary>
        /// Wraps each component in a unit and merges units until no two of them share a row or a
        /// column index. A single component is returned as is. The helper graph has one node per
        /// column and one per row, indexed by their Index.
        /// </summary>
        private static IList<object> GetConnectedComponents(NodeList[] components, PartitionGrid partitionGrid, LayoutGraph graph)
        {
            IList<object> units = new ObjectArrayList();
            if (components.Length == 1)
            {
                units.Add(new PartitionUnit(components[0]));
                return units;
            }
            for (int i = 0; i < components.Length; i++)
            {
                units.Add(new PartitionUnit(components[i]));
            }
            Graph helperGraph = new Graph();
            Node[] columnNodes = new Node[partitionGrid.GetColumnsInternal().Count];
            ICursor iteratorPosition = partitionGrid.GetColumnsInternal().Cursor();
            while (iteratorPosition.Ok)
            {
                ColumnDescriptor current = (ColumnDescriptor) iteratorPosition.Current;
                columnNodes[current.Index] = helperGraph.CreateNode();
                iteratorPosition.Next();
            }
            Node[] rowNodes = new Node[partitionGrid.GetRowsInternal().Count];
            ICursor cursor = partitionGrid.GetRowsInternal().Cursor();
            while (cursor.Ok)
            {
                RowDescriptor current = (RowDescriptor) cursor.Current;
                rowNodes[current.Index] = helperGraph.CreateNode();
                cursor.Next();
            }
            IDataProvider cellIdMapper = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
            // Merging repeats because a merged unit covers the full range between its minimum and
            // maximum. For example, units at rows 0-1 and 3-4 merged through a shared column now
            // cover row 2, which can touch a third unit.
            bool merged = true;
            while (merged)
            {
                merged = MergeOverlappingUnits(units, cellIdMapper, helperGraph, rowNodes, columnNodes);
            }
            return units;
        }

        /// <summary>
        /// Connects a fresh node for each unit to every row and column node inside its range, then
        /// merges units that fall in the same connected component of the helper graph. It replaces
        /// the contents of units and returns whether any merge happened.
        /// </summary>
        private static bool MergeOverlappingUnits(IList<object> units, IDataProvider cellIdProvider, Graph helperGraph, Node[] rowNodes, Node[] columnNodes)
        {
            if (units.Count == 1)
            {
                return false;
            }
            // Only edges are cleared. Unit nodes from earlier rounds remain, but they have no
            // entry in this round's map and are skipped below.
            while (helperGraph.EdgeCount > 0)
            {
                helperGraph.RemoveEdge(helperGraph.FirstEdge);
            }
            Node[] unitNodes = new Node[units.Count];
            INodeMap map = helperGraph.CreateNodeMap();
            int index = 0;
            IObjectEnumerator iterator = EnumeratorFactory.FromCollection(units);
            while (iterator.HasNext())
            {
                PartitionUnit current = (PartitionUnit) iterator.Next();
                unitNodes[index] = helperGraph.CreateNode();
                map.Set(unitNodes[index], current);
                // A unit whose nodes have no cell ids gets the range 0..0 and so touches row 0 and
                // column 0.
                CellSpanRange range = new CellSpanRange(current, cellIdProvider);
                int minRow = range.MinRow();
                int maxRow = range.MaxRow();
                for (int i = minRow; i <= maxRow; i++)
                {
                    helperGraph.CreateEdge(unitNodes[index], rowNodes[i]);
                }
                int minColumn = range.MinColumn();
                int maxColumn = range.MaxColumn();
                for (int j = minColumn; j <= maxColumn; j++)
                {
                    helperGraph.CreateEdge(unitNodes[index], columnNodes[j]);
                }
                index++;
            }
            bool merged = false;
            units.Clear();
            NodeList[] components = GraphConnectivity.ConnectedComponents(helperGraph);
            for (int k = 0; k < components.Length; k++)
            {
                PartitionUnit target = null;
                INodeCursor cursor = components[k].Nodes();
                while (cursor.Ok)
                {
                    // Row nodes, column nodes and earlier unit nodes have no map entry, which is
                    // why null is skipped here.
                    PartitionUnit unit = (PartitionUnit) map.Get(cursor.Node);
                    if (unit != null)
                    {
                        if (target == null)
                        {
                            target = unit;
                            units.Add(target);
                        }
                        else
                        {
                            target.MergeNodes(unit.Nodes());
                            merged = true;
                        }
                    }
                    cursor.Next();
                }
            }
            helperGraph.DisposeNodeMap(map);
            return merged;
        }

        /// <summary>
        /// Picks per-cell partitions or per-component partitions according to
        /// SplitMultiCellComponents. Both fill partitionMap and return one representative per
        /// partition.
        /// </summary>
        private object[] GetNodesOfPartition(LayoutGraph graph, PartitionGrid partitionGrid, INodeMap partitionMap)
        {
            if (this.splitMultiCellComponents)
            {
                return GetCellPartitions(graph, partitionGrid, partitionMap);
            }
            return GetComponentPartitions(graph, partitionGrid, partitionMap);
        }

        /// <summary>
        /// Groups the visible nodes by cell id, and the first node seen for each id becomes the
        /// representative. Nodes without an id are assigned one by FindCellId. Nodes whose ids are
        /// equal as dictionary keys share a partition.
        /// </summary>
        private static object[] GetCellPartitions(LayoutGraph graph, PartitionGrid partitionGrid, INodeMap partitionMap)
        {
            YList list = new YList();
            ObjectDictionary representatives = new ObjectDictionary();
            IDataProvider provider = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
            GroupingSupport support = new GroupingSupport(graph);
            INodeCursor cursor = graph.GetNodeCursor();
            while (cursor.Ok)
            {
                Node node = cursor.Node;
                PartitionCellId cellId = (PartitionCellId) provider.Get(node);
                if (cellId == null)
                {
                    cellId = FindCellId(node, provider, support, partitionGrid);
                }
                object representative = representatives[cellId];
                if (representative == null)
                {
                    representative = node;
                    representatives[cellId] = representative;
                    list.Add(representative);
                }
                partitionMap.Set(node, representative);
                cursor.Next();
            }
            support.Dispose();
            return list.ToArray();
        }

        /// <summary>
        /// Turns a spanning id into a single-cell id built from its Row and Column, so that an
        /// inferred cell never spans.
        /// </summary>
        private static PartitionCellId ToSingleCell(PartitionCellId cellId)
        {
            if (!cellId.IsSpanning)
            {
                return cellId;
            }
            return new PartitionCellId(cellId.Row, cellId.Column);
        }

        /// <summary>
        /// Infers a cell for a node that has none. A neighbor inside the node's group wins at once.
        /// Otherwise the first descendant of that group with an id is used, then the first child
        /// with an id of each ancestor, going upward. Then comes the last outside neighbor with an
        /// id, and finally the cell at row 0, column 0.
        /// </summary>
        private static PartitionCellId FindCellId(Node node, IDataProvider cellIdProvider, GroupingSupport support, PartitionGrid partitionGrid)
        {
            // The node itself is the search scope when it is a group. Otherwise its parent is, so
            // siblings count as descendants.
            Node item = support.IsGroupNode(node) ? node : support.GetParent(node);
            NodeList collection = (item == null) ? new NodeList() : support.GetDescendants(item);
            HashSet descendants = new HashSet(collection);
            PartitionCellId id = null;
            INodeCursor cursor = node.GetNeighborCursor();
            while (cursor.Ok)
            {
                Node neighbor = cursor.Node;
                PartitionCellId neighborId = (PartitionCellId) cellIdProvider.Get(neighbor);
                if (neighborId != null)
                {
                    // This is overwritten by each later neighbor with an id, so the last such
                    // neighbor is kept as the fallback.
                    id = ToSingleCell(neighborId);
                    if (descendants.Contains(neighbor))
                    {
                        return id;
                    }
                }
                cursor.Next();
            }
            if (item != null)
            {
                INodeCursor descendantCursor = collection.Nodes();
                while (descendantCursor.Ok)
                {
                    Node descendant = descendantCursor.Node;
                    PartitionCellId descendantId = (PartitionCellId) cellIdProvider.Get(descendant);
                    if (descendantId != null)
                    {
                        return ToSingleCell(descendantId);
                    }
                    descendantCursor.Next();
                }
                for (Node ancestor = support.GetParent(item); ancestor != null; ancestor = support.GetParent(ancestor))
                {
                    INodeCursor childCursor = support.GetChildren(ancestor).Nodes();
                    while (childCursor.Ok)
                    {
                        Node child = childCursor.Node;
                        PartitionCellId childId = (PartitionCellId) cellIdProvider.Get(child);
                        if (childId != null)
                        {
                            return ToSingleCell(childId);
                        }
                        childCursor.Next();
                    }
                }
            }
            if (id != null)
            {
                return id;
            }
            return new PartitionCellId(partitionGrid.GetRow(0), partitionGrid.GetColumn(0));
        }

        public virtual bool ConsiderLabels
        {
            get
            {
                return this.considerLabels;
            }
            set
            {
                this.considerLabels = value;
            }
        }

        public virtual ILayoutAlgorithm InterEdgeRouter
        {
            get
            {
                return this.interEdgeRouter;
            }
            set
            {
                this.interEdgeRouter = value;
            }
        }

        /// <summary>
        /// The value is stored as given and only null is rejected. RouteInterEdges writes marks
        /// under it or registers them temporarily.
        /// </summary>
        public virtual object InterEdgesDpKey
        {
            get
            {
                return this.interEdgesDpKey;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("Inter edges key must not be null.");
                }
                this.interEdgesDpKey = value;
            }
        }

        public virtual bool SplitMultiCellComponents
        {
            get
            {
                return this.splitMultiCellComponents;
            }
            set
            {
                this.splitMultiCellComponents = value;
            }
        }

        /// <summary>
        /// Decides group bounds for the final group pass. Members of the given set get bounds
        /// fitted to their children by the base calculator, and all other groups keep their current
        /// bounding box.
        /// </summary>
        private sealed class ContainedGroupBoundsCalculator : MinimumSizeGroupBoundsCalculator
        {
            private readonly HashSet fakeGroups;

            public ContainedGroupBoundsCalculator(HashSet fakeGroups)
            {
                this.fakeGroups = fakeGroups;
            }

            public override Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
            {
                if (this.fakeGroups.Contains(groupNode))
                {
                    return base.CalculateBounds(graph, groupNode, children);
                }
                return LayoutGraphUtilities.GetBoundingBox(graph, groupNode);
            }
        }

        /// <summary>
        /// Flags an edge as an inter edge when its endpoints map to different partition
        /// representatives, or when either endpoint is a fake group or enclosed component. For
        /// example, an edge inside one cell between two ordinary nodes is false.
        /// </summary>
        private sealed class SplitEdgeDataProvider : DataProviderAdapter
        {
            private readonly INodeMap partitionMap;
            private readonly HashSet fakeGroups;

            public SplitEdgeDataProvider(INodeMap partitionMap, HashSet fakeGroups)
            {
                this.partitionMap = partitionMap;
                this.fakeGroups = fakeGroups;
            }

            public override bool GetBool(object dataHolder)
            {
                Edge edge = (Edge) dataHolder;
                return !object.Equals(this.partitionMap.Get(edge.Source), this.partitionMap.Get(edge.Target)) || (this.fakeGroups.Contains(edge.Source) || this.fakeGroups.Contains(edge.Target));
            }
        }

        /// <summary>
        /// Reports a node's parent id, but returns null when that id belongs to a group removed as
        /// an enclosed component. This makes its children top-level while partitions are laid out.
        /// </summary>
        private sealed class UngroupedParentProvider : DataProviderAdapter
        {
            private readonly IDataProvider parentIdProvider;
            private readonly HashSet removedIds;

            public UngroupedParentProvider(IDataProvider parentIdProvider, HashSet removedIds)
            {
                this.parentIdProvider = parentIdProvider;
                this.removedIds = removedIds;
            }

            public override object Get(object dataHolder)
            {
                object key = this.parentIdProvider.Get(dataHolder);
                if (!this.removedIds.Contains(key))
                {
                    return key;
                }
                return null;
            }
        }

        /// <summary>
        /// Reports the parent id with the overrides from GetFakeGroupNodes applied first.
        /// TopLevelParent maps to null, and nodes without an override fall back to the wrapped
        /// provider.
        /// </summary>
        private sealed class ParentNodeDataProvider : DataProviderAdapter
        {
            /// <summary>
            /// A unique marker object, compared by reference, that stands for "override to no
            /// parent".
            /// </summary>
            internal static readonly object TopLevelParent = new object();
            private readonly INodeMap parentOverrides;
            private readonly IDataProvider parentIdProvider;

            public ParentNodeDataProvider(INodeMap parentOverrides, IDataProvider parentIdProvider)
            {
                this.parentOverrides = parentOverrides;
                this.parentIdProvider = parentIdProvider;
            }

            public override object Get(object dataHolder)
            {
                object parentId = this.parentOverrides.Get(dataHolder);
                if (parentId == TopLevelParent)
                {
                    return null;
                }
                if (parentId != null)
                {
                    return parentId;
                }
                return this.parentIdProvider.Get(dataHolder);
            }
        }

        /// <summary>
        /// Orders column descriptors by ascending Index for ComputeColumnPositions.
        /// </summary>
        private sealed class ColumnIndexComparer : IComparer<object>
        {
            public int Compare(object edge1, object edge2)
            {
                ColumnDescriptor descriptor = (ColumnDescriptor) edge1;
                ColumnDescriptor descriptor2 = (ColumnDescriptor) edge2;
                return Comparers.CompareInts(descriptor.Index, descriptor2.Index);
            }
        }

        /// <summary>
        /// Orders row descriptors by ascending Index for ComputeRowPositions.
        /// </summary>
        private sealed class RowIndexComparer : IComparer<object>
        {
            public int Compare(object edge1, object edge2)
            {
                RowDescriptor descriptor = (RowDescriptor) edge1;
                RowDescriptor descriptor2 = (RowDescriptor) edge2;
                return Comparers.CompareInts(descriptor.Index, descriptor2.Index);
            }
        }

        /// <summary>
        /// Sub-grid of fresh descriptors sized to a cell range, with settings copied from the
        /// original rows and columns starting at the range minimum. Two dictionaries translate
        /// between original and view descriptors in both directions.
        /// </summary>
        private class PartitionGridView : PartitionGrid
        {
            private readonly ObjectDictionary toView;
            private readonly ObjectDictionary toOriginal;

            internal PartitionGridView(PartitionGrid partitionGrid, GenericPartitionGridStage.CellSpanRange range) : base(range.RowSpan(), range.ColumnSpan())
            {
                this.toView = new ObjectDictionary();
                this.toOriginal = new ObjectDictionary();
                this.CopyDescriptors(partitionGrid, range.MinRow(), range.MinColumn());
            }

            private void CopyDescriptors(PartitionGrid partitionGrid, int firstRow, int firstColumn)
            {
                // View row i is paired with original row firstRow + i. For example, a range of
                // rows 2..4 pairs view row 0 with original row 2.
                RowDescriptor[] rowDescriptorArray = (RowDescriptor[]) this.GetRowsInternal().ToArray(new RowDescriptor[this.RowCount()]);
                for (int i = 0; i < this.RowCount(); i++)
                {
                    RowDescriptor original = partitionGrid.GetRow(firstRow + i);
                    RowDescriptor copy = rowDescriptorArray[i];
                    GenericPartitionGridStage.CopyRowDescriptor(copy, original);
                    this.toView[original] = copy;
                    this.toOriginal[copy] = original;
                }
                ColumnDescriptor[] columnDescriptorArray = (ColumnDescriptor[]) this.GetColumnsInternal().ToArray(new ColumnDescriptor[this.ColumnCount()]);
                for (int j = 0; j < this.ColumnCount(); j++)
                {
                    ColumnDescriptor original = partitionGrid.GetColumn(firstColumn + j);
                    ColumnDescriptor copy = columnDescriptorArray[j];
                    GenericPartitionGridStage.CopyColumnDescriptor(copy, original);
                    this.toView[original] = copy;
                    this.toOriginal[copy] = original;
                }
            }

            public virtual bool IsSingleCell()
            {
                return ((this.RowCount() == 1) && (this.ColumnCount() == 1));
            }

            public virtual RowDescriptor MapRow(RowDescriptor row)
            {
                return (RowDescriptor) this.toView[row];
            }

            public virtual ColumnDescriptor MapColumn(ColumnDescriptor column)
            {
                return (ColumnDescriptor) this.toView[column];
            }

            public virtual RowDescriptor UnmapRow(RowDescriptor row)
            {
                return (RowDescriptor) this.toOriginal[row];
            }

            public virtual ColumnDescriptor UnmapColumn(ColumnDescriptor column)
            {
                return (ColumnDescriptor) this.toOriginal[column];
            }

            /// <summary>
            /// Reads the computed position of the first view column and row, so it is only
            /// meaningful after the core layout or AdjustSingleCellGrid has set them.
            /// </summary>
            public virtual YPoint Origin()
            {
                ColumnDescriptor column = this.GetColumn(0);
                RowDescriptor row = this.GetRow(0);
                return new YPoint(column.ComputedPosition, row.ComputedPosition);
            }

            public virtual int RowCount()
            {
                return this.GetRowsInternal().Count;
            }

            public virtual int ColumnCount()
            {
                return this.GetColumnsInternal().Count;
            }
        }

        /// <summary>
        /// Tracks the smallest and largest row and column indices over every cell of the given
        /// nodes' ids. Nodes without an id are ignored. If no node has one, the range collapses to
        /// row 0 and column 0.
        /// </summary>
        private class CellSpanRange
        {
            /// <summary>
            /// The bounds start at sentinels that any real index replaces on the first cell seen.
            /// </summary>
            private int minRow = 0x7fffffff;
            private int maxRow = -2147483647;
            private int minColumn = 0x7fffffff;
            private int maxColumn = -2147483647;

            internal CellSpanRange(GenericPartitionGridStage.PartitionUnit unit, IDataProvider cellIdProvider) : this(unit.Nodes().Nodes(), cellIdProvider)
            {
            }

            internal CellSpanRange(INodeCursor nodeCursor, IDataProvider cellIdProvider)
            {
                while (nodeCursor.Ok)
                {
                    Node node = nodeCursor.Node;
                    PartitionCellId id = (PartitionCellId) cellIdProvider.Get(node);
                    if (id != null)
                    {
                        IObjectEnumerator iterator = EnumeratorFactory.FromEnumerable(id.Cells);
                        while (iterator.HasNext())
                        {
                            PartitionCellId.Cell cell = (PartitionCellId.Cell) iterator.Next();
                            int rowIndex = cell.Row.Index;
                            this.minRow = Math.Min(this.minRow, rowIndex);
                            this.maxRow = Math.Max(this.maxRow, rowIndex);
                            int columnIndex = cell.Column.Index;
                            this.minColumn = Math.Min(this.minColumn, columnIndex);
                            this.maxColumn = Math.Max(this.maxColumn, columnIndex);
                        }
                    }
                    nodeCursor.Next();
                }
                // Only minRow is checked, because all four bounds are set together on the first
                // cell.
                if (this.minRow == 0x7fffffff)
                {
                    this.minRow = 0;
                    this.maxRow = 0;
                    this.minColumn = 0;
                    this.maxColumn = 0;
                }
            }

            /// <summary>
            /// Inclusive count: rows 2..4 give a span of 3.
            /// </summary>
            public virtual int RowSpan()
            {
                return ((1 + this.maxRow) - this.minRow);
            }

            public virtual int ColumnSpan()
            {
                return ((1 + this.maxColumn) - this.minColumn);
            }

            public virtual int MinRow()
            {
                return this.minRow;
            }

            public virtual int MaxRow()
            {
                return this.maxRow;
            }

            public virtual int MinColumn()
            {
                return this.minColumn;
            }

            public virtual int MaxColumn()
            {
                return this.maxColumn;
            }
        }

        /// <summary>
        /// A set of nodes laid out together as one partition. Its representative is fixed to the
        /// first node of the original component and stays that way when other units are merged in.
        /// </summary>
        private class PartitionUnit
        {
            private readonly NodeList nodes;
            private readonly object representative;

            internal PartitionUnit(NodeList component)
            {
                this.representative = component.First;
                // The component list is copied, so merging never changes the lists returned by
                // ConnectedComponents.
                this.nodes = new NodeList(component);
            }

            internal virtual void MergeNodes(NodeList other)
            {
                this.nodes.AddAll(other);
            }

            public virtual object Representative()
            {
                return this.representative;
            }

            public virtual NodeList Nodes()
            {
                return this.nodes;
            }
        }
    }
}
