/*
 * Routes the edges of large graphs in pieces, using an orthogonal edge router found inside the
 * wrapped core layout. Small graphs, or a router not set to route all edges, go straight to the
 * core layout. Otherwise the nodes are split into spatial partitions by repeated halving along
 * alternating axes, and the partition size whose boundary gives the fewest cover rectangles is
 * kept. Edges that cross partitions are routed first, with only their endpoints visible and the
 * cover rectangles added as temporary nodes. Then each partition is routed in turn, with only its
 * own edges marked as affected, and the router's scope and data provider are restored afterwards.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;

internal class PartitionedEdgeRoutingStage : LayoutStageBase
{
	/// <summary>
	/// Compared against the sum of node and edge counts in ShouldPartition, so with 1000 a graph of
	/// 600 nodes and 400 edges is partitioned.
	/// </summary>
	private int partitionThreshold = 1000;

	/// <summary>
	/// The stage is built with no core layout and then given coreLayout; FindOrthogonalEdgeRouter
	/// searches this chain.
	/// </summary>
	public PartitionedEdgeRoutingStage(ILayoutAlgorithm coreLayout) : base(null)
	{
		base.CoreLayout = coreLayout;
	}

	public virtual int PartitionThreshold
	{
		get
		{
			return this.partitionThreshold;
		}
		set
		{
			this.partitionThreshold = value;
		}
	}

	public override void ApplyLayout(LayoutGraph graph)
	{
		// A router must exist because its routing scope and affected-edges key are read and
		// swapped below.
		OrthogonalEdgeRouter router = this.FindOrthogonalEdgeRouter();
		if (router == null)
		{
			throw new InvalidOperationException("No OrthogonalEdgeRouter in coreLayouter");
		}
		if (!this.ShouldPartition(graph, router))
		{
			base.CoreLayout.ApplyLayout(graph);
			return;
		}
		INodeMap partitionMap = graph.CreateNodeMap();
		int bestCoverCount = int.MaxValue;
		// With the default threshold of 1000, 1000 / 4 = 250 is capped to 200; a threshold of 4
		// gives 1, raised to the floor of 2.
		int initialSize = Math.Max(2, Math.Min(this.PartitionThreshold / 4, 200));
		int bestSize = initialSize;
		AbortHandler abortHandler = AbortHandler.GetFromGraph(graph);
		int size = initialSize;
		// Sizes double from initialSize; starting at 200 they are 200, 400, 800 and 1600, and 3200
		// ends the loop.
		while (size <= Math.Max(initialSize, 2000))
		{
			abortHandler.Check();
			int partitionCount = this.ComputePartitionCount(graph, partitionMap, size);
			// ComputePartitionCount returns at least 1, even for an empty graph, so this division
			// cannot be by zero.
			int nodesPerPartition = graph.N / partitionCount;
			IObjectSet cover = this.FindBestPartitioning(graph, partitionMap);
			// A size wins only if its cover has fewer rectangles than the best so far and its
			// integer nodes-per-partition value is also below that count. The first non-null cover
			// always wins because bestCoverCount starts at int.MaxValue.
			if (cover != null && cover.Count < bestCoverCount && nodesPerPartition < bestCoverCount)
			{
				bestCoverCount = cover.Count;
				bestSize = size;
			}
			size = (int)(size * 2.0);
		}
		// The map still holds the indices from the last size tried, so partitions and cover are
		// computed again for bestSize.
		int finalPartitionCount = this.ComputePartitionCount(graph, partitionMap, bestSize);
		IObjectSet finalCover = this.FindBestPartitioning(graph, partitionMap);
		INodeMap specialNodesThatAreAdjacentToNonSpecialNodeMap = graph.CreateNodeMap();
		IEdgeMap specialEdgesMap = graph.CreateEdgeMap();
		EdgeList specialEdges = new EdgeList();
		// An edge is special when its endpoints lie in different partitions; both endpoints are
		// flagged so they stay visible for the first routing run.
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (partitionMap.GetInt(edge.Source) != partitionMap.GetInt(edge.Target))
			{
				specialEdgesMap.SetBool(edge, true);
				specialEdges.Add(edge);
				specialNodesThatAreAdjacentToNonSpecialNodeMap.SetBool(edge.Source, true);
				specialNodesThatAreAdjacentToNonSpecialNodeMap.SetBool(edge.Target, true);
			}
			edgeCursor.Next();
		}
		LayoutGraphHider edgeHider = new LayoutGraphHider(graph);
		IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
		while (edgeCursor2.Ok)
		{
			if (!specialEdgesMap.GetBool(edgeCursor2.Edge))
			{
				edgeHider.Hide(edgeCursor2.Edge);
			}
			edgeCursor2.Next();
		}
		// Nodes are hidden only after the non-special edges, and any node hidden here touches no
		// special edge, so every edge still attached to it is already hidden.
		LayoutGraphHider nodeHider = new LayoutGraphHider(graph);
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			if (!specialNodesThatAreAdjacentToNonSpecialNodeMap.GetBool(nodeCursor.Node))
			{
				nodeHider.Hide(nodeCursor.Node);
			}
			nodeCursor.Next();
		}
		IList<object> decongestingNodes = null;
		if (finalCover != null)
		{
			// Each cover rectangle becomes a temporary node with the rectangle's size and
			// location, present only during the next core layout run.
			decongestingNodes = new ObjectArrayList(finalCover.Count);
			IToggleable coverIterator = CollectionExtensions.AsIterator<object>(finalCover);
			while (coverIterator.IsEnabled())
			{
				Rectangle2D rectangle = (Rectangle2D)coverIterator.GetValue();
				Node node = graph.CreateNode();
				decongestingNodes.Add(node);
				graph.SetSize(node, rectangle.Width, rectangle.Height);
				graph.SetLocation(node, rectangle.X, rectangle.Y);
			}
		}
		base.CoreLayout.ApplyLayout(graph);
		if (decongestingNodes != null)
		{
			IToggleable nodeIterator = CollectionExtensions.AsIterator<object>(decongestingNodes);
			while (nodeIterator.IsEnabled())
			{
				graph.RemoveNode((Node)nodeIterator.GetValue());
			}
		}
		// Nodes come back before edges, the reverse of the hiding order, so each edge's endpoints
		// exist again when it is restored.
		nodeHider.UnhideAll();
		edgeHider.UnhideAll();
		Scope originalScope = router.RoutingScope;
		object affectedEdgesKey = router.AffectedEdgesKey();
		IDataProvider dataProvider = graph.GetDataProvider(affectedEdgesKey);
		router.RoutingScope = Scope.RouteAffectedEdges;
		// The negated special-edge map marks only edges inside one partition as affected, so the
		// already routed inter-partition edges are kept.
		graph.AddDataProvider(affectedEdgesKey, DataProviders.CreateNegatedDataProvider(specialEdgesMap));
		// here the final routing part of the partition algorithm starts
		GraphPartitionManager graphPartitionManager = new GraphPartitionManager(graph, partitionMap);
		graphPartitionManager.HideAll();
		NodeList unhiddenNodes = new NodeList();
		EdgeList unhiddenEdges = new EdgeList();
		for (int i = 0; i < finalPartitionCount; i++)
		{
			object partition = i;
			graphPartitionManager.UnhidePartition(partition);
			// Edges and nodes unhidden for this partition are recorded in the two lists so that
			// HideEdgesAndNodes can hide exactly those again before the next partition.
			this.UnhideNearbyEdges(unhiddenEdges, unhiddenNodes, specialEdges, graph);
			base.CoreLayout.ApplyLayout(graph);
			this.HideEdgesAndNodes(unhiddenEdges, unhiddenNodes, graph);
			graphPartitionManager.HidePartition(partition);
		}
		graphPartitionManager.UnhideAll();
		// The earlier provider is put back under the key, or the key is removed if there was none,
		// together with the original routing scope.
		if (dataProvider != null)
		{
			graph.AddDataProvider(affectedEdgesKey, dataProvider);
		}
		else
		{
			graph.RemoveDataProvider(affectedEdgesKey);
		}
		router.RoutingScope = originalScope;
		graph.DisposeEdgeMap(specialEdgesMap);
		graph.DisposeNodeMap(specialNodesThatAreAdjacentToNonSpecialNodeMap);
		graph.DisposeNodeMap(partitionMap);
	}

	/// <summary>
	/// Walks the nested stages from this stage's core layout and returns the first
	/// OrthogonalEdgeRouter. The walk stops, returning null, at the first algorithm that is not a
	/// layout stage.
	/// </summary>
	internal virtual OrthogonalEdgeRouter FindOrthogonalEdgeRouter()
	{
		ILayoutAlgorithm coreLayout = this.CoreLayout;
		while (coreLayout is ILayoutStage)
		{
			if (coreLayout is OrthogonalEdgeRouter)
			{
				return (OrthogonalEdgeRouter)coreLayout;
			}
			coreLayout = ((ILayoutStage)coreLayout).CoreLayout;
		}
		return null;
	}

	/// <summary>
	/// Empties both lists. Edges are hidden before nodes, so no edge is left on a hidden endpoint.
	/// </summary>
	internal virtual void HideEdgesAndNodes(EdgeList edges, NodeList nodes, LayoutGraph graph)
	{
		while (!edges.IsEmpty())
		{
			graph.Hide(edges.PopEdge());
		}
		while (!nodes.IsEmpty())
		{
			graph.Hide(nodes.PopNode());
		}
	}

	/// <summary>
	/// Makes visible the inter-partition edges that reach the current partition, plus their hidden
	/// endpoints, and records them in the two lists, which are cleared first.
	/// </summary>
	internal virtual void UnhideNearbyEdges(EdgeList unhiddenEdges, NodeList unhiddenNodes, EdgeList interPartitionEdges, LayoutGraph graph)
	{
		Rectangle2D nodeBounds = new Rectangle2D();
		unhiddenEdges.Clear();
		unhiddenNodes.Clear();
		// The box covers only the nodes visible now, which is the current partition, widened by 10
		// on each side: (0, 0, 100, 50) becomes (-10, -10, 120, 70).
		Rectangle2D boundingBox = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor());
		boundingBox.SetFrame(boundingBox.X - 10.0, boundingBox.Y - 10.0, boundingBox.Width + 20.0, boundingBox.Height + 20.0);
		IEdgeCursor edgeCursor = interPartitionEdges.Edges();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			bool passesPartition = false;
			// The edge counts as passing the partition if any point of its path list lies inside
			// the widened box.
			ICursor cursor = graph.GetPathList(edge).Cursor();
			while (cursor.Ok)
			{
				YPoint point = (YPoint)cursor.Current;
				if (boundingBox.Contains(point.XValue, point.YValue))
				{
					passesPartition = true;
					break;
				}
				cursor.Next();
			}
			if (passesPartition)
			{
				unhiddenEdges.Add(edge);
				// A node whose Graph is null is hidden, so only hidden endpoints are unhidden and
				// recorded.
				if (edge.Source.Graph == null)
				{
					graph.Unhide(edge.Source);
					unhiddenNodes.Add(edge.Source);
				}
				if (edge.Target.Graph == null)
				{
					graph.Unhide(edge.Target);
					unhiddenNodes.Add(edge.Target);
				}
				graph.Unhide(edge);
			}
			// Hidden endpoints whose bounds meet the box are shown even when the edge does not
			// pass the partition; such an edge itself stays hidden.
			INodeLayout layout = graph.GetLayout(edge.Source);
			nodeBounds.SetFrame(layout.X, layout.Y, layout.Width, layout.Height);
			if (edge.Source.Graph == null && boundingBox.Intersects(nodeBounds))
			{
				graph.Unhide(edge.Source);
				unhiddenNodes.Add(edge.Source);
			}
			INodeLayout layout2 = graph.GetLayout(edge.Target);
			nodeBounds.SetFrame(layout2.X, layout2.Y, layout2.Width, layout2.Height);
			if (edge.Target.Graph == null && boundingBox.Intersects(nodeBounds))
			{
				graph.Unhide(edge.Target);
				unhiddenNodes.Add(edge.Target);
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Writes indices 0 to count - 1 into partitionMap and returns the count; the node array is
	/// reordered by sorting.
	/// </summary>
	internal virtual int ComputePartitionCount(LayoutGraph graph, INodeMap partitionMap, int maxPartitionSize)
	{
		Node[] nodeArray = graph.GetNodeArray();
		IComparer<object> comparerX = new PartitionedEdgeRoutingStage.CoordinateOrderComparer(graph, true);
		IComparer<object> comparerY = new PartitionedEdgeRoutingStage.CoordinateOrderComparer(graph, false);
		return this.AssignPartitionIndices(partitionMap, maxPartitionSize, nodeArray, 0, nodeArray.Length, comparerX, comparerY, true, 0);
	}

	/// <summary>
	/// Recursively halves nodes[start, end) until each part holds at most maxPartitionSize nodes,
	/// sorting each part on the current axis before cutting. Example, 401 nodes with max 200: span
	/// 400 splits into 200 nodes, which become one part, and 201 nodes, which split into 100 and
	/// 101. That gives indices 0, 1, 2 and returns nextIndex + 3.
	/// </summary>
	internal virtual int AssignPartitionIndices(INodeMap partitionMap, int maxPartitionSize, Node[] nodes, int start, int end, IComparer<object> comparerX, IComparer<object> comparerY, bool splitByX, int nextIndex)
	{
		int span = end - start - 1;
		// Span is the node count minus one, so a range of exactly maxPartitionSize nodes still
		// forms one partition; an empty range also uses up one index.
		if (span < maxPartitionSize)
		{
			for (int i = start; i < end; i++)
			{
				partitionMap.SetInt(nodes[i], nextIndex);
			}
			nextIndex++;
		}
		else
		{
			IComparer<object> comparer = splitByX ? comparerX : comparerY;
			ArrayUtilities.SortArrayRange(nodes, start, end, comparer);
			int half = span / 2;
			nextIndex = this.AssignPartitionIndices(partitionMap, maxPartitionSize, nodes, start, start + half, comparerX, comparerY, !splitByX, nextIndex);
			nextIndex = this.AssignPartitionIndices(partitionMap, maxPartitionSize, nodes, start + half, end, comparerX, comparerY, !splitByX, nextIndex);
		}
		return nextIndex;
	}

	/// <summary>
	/// Averages widths and heights together: nodes 30x10 and 50x30 give (30 + 10 + 50 + 30) / 4 =
	/// 30; an empty graph gives 0.
	/// </summary>
	internal virtual double GetAverageNodeSize(LayoutGraph graph)
	{
		double sum = 0.0;
		if (graph.Empty)
		{
			return 0.0;
		}
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			sum += graph.GetWidth(nodeCursor.Node);
			sum += graph.GetHeight(nodeCursor.Node);
			nodeCursor.Next();
		}
		return sum / (2.0 * graph.N);
	}

	/// <summary>
	/// Boundary nodes are endpoints of edges that join different partitions. Cell sizes are tried
	/// at the average node size, then halved while above 10 and doubled while below 1000; for an
	/// average of 40 these are 20, 80, 160, 320 and 640. The size with the fewest rectangles is
	/// kept, and the earlier one wins a tie. Returns null when the first cover is empty.
	/// </summary>
	internal virtual IObjectSet FindBestPartitioning(LayoutGraph graph, IDataProvider partitionProvider)
	{
		double averageSize = this.GetAverageNodeSize(graph);
		INodeMap boundaryNodeMap = Maps.CreateIndexNodeMap(new bool[graph.N]);
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (partitionProvider.GetInt(edge.Source) != partitionProvider.GetInt(edge.Target))
			{
				boundaryNodeMap.SetBool(edge.Source, true);
				boundaryNodeMap.SetBool(edge.Target, true);
			}
			edgeCursor.Next();
		}
		IObjectSet cover = this.CreateRectangleCover(graph, boundaryNodeMap, averageSize);
		if (cover == null)
		{
			return null;
		}
		double bestCellSize = averageSize;
		double bestCount = cover.Count;
		for (double cellSize = averageSize / 2.0; cellSize > 10.0; cellSize /= 2.0)
		{
			cover = this.CreateRectangleCover(graph, boundaryNodeMap, cellSize);
			if (cover != null && cover.Count < bestCount)
			{
				bestCount = cover.Count;
				bestCellSize = cellSize;
			}
		}
		for (double cellSize = averageSize * 2.0; cellSize < 1000.0; cellSize *= 2.0)
		{
			cover = this.CreateRectangleCover(graph, boundaryNodeMap, cellSize);
			if (cover != null && cover.Count < bestCount)
			{
				bestCount = cover.Count;
				bestCellSize = cellSize;
			}
		}
		return this.CreateRectangleCover(graph, boundaryNodeMap, bestCellSize);
	}

	/// <summary>
	/// Builds a cover from grid cells aligned to multiples of cellSize. Cells touched by boundary
	/// nodes are collected first. Cells touched only by other nodes become cover rectangles, and
	/// the result is then merged by rows and columns. Returns null when nothing is covered.
	/// </summary>
	internal virtual IObjectSet CreateRectangleCover(LayoutGraph graph, IDataProvider boundaryNodes, double cellSize)
	{
		IObjectSet cover = new HashSet();
		IObjectSet boundaryCells = new HashSet();
		Rectangle2D cell = new Rectangle2D();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (boundaryNodes.GetBool(node))
			{
				double x = graph.GetX(node);
				double y = graph.GetY(node);
				double width = graph.GetWidth(node);
				double height = graph.GetHeight(node);
				// Cell columns start at the truncated multiple below x: cellSize 20 and a node at
				// x = 35 of width 30 give columns 20, 40 and 60.
				for (double cellX = LangSupport.TruncateToInt(x / cellSize) * cellSize; cellX < x + width; cellX += cellSize)
				{
					for (double cellY = LangSupport.TruncateToInt(y / cellSize) * cellSize; cellY < y + height; cellY += cellSize)
					{
						cell.SetFrame(cellX, cellY, cellSize, cellSize);
						if (!boundaryCells.Contains(cell))
						{
							boundaryCells.TryAdd(cell.Bounds2D);
						}
					}
				}
			}
			nodeCursor.Next();
		}
		INodeCursor nodeCursor2 = graph.GetNodeCursor();
		while (nodeCursor2.Ok)
		{
			Node node2 = nodeCursor2.Node;
			if (!boundaryNodes.GetBool(node2))
			{
				double x2 = graph.GetX(node2);
				double y2 = graph.GetY(node2);
				double width2 = graph.GetWidth(node2);
				double height2 = graph.GetHeight(node2);
				bool overlapsBoundary = false;
				// At the first cell shared with a boundary node, scanning stops and the node's own
				// bounds are added instead; cells added before that stay in the cover.
				for (double cellX = LangSupport.TruncateToInt(x2 / cellSize) * cellSize; !overlapsBoundary && cellX < x2 + width2; cellX += cellSize)
				{
					for (double cellY = LangSupport.TruncateToInt(y2 / cellSize) * cellSize; cellY < y2 + height2; cellY += cellSize)
					{
						cell.SetFrame(cellX, cellY, cellSize, cellSize);
						if (boundaryCells.Contains(cell))
						{
							overlapsBoundary = true;
							break;
						}
						if (!cover.Contains(cell))
						{
							cover.TryAdd(cell.Bounds2D);
						}
					}
				}
				if (overlapsBoundary)
				{
					cell.SetFrame(x2, y2, width2, height2);
					cover.TryAdd(cell.Bounds2D);
				}
			}
			nodeCursor2.Next();
		}
		if (CollectionExtensions.IsEmptyCollection<object>(cover))
		{
			return null;
		}
		Rectangle2D[] array = (Rectangle2D[])CollectionExtensions.CopyToArray<object>(cover, new Rectangle2D[cover.Count]);
		ArrayUtilities.SortArrayWithComparer(array, new PartitionedEdgeRoutingStage.RectangleByYThenXComparer());
		Rectangle2D current = array[0];
		// Rectangles sorted by top then left are merged in a row when one's right edge meets the
		// next's left edge at the same top.
		for (int i = 1; i < array.Length; i++)
		{
			Rectangle2D next = array[i];
			if (current.MaxX == next.MinX && current.MinY == next.MinY)
			{
				// Both rectangles leave the set before current is widened and is added back
				// afterwards, so the set holds only the merged rectangle.
				cover.Remove(current);
				cover.Remove(next);
				current.SetFrame(current.left, current.top, current.width + next.width, current.height);
				cover.TryAdd(current);
			}
			else
			{
				current = next;
			}
		}
		array = (Rectangle2D[])CollectionExtensions.CopyToArray<object>(cover, new Rectangle2D[cover.Count]);
		ArrayUtilities.SortArrayWithComparer(array, new PartitionedEdgeRoutingStage.RectangleByXThenYComparer());
		current = array[0];
		for (int j = 1; j < array.Length; j++)
		{
			Rectangle2D next = array[j];
			// A column merge also needs equal left and right edges, so only rectangles of the same
			// width are stacked.
			if (current.MaxY == next.MinY && current.MinX == next.MinX && current.MaxX == next.MaxX)
			{
				cover.Remove(current);
				cover.Remove(next);
				current.SetFrame(current.left, current.top, current.width, current.height + next.height);
				cover.TryAdd(current);
			}
			else
			{
				current = next;
			}
		}
		return cover;
	}

	/// <summary>
	/// Partitions only when the router routes all edges and the node count plus edge count reaches
	/// PartitionThreshold.
	/// </summary>
	internal virtual bool ShouldPartition(LayoutGraph graph, OrthogonalEdgeRouter router)
	{
		if (router.RoutingScope != Scope.RouteAllEdges)
		{
			return false;
		}
		if (graph.N + graph.E < this.PartitionThreshold)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Orders rectangles by top, then left, so rectangles of one row sit side by side for the
	/// horizontal merge.
	/// </summary>
	private sealed class RectangleByYThenXComparer : IComparer<object>
	{
		public RectangleByYThenXComparer()
		{
		}

		public int Compare(object edge1, object edge2)
		{
			Rectangle2D first = (Rectangle2D)edge1;
			Rectangle2D second = (Rectangle2D)edge2;
			int result = Comparers.Compare(first.top, second.top);
			if (result != 0)
			{
				return result;
			}
			result = Comparers.Compare(first.left, second.left);
			return result;
		}
	}

	/// <summary>
	/// Orders rectangles by left, then top, so rectangles of one column sit one above the other for
	/// the vertical merge.
	/// </summary>
	private sealed class RectangleByXThenYComparer : IComparer<object>
	{
		public RectangleByXThenYComparer()
		{
		}

		public int Compare(object edge1, object edge2)
		{
			Rectangle2D first = (Rectangle2D)edge1;
			Rectangle2D second = (Rectangle2D)edge2;
			int result = Comparers.Compare(first.left, second.left);
			if (result != 0)
			{
				return result;
			}
			result = Comparers.Compare(first.top, second.top);
			return result;
		}
	}

	/// <summary>
	/// Orders nodes by one coordinate, chosen by SortByX, and breaks ties with the other
	/// coordinate, so sorting before a split is deterministic for nodes in distinct positions.
	/// </summary>
	internal class CoordinateOrderComparer : IComparer<object>
	{
		internal LayoutGraph Graph;

		internal bool SortByX;

		internal CoordinateOrderComparer(LayoutGraph graph, bool sortByX)
		{
			this.Graph = graph;
			this.SortByX = sortByX;
		}

		public virtual int Compare(object edge1, object edge2)
		{
			Node node1 = (Node)edge1;
			Node node2 = (Node)edge2;
			int num = this.SortByX ? Comparers.Compare(this.Graph.GetX(node1), this.Graph.GetX(node2)) : Comparers.Compare(this.Graph.GetY(node1), this.Graph.GetY(node2));
			if (num != 0)
			{
				return num;
			}
			num = !this.SortByX ? Comparers.Compare(this.Graph.GetX(node1), this.Graph.GetX(node2)) : Comparers.Compare(this.Graph.GetY(node1), this.Graph.GetY(node2));
			return num;
		}
	}
}
