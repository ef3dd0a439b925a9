/// <summary>
/// Makes a graph's existing layout fit its partition grid: it first checks whether every node
/// already lies inside its row and column, and otherwise recomputes track positions and sizes or
/// moves nodes. ApplyLayout drives the process. A PartitionGridModel records each node's cell and
/// wraps rows and columns as IGridTrack objects, so one solver, SolveTrackPositions, handles both
/// axes by building an integer constraint graph and ranking it with network simplex. When that
/// fails, either only affected nodes are pushed into their cells, or nodes are gathered per cell
/// and tracks are sized and packed around them. The GroupingSupport created in ApplyLayout is
/// shared through PartitionGridContext and disposed on each exit path that follows its creation.
/// </summary>
internal class PartitionGridLayoutHelper {
    
    /// <summary>
    /// Tolerance for the alignment checks in PartitionGridModel, so tiny rounding in stored
    /// coordinates does not count as misalignment; for example a row of height 29.9999995 with
    /// minimum 30 still passes.
    /// </summary>
    private const double Epsilon = 1e-06;
    
    /// <summary>
    /// The class is used only through static members; the private constructor keeps it from being
    /// instantiated.
    /// </summary>
    private PartitionGridLayoutHelper() {
    }
    
    /// <summary>
    /// Tries the cheapest remedy first. It returns at once when the graph has no partition grid or
    /// when the current layout already fits strictly, then tries to move whole tracks without
    /// touching any node, and only then moves nodes. With considerAffectedNodes and an
    /// affected-node provider, only affected nodes are moved; otherwise every cell's nodes are
    /// shifted as a block. nodeSizes, when given, supplies per-node YDimension sizes that replace
    /// current bounding boxes in the fallback steps.
    /// </summary>
    public static void ApplyLayout(zaldaNia.Layout.LayoutGraph graph, bool considerAffectedNodes, zaldaNia.Layout.Grouping.IGroupBoundsCalculator groupBoundsCalculator, zaldaNia.Algorithms.IDataProvider nodeSizes) {
        if (zaldaNia.Layout.Grid.PartitionGrid.GetPartitionGrid(graph) == null) {
            return;
        }
        // The group layout is built with no core layout and runs only when a calculator is given.
        // It runs both before the model is built and again after affected nodes move, so group
        // bounds follow child positions at both points.
        zaldaNia.Layout.Grouping.RecursiveGroupLayout groupLayout = new zaldaNia.Layout.Grouping.RecursiveGroupLayout(null, groupBoundsCalculator);
        groupLayout.ConsiderEmptyGroups = false;
        if (groupBoundsCalculator != null) {
            groupLayout.ApplyLayout(graph);
        }
        zaldaNia.Layout.Grouping.GroupingSupport grouping = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
        // The model records each node's cell from positions at this moment, and later moves do not
        // update it. Building it after the group-bounds pass lets group nodes without a cell id be
        // located by their updated centers.
        PartitionGridLayoutHelper.PartitionGridModel model = new PartitionGridLayoutHelper.PartitionGridModel(graph, grouping);
        // Strict check: tracks meet their minimum sizes and are contiguous, and every node with a
        // cell id fits its cell including insets.
        if (model.IsFullyAligned()) {
            grouping.Dispose();
            return;
        }
        PartitionGridLayoutHelper.PartitionGridContext context = new PartitionGridLayoutHelper.PartitionGridContext(graph, grouping, model);
        // First attempt is strict, considers every node, and lets track sizes drop to their
        // minimum. Success means the tracks were repositioned around the unchanged nodes, so
        // nothing needs to move.
        if (PartitionGridLayoutHelper.TryAlignTracks(context, null, true, false, null)) {
            grouping.Dispose();
            return;
        }
        // Nodes this provider marks true are the ones allowed to move; the track solve below sees
        // only the nodes marked false.
        zaldaNia.Algorithms.IDataProvider affectedNodes = graph.GetDataProvider(zaldaNia.Layout.Organic.OrganicLayout.AffectedNodesDpKey);
        if (considerAffectedNodes && affectedNodes != null) {
            bool fixedNodesFailed;
            // Second attempt is non-strict and uses current track sizes as lower bounds, fitting
            // tracks around the nodes that stay put. If it fails, the retry also excludes group
            // nodes and measures nodes with nodeSizes instead of their current boxes.
            if ((fixedNodesFailed = !PartitionGridLayoutHelper.TryAlignTracks(context, zaldaNia.Algorithms.Util.DataProviders.CreateNegatedDataProvider(affectedNodes), false, true, null))) {
                PartitionGridLayoutHelper.TryAlignTracks(context, new PartitionGridLayoutHelper.NegatedNonGroupDataProvider(grouping, affectedNodes), false, true, nodeSizes);
            }
            // Affected non-group nodes are then clamped into their cells. nodeSizes is passed on
            // only when the retry ran, so the clamp measures nodes the same way that retry did.
            PartitionGridLayoutHelper.MoveNodesIntoCells(context, affectedNodes, (fixedNodesFailed ? nodeSizes : null));
            if (groupBoundsCalculator != null) {
                groupLayout.ApplyLayout(graph);
            }
        }
        else {
            // Without affected-node information the layout is rebuilt per cell. Nodes are bucketed
            // by cell, tracks are sized to fit each bucket and packed from zero, and each bucket
            // is translated as a whole so its padded box centers in its cell, which keeps the
            // relative placement of nodes inside a cell.
            zaldaNia.Algorithms.YList cells = PartitionGridLayoutHelper.GroupNodesByCell(context);
            PartitionGridLayoutHelper.AssignTrackSizes(context, cells);
            zaldaNia.Algorithms.ICursor cursor = cells.Cursor();
            while (cursor.Ok) {
                PartitionGridLayoutHelper.GridCellNodes cellNodes = ((PartitionGridLayoutHelper.GridCellNodes)(cursor.Current));
                zaldaNia.Algorithms.Geometry.YPoint center = PartitionGridLayoutHelper.GetCellCenter(cellNodes);
                // Example: cell center (150, 40) and bucket center (120, 55) move every node in
                // the bucket by (30, -15).
                zaldaNia.Layout.LayoutGraphUtilities.MoveSubgraph(graph, cellNodes.Nodes().Nodes(), (center.X - cellNodes.CenterX()), (center.Y - cellNodes.CenterY()));
                cursor.Next();
            }
        }
        grouping.Dispose();
    }
    
    /// <summary>
    /// Each track gets the larger of its minimum size and the widest or tallest padded content
    /// among the cells in it. Tracks are then laid end to end from coordinate 0 in index order.
    /// Example: with minimum width 50, cells needing 40 and 80 in column 0 and 30 in column 1 give
    /// sizes 80 and 50 and positions 0 and 80.
    /// </summary>
    private static void AssignTrackSizes(PartitionGridLayoutHelper.PartitionGridContext context, zaldaNia.Algorithms.YList cells) {
        PartitionGridLayoutHelper.PartitionGridModel model = context.Model();
        PartitionGridLayoutHelper.IGridTrack[] columns = model.Columns();
        PartitionGridLayoutHelper.IGridTrack[] rows = model.Rows();
        double[] columnSizes = new double[columns.Length];
        double[] rowSizes = new double[rows.Length];
        for (int i = 0; i < rows.Length; i++) {
            rowSizes[i] = rows[i].MinimumSize();
        }
        for (int i = 0; i < columns.Length; i++) {
            columnSizes[i] = columns[i].MinimumSize();
        }
        zaldaNia.Algorithms.ICursor cursor = cells.Cursor();
        while (cursor.Ok) {
            PartitionGridLayoutHelper.GridCellNodes cellNodes = ((PartitionGridLayoutHelper.GridCellNodes)(cursor.Current));
            int columnIndex = cellNodes.ColumnIndex();
            columnSizes[columnIndex] = System.Math.Max(columnSizes[columnIndex], cellNodes.CellWidth());
            int rowIndex = cellNodes.RowIndex();
            rowSizes[rowIndex] = System.Math.Max(rowSizes[rowIndex], cellNodes.CellHeight());
            cursor.Next();
        }
        for (int i = 0; i < columnSizes.Length; i++) {
            columns[i].SetSize(columnSizes[i]);
            if (i == 0) {
                columns[i].SetPosition(0);
            }
            else {
                columns[i].SetPosition((columns[(i - 1)].Position() + columnSizes[(i - 1)]));
            }
        }
        for (int i = 0; i < rowSizes.Length; i++) {
            rows[i].SetSize(rowSizes[i]);
            if (i == 0) {
                rows[0].SetPosition(0);
            }
            else {
                rows[i].SetPosition((rows[(i - 1)].Position() + rowSizes[(i - 1)]));
            }
        }
    }
    
    /// <summary>
    /// Reads the descriptors' computed position and size, so it gives the intended center only
    /// after AssignTrackSizes has written them.
    /// </summary>
    private static zaldaNia.Algorithms.Geometry.YPoint GetCellCenter(PartitionGridLayoutHelper.GridCellNodes cellNodes) {
        PartitionGridLayoutHelper.CellKey cell = cellNodes.Cell();
        zaldaNia.Layout.Grid.ColumnDescriptor column = cell.Column();
        zaldaNia.Layout.Grid.RowDescriptor row = cell.Row();
        return new zaldaNia.Algorithms.Geometry.YPoint((column.ComputedPosition + (column.ComputedWidth / 2)), (row.ComputedPosition + (row.ComputedHeight / 2)));
    }
    
    /// <summary>
    /// Solves columns and then rows, each only if the current layout fails that axis's check at the
    /// same strictness. Both axes are attempted even when the first fails, and a solved axis keeps
    /// its new positions when the other fails, so a false result can leave the grid partly updated.
    /// </summary>
    private static bool TryAlignTracks(PartitionGridLayoutHelper.PartitionGridContext context, zaldaNia.Algorithms.IDataProvider nodeFilter, bool strict, bool keepCurrentSize, zaldaNia.Algorithms.IDataProvider nodeSizes) {
        zaldaNia.Layout.LayoutGraph graph = context.Graph();
        PartitionGridLayoutHelper.PartitionGridModel model = context.Model();
        bool columnsDone;
        if (!(columnsDone = model.IsColumnAligned(strict))) {
            PartitionGridLayoutHelper.IGridTrack[] columns = model.Columns();
            PartitionGridLayoutHelper.ColumnBoundsProvider columnBounds = new PartitionGridLayoutHelper.ColumnBoundsProvider(context, nodeSizes);
            columnsDone = PartitionGridLayoutHelper.SolveTrackPositions(columns, columnBounds, graph, nodeFilter, strict, keepCurrentSize);
        }
        bool rowsDone;
        if (!(rowsDone = model.IsRowAligned(strict))) {
            PartitionGridLayoutHelper.IGridTrack[] rows = model.Rows();
            PartitionGridLayoutHelper.RowBoundsProvider rowBounds = new PartitionGridLayoutHelper.RowBoundsProvider(context, nodeSizes);
            rowsDone = PartitionGridLayoutHelper.SolveTrackPositions(rows, rowBounds, graph, nodeFilter, strict, keepCurrentSize);
        }
        return (columnsDone & rowsDone);
    }
    
    /// <summary>
    /// Finds positions and sizes for one axis's tracks so that every filtered node's extent, plus
    /// the track's insets, lies inside its own track while all nodes stay where they are. It
    /// collects each track's node span, rejects impossible orderings, encodes tracks and spans as
    /// difference constraints, ranks them with simplex, and accepts the result only if every
    /// node-anchoring edge ends at exactly its required length. Tracks are written only on success.
    /// </summary>
    private static bool SolveTrackPositions(PartitionGridLayoutHelper.IGridTrack[] tracks, PartitionGridLayoutHelper.INodeExtentProvider extentProvider, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IDataProvider nodeFilter, bool strict, bool keepCurrentSize) {
        double[] minBounds = new double[tracks.Length];
        double[] maxBounds = new double[tracks.Length];
        // MaxValue and MinValue mark an empty track: a track whose minBounds stays at MaxValue
        // holds no filtered node and gets no anchoring constraints below.
        for (int i = 0; i < tracks.Length; i++) {
            minBounds[i] = double.MaxValue;
            maxBounds[i] = double.MinValue;
        }
        zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok) {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            if (((nodeFilter == null) 
                        || nodeFilter.GetBool(node))) {
                // TrackIndex comes from the model's cell snapshot, so a node counts toward the
                // track it was in when the model was built.
                int index = extentProvider.TrackIndex(node);
                minBounds[index] = System.Math.Min(minBounds[index], extentProvider.MinBound(node));
                maxBounds[index] = System.Math.Max(maxBounds[index], extentProvider.MaxBound(node));
            }
            nodeCursor.Next();
        }
        // Fast rejection before building the graph. Each track that holds filtered nodes must
        // start no earlier than the previous such track ends, or no ordering of tracks can
        // contain the nodes without moving them.
        double lastMax = double.MinValue;
        for (int i = 0; i < tracks.Length; i++) {
            // Tracks with no filtered nodes are skipped and leave lastMax unchanged. Example:
            // spans [0,40], none, [30,60] fail, because 30 is less than 40.
            if ((minBounds[i] < double.MaxValue)) {
                if ((lastMax <= minBounds[i])) {
                    lastMax = maxBounds[i];
                }
                else {
                    return false;
                }
            }
        }
        // Node ranks act as integer coordinates. For each edge the simplex keeps target rank minus
        // source rank at least the edge's minLengths value, and keeps the sum of weight times
        // length small.
        zaldaNia.Algorithms.Graph constraintGraph = new zaldaNia.Algorithms.Graph();
        zaldaNia.Algorithms.IEdgeMap minLengths = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        zaldaNia.Algorithms.IEdgeMap weights = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
        // originWeight starts at 1 and grows by each soft minimum length. A unit of stretch on an
        // origin edge therefore costs more than giving up every soft minimum in full.
        int originWeight = 1;
        int slackWeight = 1;
        // origin stands for coordinate 0; every rank is read relative to it at the end.
        zaldaNia.Algorithms.Node origin = constraintGraph.CreateNode();
        zaldaNia.Algorithms.Edge[] trackEdges = new zaldaNia.Algorithms.Edge[tracks.Length];
        // This node is the start of track 0. Each iteration adds the track's end boundary, which
        // becomes the next track's start, so the tracks are contiguous by construction.
        zaldaNia.Algorithms.Node previous = constraintGraph.CreateNode();
        for (int i = 0; i < tracks.Length; i++) {
            PartitionGridLayoutHelper.IGridTrack track = tracks[i];
            zaldaNia.Algorithms.Node boundary = constraintGraph.CreateNode();
            trackEdges[i] = constraintGraph.CreateEdge(previous, boundary);
            // Minimum length of the track edge, rounded up to an integer, and raised to the
            // current size when keepCurrentSize is set. Example: minimum 40.2 and current size 55
            // give 41 without keepCurrentSize and 55 with it.
            int minSize = LangSupport.TruncateToInt(System.Math.Ceiling((keepCurrentSize ? (System.Math.Max(track.MinimumSize(), track.Size())) : track.MinimumSize())));
            if (strict) {
                minLengths.SetInt(trackEdges[i], minSize);
            }
            else {
                // Soft minimum: sizeSlack must lie minSize past the track start, and the weight-1
                // edge from boundary to sizeSlack charges one unit for each unit the boundary
                // falls short of it. Example: minSize 50 with the boundary 30 past the start costs
                // 20.
                zaldaNia.Algorithms.Node sizeSlack = constraintGraph.CreateNode();
                zaldaNia.Algorithms.Edge sizeEdge = constraintGraph.CreateEdge(previous, sizeSlack);
                minLengths.SetInt(sizeEdge, minSize);
                originWeight = (originWeight + minLengths.GetInt(sizeEdge));
                zaldaNia.Algorithms.Edge sizeWeightEdge = constraintGraph.CreateEdge(boundary, sizeSlack);
                weights.SetInt(sizeWeightEdge, slackWeight);
            }
            // Only tracks that hold filtered nodes get anchors. Edges touching origin pin minNode
            // and maxNode to the span's coordinates, and the inset edges make the track start at
            // least StartInset before minNode and end at least EndInset after maxNode. In
            // non-strict mode the edges to minNode and to boundary carry no length set here, and
            // the slack nodes add the insets as soft costs.
            if ((minBounds[i] < double.MaxValue)) {
                zaldaNia.Algorithms.Node minNode = constraintGraph.CreateNode();
                // A negative coordinate reverses the edge so its length stays non-negative.
                // Example: minBounds 10.7 gives an edge from origin to minNode of length 10;
                // minBounds -10.7 gives an edge from minNode to origin of length 10.
                zaldaNia.Algorithms.Edge originToMin = ((minBounds[i] >= 0) ? (constraintGraph.CreateEdge(origin, minNode)) : (constraintGraph.CreateEdge(minNode, origin)));
                minLengths.SetInt(originToMin, LangSupport.TruncateToInt(System.Math.Floor(System.Math.Abs(minBounds[i]))));
                zaldaNia.Algorithms.Edge startInsetEdge = constraintGraph.CreateEdge(previous, minNode);
                if (strict) {
                    minLengths.SetInt(startInsetEdge, LangSupport.TruncateToInt(System.Math.Ceiling(track.StartInset())));
                }
                else {
                    // Soft start inset: startSlack lies StartInset past the track start, and the
                    // weighted edge from minNode charges for each unit by which minNode sits
                    // before that point.
                    zaldaNia.Algorithms.Node startSlack = constraintGraph.CreateNode();
                    zaldaNia.Algorithms.Edge startSlackEdge = constraintGraph.CreateEdge(previous, startSlack);
                    minLengths.SetInt(startSlackEdge, LangSupport.TruncateToInt(System.Math.Ceiling(track.StartInset())));
                    originWeight = (originWeight + minLengths.GetInt(startSlackEdge));
                    zaldaNia.Algorithms.Edge startWeightEdge = constraintGraph.CreateEdge(minNode, startSlack);
                    weights.SetInt(startWeightEdge, slackWeight);
                }
                zaldaNia.Algorithms.Node maxNode = constraintGraph.CreateNode();
                zaldaNia.Algorithms.Edge originToMax = ((maxBounds[i] >= 0) ? (constraintGraph.CreateEdge(origin, maxNode)) : (constraintGraph.CreateEdge(maxNode, origin)));
                // The span end is rounded up, so the anchored span never ends short of the node.
                // Example: maxBounds 20.2 gives length 21.
                minLengths.SetInt(originToMax, LangSupport.TruncateToInt(System.Math.Ceiling(System.Math.Abs(maxBounds[i]))));
                zaldaNia.Algorithms.Edge endInsetEdge = constraintGraph.CreateEdge(maxNode, boundary);
                if (strict) {
                    minLengths.SetInt(endInsetEdge, LangSupport.TruncateToInt(System.Math.Ceiling(track.EndInset())));
                }
                else {
                    // Soft end inset: endSlack lies EndInset past maxNode, and the weighted edge
                    // from boundary charges for each unit by which the track ends before that
                    // point.
                    zaldaNia.Algorithms.Node endSlack = constraintGraph.CreateNode();
                    zaldaNia.Algorithms.Edge endSlackEdge = constraintGraph.CreateEdge(maxNode, endSlack);
                    minLengths.SetInt(endSlackEdge, LangSupport.TruncateToInt(System.Math.Ceiling(track.EndInset())));
                    originWeight = (originWeight + minLengths.GetInt(endSlackEdge));
                    zaldaNia.Algorithms.Edge endWeightEdge = constraintGraph.CreateEdge(boundary, endSlack);
                    weights.SetInt(endWeightEdge, slackWeight);
                }
            }
            previous = boundary;
        }
        // A directed cycle is treated as unsolvable; no track has been changed at this point.
        if (zaldaNia.Algorithms.GraphChecker.IsCyclic(constraintGraph)) {
            return false;
        }
        // The edges reached through origin's cursor are the anchoring edges. Giving them the large
        // weight makes the simplex keep them at their exact lengths rather than satisfy soft
        // minimums.
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = origin.GetEdgeCursor();
        while (edgeCursor.Ok) {
            weights.SetInt(edgeCursor.Edge, originWeight);
            edgeCursor.Next();
        }
        zaldaNia.Algorithms.INodeMap ranks = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
        zaldaNia.Algorithms.RankAssignments.Simplex(constraintGraph, ranks, weights, minLengths, long.MaxValue);
        edgeCursor = origin.GetEdgeCursor();
        while (edgeCursor.Ok) {
            // A stretched anchoring edge means a span could not stay at its node coordinates, so
            // nodes would have to move; the result is rejected before any track is written.
            if (!PartitionGridLayoutHelper.IsTight(edgeCursor.Edge, ranks, minLengths)) {
                return false;
            }
            edgeCursor.Next();
        }
        // Track positions are ranks relative to origin. Example: origin rank 5 with track edge
        // ranks 5 and 45 gives position 0 and size 40. The first track need not start at 0.
        int originRank = ranks.GetInt(origin);
        for (int i = 0; (i < tracks.Length); i++) {
            PartitionGridLayoutHelper.IGridTrack track = tracks[i];
            zaldaNia.Algorithms.Edge trackEdge = trackEdges[i];
            int start = (ranks.GetInt(trackEdge.Source) - originRank);
            track.SetPosition(start);
            int end = (ranks.GetInt(trackEdge.Target) - originRank);
            track.SetSize((end - start));
        }
        return true;
    }
    
    /// <summary>
    /// True when the rank difference equals the edge's minimum length exactly, meaning the simplex
    /// did not stretch the edge.
    /// </summary>
    private static bool IsTight(zaldaNia.Algorithms.Edge edge, zaldaNia.Algorithms.IDataProvider ranks, zaldaNia.Algorithms.IDataProvider minLengths) {
        return (minLengths.GetInt(edge) == (ranks.GetInt(edge.Target) - ranks.GetInt(edge.Source)));
    }
    
    /// <summary>
    /// With a size from nodeSizes, the box has that size and is centered on the node's current
    /// center. Without one (no provider or no entry), the current bounding box is used. Example:
    /// center (100, 50) with size 40x20 gives x 80 and y 40.
    /// </summary>
    private static zaldaNia.Algorithms.Geometry.YRectangle GetNodeBounds(zaldaNia.Algorithms.Node node, zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.IDataProvider nodeSizes) {
        zaldaNia.Algorithms.Geometry.YDimension size = ((nodeSizes == null) ? null : ((zaldaNia.Algorithms.Geometry.YDimension)(nodeSizes.Get(node))));
        if ((size == null)) {
            return graph.GetBoundingBox(node);
        }
        zaldaNia.Algorithms.Geometry.YPoint center = graph.GetCenter(node);
        return new zaldaNia.Algorithms.Geometry.YRectangle((center.X - (size.Width / 2)), (center.Y - (size.Height / 2)), size.Width, size.Height);
    }
    
    /// <summary>
    /// Moves each non-group node that passes the filter, axis by axis, by the least distance that
    /// puts its bounds inside its cell's inset box. A node without a cell id is moved into the
    /// whole grid's bounds instead. Nodes already contained are not touched, and a node larger than
    /// the target on an axis is centered on that axis.
    /// </summary>
    private static void MoveNodesIntoCells(PartitionGridLayoutHelper.PartitionGridContext context, zaldaNia.Algorithms.IDataProvider nodeFilter, zaldaNia.Algorithms.IDataProvider nodeSizes) {
        zaldaNia.Layout.LayoutGraph graph = context.Graph();
        zaldaNia.Layout.Grouping.GroupingSupport grouping = context.Grouping();
        PartitionGridLayoutHelper.PartitionGridModel model = context.Model();
        zaldaNia.Algorithms.Geometry.YRectangle gridBounds = model.Bounds();
        zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok) {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            if (!grouping.IsGroupNode(node)) {
                if (((nodeFilter == null) 
                            || nodeFilter.GetBool(node))) {
                    zaldaNia.Algorithms.Geometry.YRectangle nodeBounds = PartitionGridLayoutHelper.GetNodeBounds(node, graph, nodeSizes);
                    zaldaNia.Algorithms.Geometry.YRectangle insetBox = model.GetInsetBox(node);
                    zaldaNia.Algorithms.Geometry.YRectangle target = ((insetBox == null) ? gridBounds : insetBox);
                    if (((target != null) 
                                && !target.Contains(nodeBounds))) {
                        double halfWidth = (nodeBounds.Width / 2);
                        double centerX = (nodeBounds.X + halfWidth);
                        // Example on x: a target spanning 0 to 100 and a node starting at -10 with
                        // width 30 get the center moved to 15; a node of width 120 is centered at
                        // 50.
                        if ((target.Width < nodeBounds.Width)) {
                            centerX = (target.X + (target.Width / 2));
                        }
                        else {
                            if ((target.X > nodeBounds.X)) {
                                centerX = (target.X + halfWidth);
                            }
                            else {
                                if (((target.X + target.Width) 
                                            < (nodeBounds.X + nodeBounds.Width))) {
                                    centerX = ((target.X + target.Width) 
                                                - halfWidth);
                                }
                            }
                        }
                        double halfHeight = (nodeBounds.Height / 2);
                        double centerY = (nodeBounds.Y + halfHeight);
                        // Same clamping as on the x axis, using y and heights.
                        if ((target.Height < nodeBounds.Height)) {
                            centerY = (target.Y + (target.Height / 2));
                        }
                        else {
                            if ((target.Y > nodeBounds.Y)) {
                                centerY = (target.Y + halfHeight);
                            }
                            else {
                                if (((target.Y + target.Height) 
                                            < (nodeBounds.Y + nodeBounds.Height))) {
                                    centerY = ((target.Y + target.Height) 
                                                - halfHeight);
                                }
                            }
                        }
                        graph.SetCenter(node, centerX, centerY);
                    }
                }
            }
            nodeCursor.Next();
        }
    }
    
    /// <summary>
    /// Buckets every node, group nodes included, by its snapshot cell. The list keeps buckets in
    /// order of first appearance. The map finds an existing bucket because CellKey compares by
    /// descriptors, not by instance.
    /// </summary>
    private static zaldaNia.Algorithms.YList GroupNodesByCell(PartitionGridLayoutHelper.PartitionGridContext context) {
        PartitionGridLayoutHelper.PartitionGridModel model = context.Model();
        zaldaNia.Layout.LayoutGraph graph = context.Graph();
        zaldaNia.Algorithms.YList result = new zaldaNia.Algorithms.YList();
        HashMap cellMap = new HashMap();
        zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
        while (nodeCursor.Ok) {
            zaldaNia.Algorithms.Node node = nodeCursor.Node;
            PartitionGridLayoutHelper.CellKey cell = model.GetCell(node);
            PartitionGridLayoutHelper.GridCellNodes cellNodes = ((PartitionGridLayoutHelper.GridCellNodes)(cellMap[cell]));
            if ((cellNodes == null)) {
                cellNodes = new PartitionGridLayoutHelper.GridCellNodes(cell, graph);
                cellMap[cell] = cellNodes;
                result.Add(cellNodes);
            }
            cellNodes.AddNode(node);
            nodeCursor.Next();
        }
        return result;
    }
    
    /// <summary>
    /// Filter that is true only for non-group nodes that the wrapped provider marks false, so the
    /// retry in ApplyLayout fits tracks around unaffected ordinary nodes alone.
    /// </summary>
    private sealed class NegatedNonGroupDataProvider : zaldaNia.Algorithms.Util.DataProviderAdapter {
        
        private readonly zaldaNia.Layout.Grouping.GroupingSupport grouping;
        
        private readonly zaldaNia.Algorithms.IDataProvider provider;
        
        public NegatedNonGroupDataProvider(zaldaNia.Layout.Grouping.GroupingSupport grouping, zaldaNia.Algorithms.IDataProvider provider) {
            this.grouping = grouping;
            this.provider = provider;
        }
        
        public override bool GetBool(object dataHolder) {
            return (!grouping.IsGroupNode(((zaldaNia.Algorithms.Node)(dataHolder)))
                        && !provider.GetBool(dataHolder));
        }
    }
    
    /// <summary>
    /// Bundles graph, grouping and model so the static steps and the bounds providers share one
    /// snapshot.
    /// </summary>
    private class PartitionGridContext {
        
        private readonly zaldaNia.Layout.LayoutGraph graph;
        
        private readonly PartitionGridLayoutHelper.PartitionGridModel model;
        
        private readonly zaldaNia.Layout.Grouping.GroupingSupport grouping;
        
        internal PartitionGridContext(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Grouping.GroupingSupport grouping, PartitionGridLayoutHelper.PartitionGridModel model) {
            this.graph = graph;
            this.model = model;
            this.grouping = grouping;
        }
        
        public virtual zaldaNia.Layout.LayoutGraph Graph() {
            return graph;
        }
        
        public virtual PartitionGridLayoutHelper.PartitionGridModel Model() {
            return model;
        }
        
        public virtual zaldaNia.Layout.Grouping.GroupingSupport Grouping() {
            return grouping;
        }
    }
    
    /// <summary>
    /// Horizontal view of a node for SolveTrackPositions: its column index from the model, and its
    /// left and right edges. The edges come from nodeSizes around the current center when a size is
    /// given, else from the current box. Example: center x 100 with width 40 gives 80 and 120.
    /// </summary>
    private class ColumnBoundsProvider : PartitionGridLayoutHelper.INodeExtentProvider {
        
        private readonly PartitionGridLayoutHelper.PartitionGridContext context;
        
        private readonly zaldaNia.Algorithms.IDataProvider nodeSizes;
        
        internal ColumnBoundsProvider(PartitionGridLayoutHelper.PartitionGridContext context, zaldaNia.Algorithms.IDataProvider nodeSizes) {
            this.context = context;
            this.nodeSizes = nodeSizes;
        }
        
        public virtual int TrackIndex(zaldaNia.Algorithms.Node node) {
            return context.Model().GetCell(node).Column().Index;
        }
        
        public virtual double MinBound(zaldaNia.Algorithms.Node node) {
            zaldaNia.Algorithms.Geometry.YDimension size = ((nodeSizes == null) ? null : ((zaldaNia.Algorithms.Geometry.YDimension)(nodeSizes.Get(node))));
            if ((size != null)) {
                return (context.Graph().GetCenterX(node) - (size.Width / 2));
            }
            return context.Graph().GetX(node);
        }
        
        public virtual double MaxBound(zaldaNia.Algorithms.Node node) {
            zaldaNia.Algorithms.Geometry.YDimension size = ((nodeSizes == null) ? null : ((zaldaNia.Algorithms.Geometry.YDimension)(nodeSizes.Get(node))));
            if ((size != null)) {
                return (context.Graph().GetCenterX(node) + (size.Width / 2));
            }
            return (context.Graph().GetX(node) + context.Graph().GetWidth(node));
        }
    }
    
    /// <summary>
    /// Vertical counterpart of ColumnBoundsProvider, using the row index, the center y and heights.
    /// </summary>
    private class RowBoundsProvider : PartitionGridLayoutHelper.INodeExtentProvider {
        
        private readonly PartitionGridLayoutHelper.PartitionGridContext context;
        
        private readonly zaldaNia.Algorithms.IDataProvider nodeSizes;
        
        internal RowBoundsProvider(PartitionGridLayoutHelper.PartitionGridContext context, zaldaNia.Algorithms.IDataProvider nodeSizes) {
            this.context = context;
            this.nodeSizes = nodeSizes;
        }
        
        public virtual int TrackIndex(zaldaNia.Algorithms.Node node) {
            return context.Model().GetCell(node).Row().Index;
        }
        
        public virtual double MinBound(zaldaNia.Algorithms.Node node) {
            zaldaNia.Algorithms.Geometry.YDimension size = ((nodeSizes == null) ? null : ((zaldaNia.Algorithms.Geometry.YDimension)(nodeSizes.Get(node))));
            if ((size != null)) {
                return (context.Graph().GetCenterY(node) - (size.Height / 2));
            }
            return context.Graph().GetY(node);
        }
        
        public virtual double MaxBound(zaldaNia.Algorithms.Node node) {
            zaldaNia.Algorithms.Geometry.YDimension size = ((nodeSizes == null) ? null : ((zaldaNia.Algorithms.Geometry.YDimension)(nodeSizes.Get(node))));
            if ((size != null)) {
                return (context.Graph().GetCenterY(node) + (size.Height / 2));
            }
            return (context.Graph().GetY(node) + context.Graph().GetHeight(node));
        }
    }
    
    /// <summary>
    /// Wraps the graph's partition grid: rows and columns as IGridTrack arrays, and one cell per
    /// node computed at construction. It answers cell lookups, inset boxes and overall bounds, and
    /// runs the alignment checks that decide whether ApplyLayout needs to do anything.
    /// </summary>
    private class PartitionGridModel {
        
        private readonly zaldaNia.Layout.LayoutGraph graph;
        
        private readonly zaldaNia.Layout.Grid.PartitionGrid grid;
        
        private readonly zaldaNia.Layout.Grouping.GroupingSupport grouping;
        
        /// <summary>
        /// The grid's cell-id provider; a node without an entry gets its cell from its position.
        /// </summary>
        private readonly zaldaNia.Algorithms.IDataProvider cellIds;
        
        private readonly PartitionGridLayoutHelper.IGridTrack[] columns;
        
        private readonly PartitionGridLayoutHelper.IGridTrack[] rows;
        
        private readonly zaldaNia.Algorithms.INodeMap cellMap;
        
        internal PartitionGridModel(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Layout.Grouping.GroupingSupport grouping) {
            this.graph = graph;
            grid = zaldaNia.Layout.Grid.PartitionGrid.GetPartitionGrid(graph);
            this.grouping = grouping;
            cellIds = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
            zaldaNia.Algorithms.YList columnList = grid.GetColumnsInternal();
            // Slots are filled by descriptor Index rather than list order, so a track's array
            // index matches its descriptor's Index used by TrackIndex and AssignTrackSizes.
            columns = new PartitionGridLayoutHelper.IGridTrack[columnList.Count];
            zaldaNia.Algorithms.ICursor columnCursor = columnList.Cursor();
            while (columnCursor.Ok) {
                zaldaNia.Layout.Grid.ColumnDescriptor column = ((zaldaNia.Layout.Grid.ColumnDescriptor)(columnCursor.Current));
                columns[column.Index] = new PartitionGridLayoutHelper.ColumnTrack(column);
                columnCursor.Next();
            }
            zaldaNia.Algorithms.YList rowList = grid.GetRowsInternal();
            rows = new PartitionGridLayoutHelper.IGridTrack[rowList.Count];
            zaldaNia.Algorithms.ICursor rowCursor = rowList.Cursor();
            while (rowCursor.Ok) {
                zaldaNia.Layout.Grid.RowDescriptor row = ((zaldaNia.Layout.Grid.RowDescriptor)(rowCursor.Current));
                rows[row.Index] = new PartitionGridLayoutHelper.RowTrack(row);
                rowCursor.Next();
            }
            // Cells are computed once here, so later node moves do not change GetCell results.
            cellMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
            zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                cellMap.Set(node, ComputeCell(node));
                nodeCursor.Next();
            }
        }
        
        public virtual PartitionGridLayoutHelper.IGridTrack[] Columns() {
            return columns;
        }
        
        public virtual PartitionGridLayoutHelper.IGridTrack[] Rows() {
            return rows;
        }
        
        /// <summary>
        /// Smallest rectangle spanning all columns and rows as currently positioned; null when the
        /// graph has no grid.
        /// </summary>
        public virtual zaldaNia.Algorithms.Geometry.YRectangle Bounds() {
            if ((grid == null)) {
                return null;
            }
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            for (int i = 0; (i < columns.Length); i++) {
                PartitionGridLayoutHelper.IGridTrack column = columns[i];
                minX = System.Math.Min(minX, column.Position());
                maxX = System.Math.Max(maxX, (column.Position() + column.Size()));
            }
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (int i = 0; (i < rows.Length); i++) {
                PartitionGridLayoutHelper.IGridTrack row = rows[i];
                minY = System.Math.Min(minY, row.Position());
                maxY = System.Math.Max(maxY, (row.Position() + row.Size()));
            }
            return new zaldaNia.Algorithms.Geometry.YRectangle(minX, minY, (maxX - minX), (maxY - minY));
        }
        
        /// <summary>
        /// Half-open test, so a point exactly on the right edge belongs to the next column.
        /// Example: a column at 0 with width 100 contains 99.9 but not 100.
        /// </summary>
        private static bool ContainsX(zaldaNia.Layout.Grid.ColumnDescriptor column, zaldaNia.Algorithms.Geometry.YPoint point) {
            return ((point.X >= column.ComputedPosition) 
                        && (point.X 
                        < (column.ComputedPosition + column.ComputedWidth)));
        }
        
        private static bool ContainsY(zaldaNia.Layout.Grid.RowDescriptor row, zaldaNia.Algorithms.Geometry.YPoint point) {
            return ((point.Y >= row.ComputedPosition) 
                        && (point.Y 
                        < (row.ComputedPosition + row.ComputedHeight)));
        }
        
        /// <summary>
        /// Returns the first column and the first row that contain the point. On an axis where none
        /// does, it falls back to the descriptor at index 0.
        /// </summary>
        private static PartitionGridLayoutHelper.CellKey FindCell(zaldaNia.Algorithms.Geometry.YPoint point, zaldaNia.Layout.Grid.PartitionGrid partitionGrid) {
            zaldaNia.Layout.Grid.ColumnDescriptor foundColumn = partitionGrid.GetColumn(0);
            zaldaNia.Algorithms.ICursor columnCursor = partitionGrid.GetColumnsInternal().Cursor();
            while (columnCursor.Ok) {
                zaldaNia.Layout.Grid.ColumnDescriptor column = ((zaldaNia.Layout.Grid.ColumnDescriptor)(columnCursor.Current));
                if (PartitionGridLayoutHelper.PartitionGridModel.ContainsX(column, point)) {
                    foundColumn = column;
                    break;
                }
                columnCursor.Next();
            }
            zaldaNia.Layout.Grid.RowDescriptor foundRow = partitionGrid.GetRow(0);
            zaldaNia.Algorithms.ICursor rowCursor = partitionGrid.GetRowsInternal().Cursor();
            while (rowCursor.Ok) {
                zaldaNia.Layout.Grid.RowDescriptor row = ((zaldaNia.Layout.Grid.RowDescriptor)(rowCursor.Current));
                if (PartitionGridLayoutHelper.PartitionGridModel.ContainsY(row, point)) {
                    foundRow = row;
                    break;
                }
                rowCursor.Next();
            }
            return new PartitionGridLayoutHelper.CellKey(foundColumn, foundRow);
        }
        
        public virtual PartitionGridLayoutHelper.CellKey GetCell(zaldaNia.Algorithms.Node node) {
            return ((PartitionGridLayoutHelper.CellKey)(cellMap.Get(node)));
        }
        
        /// <summary>
        /// Priority: a group node with children takes the cell id of its first child when that
        /// child has one; otherwise the node's own cell id is used; otherwise the cell under the
        /// node's center.
        /// </summary>
        private PartitionGridLayoutHelper.CellKey ComputeCell(zaldaNia.Algorithms.Node node) {
            if (grouping.IsGroupNode(node)) {
                zaldaNia.Algorithms.NodeList children = grouping.GetChildren(node);
                if (!children.IsEmpty()) {
                    if ((cellIds.Get(children.FirstNode()) != null)) {
                        return new PartitionGridLayoutHelper.CellKey(((zaldaNia.Layout.Grid.PartitionCellId)(cellIds.Get(children.FirstNode()))));
                    }
                }
            }
            zaldaNia.Layout.Grid.PartitionCellId cellId = ((zaldaNia.Layout.Grid.PartitionCellId)(cellIds.Get(node)));
            if ((cellId != null)) {
                return new PartitionGridLayoutHelper.CellKey(cellId);
            }
            return PartitionGridLayoutHelper.PartitionGridModel.FindCell(graph.GetCenter(node), grid);
        }
        
        /// <summary>
        /// Area inside a node's cell after removing insets, or null for a node without a cell id.
        /// When the insets leave no width, the zero-width box sits at the point that divides the
        /// column in the ratio of its insets. Example: a column at 0 with width 20 and insets 30
        /// and 10 gives width 0, ratio 0.75 and x 15.
        /// </summary>
        public virtual zaldaNia.Algorithms.Geometry.YRectangle GetInsetBox(zaldaNia.Algorithms.Node node) {
            if (((cellIds != null) 
                        && (cellIds.Get(node) != null))) {
                zaldaNia.Layout.Grid.PartitionCellId cellId = ((zaldaNia.Layout.Grid.PartitionCellId)(cellIds.Get(node)));
                zaldaNia.Layout.Grid.ColumnDescriptor column = cellId.Column;
                zaldaNia.Layout.Grid.RowDescriptor row = cellId.Row;
                double width = System.Math.Max(0, ((column.ComputedWidth - column.LeftInset) 
                                - column.RightInset));
                double height = System.Math.Max(0, ((row.ComputedHeight - row.TopInset) 
                                - row.BottomInset));
                double x;
                double y;
                if ((width == 0)) {
                    double ratio = (((column.LeftInset + column.RightInset) == 0) ? 0.5 : (column.LeftInset / (column.LeftInset + column.RightInset)));
                    x = (column.ComputedPosition + (column.ComputedWidth * ratio));
                }
                else {
                    x = (column.ComputedPosition + column.LeftInset);
                }
                if ((height == 0)) {
                    double ratio = (((row.TopInset + row.BottomInset) == 0) ? 0.5 : (row.TopInset / (row.TopInset + row.BottomInset)));
                    y = (row.ComputedPosition + (row.ComputedHeight * ratio));
                }
                else {
                    y = (row.ComputedPosition + row.TopInset);
                }
                return new zaldaNia.Algorithms.Geometry.YRectangle(x, y, width, height);
            }
            return null;
        }
        
        /// <summary>
        /// True when the rows already form a valid layout. In strict mode each row must reach its
        /// minimum height. Each row must begin where the previous one ends, within Epsilon. Every
        /// node with a cell id must lie vertically inside its row, and strict mode also keeps it
        /// clear of the top and bottom insets. Nodes without a cell id are not checked.
        /// </summary>
        public virtual bool IsRowAligned(bool strict) {
            if ((grid == null)) {
                return true;
            }
            if (strict) {
                for (int i = 0; (i < rows.Length); i++) {
                    PartitionGridLayoutHelper.IGridTrack row = rows[i];
                    if (((row.Size() + PartitionGridLayoutHelper.Epsilon) 
                                < row.MinimumSize())) {
                        return false;
                    }
                }
            }
            for (int i = 1; (i < rows.Length); i++) {
                double position = rows[i].Position();
                double previousPosition = rows[(i - 1)].Position();
                double previousSize = rows[(i - 1)].Size();
                if (((position + PartitionGridLayoutHelper.Epsilon) 
                            < previousPosition)) {
                    return false;
                }
                // Example: a row at 0 with height 30 requires the next row to start at 30; a start
                // of 30.5 fails.
                if ((System.Math.Abs((position - (previousPosition + previousSize))) > PartitionGridLayoutHelper.Epsilon)) {
                    return false;
                }
            }
            zaldaNia.Algorithms.IDataProvider nodeCellIds = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
            zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                zaldaNia.Layout.Grid.PartitionCellId cellId = ((zaldaNia.Layout.Grid.PartitionCellId)(nodeCellIds.Get(node)));
                if ((cellId != null)) {
                    zaldaNia.Layout.Grid.RowDescriptor row = cellId.Row;
                    double nodeY = graph.GetY(node);
                    double rowPosition = row.ComputedPosition;
                    double topInset = (strict ? row.TopInset : 0);
                    double bottomInset = (strict ? row.BottomInset : 0);
                    // Example in strict mode: a row at 100 with height 50 and insets 5 and 5
                    // allows a node from y 105 with height up to 40.
                    if ((((rowPosition + topInset) 
                                > (nodeY + PartitionGridLayoutHelper.Epsilon)) 
                                || ((((rowPosition + row.ComputedHeight) 
                                    - bottomInset) + PartitionGridLayoutHelper.Epsilon) 
                                    < (nodeY + graph.GetHeight(node))))) {
                        return false;
                    }
                }
                nodeCursor.Next();
            }
            return true;
        }
        
        /// <summary>
        /// Horizontal counterpart of IsRowAligned, using widths and left and right insets.
        /// </summary>
        public virtual bool IsColumnAligned(bool strict) {
            if ((grid == null)) {
                return true;
            }
            if (strict) {
                for (int i = 0; (i < columns.Length); i++) {
                    PartitionGridLayoutHelper.IGridTrack column = columns[i];
                    if (((column.Size() + PartitionGridLayoutHelper.Epsilon) 
                                < column.MinimumSize())) {
                        return false;
                    }
                }
            }
            for (int i = 1; (i < columns.Length); i++) {
                double position = columns[i].Position();
                double previousPosition = columns[(i - 1)].Position();
                double previousSize = columns[(i - 1)].Size();
                if (((position + PartitionGridLayoutHelper.Epsilon) 
                            < previousPosition)) {
                    return false;
                }
                if ((System.Math.Abs((position - (previousPosition + previousSize))) > PartitionGridLayoutHelper.Epsilon)) {
                    return false;
                }
            }
            zaldaNia.Algorithms.IDataProvider nodeCellIds = graph.GetDataProvider(zaldaNia.Layout.Grid.PartitionGrid.PartitionCellIdDpKey);
            zaldaNia.Algorithms.INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok) {
                zaldaNia.Algorithms.Node node = nodeCursor.Node;
                zaldaNia.Layout.Grid.PartitionCellId cellId = ((zaldaNia.Layout.Grid.PartitionCellId)(nodeCellIds.Get(node)));
                if ((cellId != null)) {
                    zaldaNia.Layout.Grid.ColumnDescriptor column = cellId.Column;
                    double nodeX = graph.GetX(node);
                    double columnPosition = column.ComputedPosition;
                    double leftInset = (strict ? column.LeftInset : 0);
                    double rightInset = (strict ? column.RightInset : 0);
                    if ((((columnPosition + leftInset) 
                                > (nodeX + PartitionGridLayoutHelper.Epsilon)) 
                                || ((((columnPosition + column.ComputedWidth) 
                                    - rightInset) + PartitionGridLayoutHelper.Epsilon) 
                                    < (nodeX + graph.GetWidth(node))))) {
                        return false;
                    }
                }
                nodeCursor.Next();
            }
            return true;
        }
        
        /// <summary>
        /// Strict check on both axes; a failing column check stops before rows are examined.
        /// </summary>
        public virtual bool IsFullyAligned() {
            return (this.IsColumnAligned(true) 
                        && this.IsRowAligned(true));
        }
    }
    
    /// <summary>
    /// Adapts a row descriptor to IGridTrack, mapping the start and end insets to top and bottom
    /// and the size to computed height. The setters write straight into the descriptor, which is
    /// how solved positions reach the grid.
    /// </summary>
    private class RowTrack : PartitionGridLayoutHelper.IGridTrack {
        
        private readonly zaldaNia.Layout.Grid.RowDescriptor row;
        
        internal RowTrack(zaldaNia.Layout.Grid.RowDescriptor row) {
            this.row = row;
        }
        
        public virtual double Position() {
            return row.ComputedPosition;
        }
        
        public virtual double StartInset() {
            return row.TopInset;
        }
        
        public virtual double EndInset() {
            return row.BottomInset;
        }
        
        public virtual void SetPosition(double value) {
            row.ComputedPosition = value;
        }
        
        public virtual double MinimumSize() {
            return row.MinimumHeight;
        }
        
        public virtual void SetSize(double value) {
            row.ComputedHeight = value;
        }
        
        public virtual double Size() {
            return row.ComputedHeight;
        }
    }
    
    /// <summary>
    /// Adapts a column descriptor to IGridTrack, mapping the start and end insets to left and right
    /// and the size to computed width; the setters write straight into the descriptor.
    /// </summary>
    private class ColumnTrack : PartitionGridLayoutHelper.IGridTrack {
        
        private readonly zaldaNia.Layout.Grid.ColumnDescriptor column;
        
        internal ColumnTrack(zaldaNia.Layout.Grid.ColumnDescriptor column) {
            this.column = column;
        }
        
        public virtual double Position() {
            return column.ComputedPosition;
        }
        
        public virtual double StartInset() {
            return column.LeftInset;
        }
        
        public virtual double EndInset() {
            return column.RightInset;
        }
        
        public virtual void SetPosition(double value) {
            column.ComputedPosition = value;
        }
        
        public virtual double MinimumSize() {
            return column.MinimumWidth;
        }
        
        public virtual void SetSize(double value) {
            column.ComputedWidth = value;
        }
        
        public virtual double Size() {
            return column.ComputedWidth;
        }
    }
    
    /// <summary>
    /// Value key for one cell. Two keys are equal when their column and row descriptors are equal
    /// by the descriptors' own Equals, with null matching only null, and the hash combines both
    /// descriptor hashes with factor 31.
    /// </summary>
    private class CellKey {
        
        private readonly zaldaNia.Layout.Grid.ColumnDescriptor column;
        
        private readonly zaldaNia.Layout.Grid.RowDescriptor row;
        
        internal CellKey(zaldaNia.Layout.Grid.PartitionCellId cellId) {
            column = cellId.Column;
            row = cellId.Row;
        }
        
        internal CellKey(zaldaNia.Layout.Grid.ColumnDescriptor column, zaldaNia.Layout.Grid.RowDescriptor row) {
            this.column = column;
            this.row = row;
        }
        
        public virtual zaldaNia.Layout.Grid.ColumnDescriptor Column() {
            return column;
        }
        
        public virtual zaldaNia.Layout.Grid.RowDescriptor Row() {
            return row;
        }
        
        public override bool Equals(object other) {
            if ((this == other)) {
                return true;
            }
            if (((other == null) 
                        || (this.GetType() != other.GetType()))) {
                return false;
            }
            PartitionGridLayoutHelper.CellKey otherKey = ((PartitionGridLayoutHelper.CellKey)(other));
            if ((this.column != null)) {
                if ((this.column.Equals(otherKey.column) == false)) {
                    return false;
                }
            }
            else {
                if ((otherKey.column != null)) {
                    return false;
                }
            }
            if ((this.row != null)) {
                if ((this.row.Equals(otherKey.row) == false)) {
                    return false;
                }
            }
            else {
                if ((otherKey.row != null)) {
                    return false;
                }
            }
            return true;
        }
        
        public override int GetHashCode() {
            int hash = ((this.column != null) ? this.column.GetHashCode() : 0);
            hash = ((31 * hash) 
                        + ((this.row != null) ? this.row.GetHashCode() : 0));
            return hash;
        }
    }
    
    /// <summary>
    /// Collects the nodes of one cell and keeps a running bounding box of their current boxes.
    /// Width and height add the cell's insets, and the centers refer to that padded box. Example:
    /// nodes spanning x 10 to 50 with insets 5 and 15 give width 60 and center x 35.
    /// </summary>
    private class GridCellNodes {
        
        private readonly zaldaNia.Algorithms.NodeList nodes;
        
        private readonly PartitionGridLayoutHelper.CellKey cell;
        
        private readonly zaldaNia.Layout.LayoutGraph graph;
        
        /// <summary>
        /// Start values let the first AddNode set the box; GroupNodesByCell adds a node to each
        /// bucket right after creating it.
        /// </summary>
        private double minX = double.MaxValue;
        
        private double maxX = double.MinValue;
        
        private double minY = double.MaxValue;
        
        private double maxY = double.MinValue;
        
        internal GridCellNodes(PartitionGridLayoutHelper.CellKey cell, zaldaNia.Layout.LayoutGraph graph) {
            this.cell = cell;
            nodes = new zaldaNia.Algorithms.NodeList();
            this.graph = graph;
        }
        
        public virtual PartitionGridLayoutHelper.CellKey Cell() {
            return cell;
        }
        
        public virtual zaldaNia.Algorithms.NodeList Nodes() {
            return nodes;
        }
        
        public virtual void AddNode(zaldaNia.Algorithms.Node node) {
            nodes.Add(node);
            zaldaNia.Algorithms.Geometry.YRectangle bounds = graph.GetBoundingBox(node);
            minX = System.Math.Min(minX, bounds.X);
            maxX = System.Math.Max(maxX, (bounds.X + bounds.Width));
            minY = System.Math.Min(minY, bounds.Y);
            maxY = System.Math.Max(maxY, (bounds.Y + bounds.Height));
        }
        
        public virtual int ColumnIndex() {
            return cell.Column().Index;
        }
        
        public virtual int RowIndex() {
            return cell.Row().Index;
        }
        
        public virtual double CellWidth() {
            zaldaNia.Layout.Grid.ColumnDescriptor column = cell.Column();
            return (maxX 
                        - minX 
                        + column.LeftInset 
                        + column.RightInset);
        }
        
        public virtual double CellHeight() {
            zaldaNia.Layout.Grid.RowDescriptor row = cell.Row();
            return (maxY 
                        - minY 
                        + row.TopInset 
                        + row.BottomInset);
        }
        
        public virtual double CenterX() {
            zaldaNia.Layout.Grid.ColumnDescriptor column = cell.Column();
            return (minX 
                        - column.LeftInset 
                        + (CellWidth() / 2));
        }
        
        public virtual double CenterY() {
            zaldaNia.Layout.Grid.RowDescriptor row = cell.Row();
            return (minY - row.TopInset + (CellHeight() / 2));
        }
    }
    
    /// <summary>
    /// One axis's view of a node for SolveTrackPositions: the index of its track and the low and
    /// high coordinates it occupies.
    /// </summary>
    private interface INodeExtentProvider {
        
        double MinBound(zaldaNia.Algorithms.Node node);
        
        double MaxBound(zaldaNia.Algorithms.Node node);
        
        int TrackIndex(zaldaNia.Algorithms.Node node);
    }
    
    /// <summary>
    /// Axis-neutral track used by SolveTrackPositions and AssignTrackSizes. StartInset and EndInset
    /// are the padding at the low and high ends.
    /// </summary>
    private interface IGridTrack {
        
        double StartInset();
        
        double EndInset();
        
        double Position();
        
        void SetPosition(double value);
        
        double MinimumSize();
        
        void SetSize(double value);
        
        double Size();
    }
}
