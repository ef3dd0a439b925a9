/*
 * Hides edges whose two end nodes share a layer, then works out how those edges are routed above
 * or below the layer and how much room they need. HideSameLayerEdge records each hidden edge in a
 * shared marked list, and RestoreEdges later empties that list and unhides the edges.
 * ResolvePortConflicts and AssignDirectSameLayerEdges pick a side or direct west/east ports for
 * the edges, and the border methods merge their routes into border lines. SetSameLayerBorderValues
 * adds an item per edge to a FrontierPacker. RouteSameLayerEdges reads back the same packer's
 * positions and bends the edges, while ComputeSameLayerBounds routes edges between two given nodes
 * with its own packer. ApplyOptions sets the shared distance, thickness and overlap settings that
 * these methods read.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using EdgeList = zaldaNia.Algorithms.EdgeList;
using ILayer = zaldaNia.Layout.Hierarchic.ILayer;
using ILayers = zaldaNia.Layout.Hierarchic.ILayers;
using ILayoutDataProvider = zaldaNia.Layout.Hierarchic.ILayoutDataProvider;
using LayoutGraph = zaldaNia.Layout.LayoutGraph;
using INodeLayout = zaldaNia.Layout.INodeLayout;
using IEdgeLayout = zaldaNia.Layout.IEdgeLayout;
using PortConstraint = zaldaNia.Layout.PortConstraint;
using PortSide = zaldaNia.Layout.PortSide;
using NodeHalo = zaldaNia.Layout.NodeHalo;
using LabelLayoutData = zaldaNia.Layout.LabelLayoutData;
using RoutingStyle = zaldaNia.Layout.Hierarchic.RoutingStyle;
using IEdgeData = zaldaNia.Layout.Hierarchic.IEdgeData;
using EdgeDataType = zaldaNia.Layout.Hierarchic.EdgeDataType;
using EdgeLayoutDescriptor = zaldaNia.Layout.Hierarchic.EdgeLayoutDescriptor;
using EdgeRoutingStyle = zaldaNia.Layout.Hierarchic.EdgeRoutingStyle;
using INodeData = zaldaNia.Layout.Hierarchic.INodeData;
using NodeDataType = zaldaNia.Layout.Hierarchic.NodeDataType;
using LayerType = zaldaNia.Layout.Hierarchic.LayerType;
using IItemFactory = zaldaNia.Layout.Hierarchic.IItemFactory;
using HierarchicLayoutCore = zaldaNia.Layout.Hierarchic.HierarchicLayoutCore;

/**
 * Provides the same layer edge handling for the hierarchic coordinate assignment and routing.
 */
class SameLayerEdgeHandler
{
	/// <summary>
	/// Configuration keys read by ApplyOptions: the minimum edge distance, the default thickness
	/// and the layer overlap flag.
	/// </summary>
	const string MINIMUM_EDGE_DISTANCE_DP_KEY_SLS = "SameLayerEdgeSupport.minimumEdgeDistance";
	const string EDGE_THICKNESS_DP_KEY_SLS = "SameLayerEdgeSupport.defaultThickness";
	const string LAYER_OVERLAP_ALLOWED_DP_KEY = "y.layout.hierarchic.incremental.HierarchicLayouter.layerOverlapAllowed";

	/// <summary>
	/// Receives every edge hidden by HideSameLayerEdge; AssignDirectSameLayerEdges and
	/// ResolvePortConflicts use the factory passed to them instead.
	/// </summary>
	readonly IItemFactory myItemFactory;
	/// <summary>
	/// Grid that snaps half thicknesses and the final horizontal extent in ComputeSameLayerBounds;
	/// it is also passed to the constructor of the FrontierPacker created there.
	/// </summary>
	readonly GridSnapper myCoordinateAssignment;
	/// <summary>
	/// Measures edge labels and supplies node label groups; when null, ComputeSameLayerBorders,
	/// ComputeSameLayerBounds and HasConnectorLabel treat every label as absent.
	/// </summary>
	readonly EdgeLabelPlacer myLabelLayouter;
	/// <summary>
	/// Holds every edge hidden through HideSameLayerEdge, in hiding order; RestoreEdges drains it
	/// and SameLayerEdges exposes it.
	/// </summary>
	readonly EdgeList myMarkedEdges;
	readonly ILayoutDataProvider myLayoutDataProvider;
	/// <summary>
	/// Decides which edges are recursive dummies; such edges keep their fallback side in
	/// ResolvePortConflicts and never get direct ports.
	/// </summary>
	readonly RecursiveEdgeStage myInplaceLabelPlacementLayouter;
	/// <summary>
	/// Used by GetEdgeThickness when no edge data exists; it stays zero until ApplyOptions supplies
	/// a value.
	/// </summary>
	double myDefaultThickness;
	/// <summary>
	/// While false, AddSameLayerEdgeBorders returns at once.
	/// </summary>
	bool myLayerOverlapAllowed;
	/// <summary>
	/// Base separation used by GetEdgeSeparation for edges without a layout descriptor.
	/// </summary>
	double myMinimumEdgeDistance = 10;//default

	/// <summary>
	/// Stub lengths from GetStubLength for edges without a descriptor: a non-reversed edge gets 10
	/// at its source and 15 at its target, and a reversed edge gets the opposite.
	/// </summary>
	const double DIRECT_SAME_LAYER_EDGES_PORT_OFFSET = 15;
	const double OPPOSED_SAME_LAYER_EDGES_PORT_OFFSET = 10;

	/// <summary>
	/// Only stores the collaborators; the distance keeps its default of 10, and the thickness and
	/// overlap flag keep their defaults until ApplyOptions runs.
	/// </summary>
	public SameLayerEdgeHandler(ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory,
		GridSnapper placementLayoutCoordinateAssignment, EdgeLabelPlacer vpLayoutLabelLayouter, RecursiveEdgeStage labelPlacementSLBLabelLayouter)
	{
		myCoordinateAssignment = placementLayoutCoordinateAssignment;
		myLabelLayouter = vpLayoutLabelLayouter;
		myMarkedEdges = new EdgeList();
		myLayoutDataProvider = layoutDataProvider;
		myItemFactory = itemFactory;
		myInplaceLabelPlacementLayouter = labelPlacementSLBLabelLayouter;
	}
	/// <summary>
	/// Parses some relevant configuration parameters from the given data provider.
	/// </summary>
	/// <param name="configuration">The data provider providing the configuration parameters.</param>
	internal virtual void ApplyOptions(IDictionary<object, object> configuration)
	{
		// A value of any IConvertible type is converted to double; a value of any other type
		// leaves the current setting unchanged.
		object param = configuration[MINIMUM_EDGE_DISTANCE_DP_KEY_SLS];
		if (param is IConvertible)
			MinimumEdgeDistance = LangSupport.ConvertToDouble((IConvertible)param);
		param = configuration[EDGE_THICKNESS_DP_KEY_SLS];
		if (param is IConvertible)
			myDefaultThickness = LangSupport.ConvertToDouble((IConvertible)param);
		param = configuration[LAYER_OVERLAP_ALLOWED_DP_KEY];
		// Unlike the two numeric keys, only a boxed bool is accepted here; a string value is
		// ignored even if it could be converted.
		if (param is bool)
			myLayerOverlapAllowed = LangSupport.ConvertToBoolean((IConvertible)param);
	}
	/**
	 * Hides all edges whose end nodes lie in the same layer.
	 */
	public virtual void AssignSameLayerEdges(LayoutGraph graph)
	{
		// Visits every edge once. An edge whose ends have equal layer indices is hidden and
		// recorded, so later steps see the graph without it.
		IEdgeCursor edges = graph.GetEdgeCursor();
		while (edges.Ok)
		{
			Edge edge = edges.Edge;
			int sourceLayer = myLayoutDataProvider.GetNodeData(edge.Source).Layer;
			int targetLayer = myLayoutDataProvider.GetNodeData(edge.Target).Layer;
			if (sourceLayer == targetLayer)
			{
				HideSameLayerEdge(graph, edge);
			}
			edges.Next();
		}
	}

	public virtual void HideSameLayerEdge(LayoutGraph graph, Edge edge)
	{
		// The containment check avoids hiding an already hidden edge. The edge is still registered
		// with the item factory and added to the marked list, so a repeated call records it twice.
		if (graph.Contains(edge))
			graph.Hide(edge);
		myItemFactory.RegisterSameLayerEdge(edge);
		myMarkedEdges.Add(edge);
	}

	public virtual void ShowEdge(LayoutGraph graph, Edge edge)
	{
		// Only a hidden edge is unhidden, so calling this for a visible edge has no effect.
		if (graph.Contains(edge) == false)
			graph.Unhide(edge);
	}

	/**
	 * Re-introducing former same-layer edges into the graph.
	 */
	public virtual void RestoreEdges(LayoutGraph graph)
	{
		// Each cell is removed from the marked list before its edge is shown, so the list is empty
		// after the walk.
		ListCell currentCell = myMarkedEdges.FirstCell;
		while (currentCell != null)
		{
			myMarkedEdges.RemoveCell(currentCell);
			ShowEdge(graph, (Edge) (currentCell.Info));
			currentCell = currentCell.Succ();
		}
	}

	/**
	 * Raises the given border line below the same-layer edges of the given node
	 * if layers may overlap.
	 */
	public virtual void AddSameLayerEdgeBorders(LayoutGraph graph, ILayoutDataProvider rm,
		BorderLine bborder, Node n, INodeLayout layout, INodeData nData, double yOffset, bool upperSameLayerEdge)
	{
		// Nothing is raised when layers may not overlap or when the node has no same-layer edges.
		if (!myLayerOverlapAllowed || nData.SameLayerEdgeCount() <= 0) return;

		ListCell currentCell = nData.FirstSameLayerEdgeCell;
		while (null != currentCell)
		{
			Edge e = (Edge)currentCell.Info;
			YPoint sPoint = graph.GetSourcePointAbs(e);
			YPoint tPoint = graph.GetTargetPointAbs(e);
			// An edge counts only when upper edges are requested, the edge itself is not marked
			// upper, and n is its left end if the source lies left of the target, otherwise its
			// right end. Example: source (0,50), target (100,40), n the source: the range 0..100
			// gets a minimum of 40 plus yOffset.
			if (upperSameLayerEdge && !IsUpperSameLayerEdge(rm, e) && ((sPoint.X < tPoint.X) == (e.Source == n)))
			{
				bborder.SetMinValue(Math.Min(sPoint.X, tPoint.X), Math.Max(sPoint.X, tPoint.X),
					Math.Min(sPoint.Y, tPoint.Y) + yOffset);
			}
			currentCell = currentCell.Succ();
		}
	}

	/**
	 * Merges the routes of the same-layer edges of the given layer into the given border line.
	 *
	 * @param graph The current graph.
	 * @param externalBorderLine The border line the edge routes are merged into.
	 * @param layer The current layer.
	 * @param rm The data provider.
	 * @param yOffset The offset added to the points of direct same layer edges.
	 * @param mirroredNodes Maps edges to the nodes whose position translates their bends.
	 */
	internal virtual void ComputeSameLayerBorders(LayoutGraph graph, BorderLine externalBorderLine, ILayer layer,
		ILayoutDataProvider rm, double yOffset, IDictionary<object, object> mirroredNodes)
	{
		// Each same-layer edge of the layer becomes a polyline, shifted down by its label height,
		// and is merged into the external border as a maximum.
		IToggleable sameLayerEdges = layer.SameLayerEdges.GetForwardIterator();
		while (sameLayerEdges.IsEnabled())
		{
			Edge sl = (Edge) sameLayerEdges.GetValue();
			IEdgeData slData = rm.GetEdgeData(sl);
			IEdgeLayout slLayout = graph.GetEdgeLayout(sl);
			int pointCount = slLayout.PointCount();
			// A direct same-layer edge uses its absolute port points, its bends and yOffset. Any
			// other edge needs at least two bends and uses only those bends, without yOffset.
			if (slData.Type == EdgeDataType.DirectSameLayerEdge)
			{
				double dx = 0;
				double dy = 0;
				// For an edge listed in mirroredNodes, dx and dy translate its bends by the bus
				// node's position minus its stored offsets. Example: node at (200,80) with offsets
				// 50 and 30 gives dx 150 and dy 50.
				if (mirroredNodes.ContainsKey(sl))
				{
					Node unlabeled = (Node)mirroredNodes[sl];
					NodeDataTypes.BusNodeData nodeDescriptor =
						(NodeDataTypes.BusNodeData) rm.GetNodeData(unlabeled);
					INodeLayout unlabeledLayout = graph.GetNodeLayout(unlabeled);

					dx = unlabeledLayout.X - nodeDescriptor.firstOffset;
					dy = unlabeledLayout.Y - nodeDescriptor.secondOffset;
				}
				// Two points more for the source and the target.
				ObjectArrayList points = new ObjectArrayList(pointCount + 2);

				YPoint sourcePoint = graph.GetSourcePointAbs(sl);
				YPoint targetPoint = graph.GetTargetPointAbs(sl);
				double sx = sourcePoint.X;
				double tx = targetPoint.X;
				// MeasureLabels fills labelBB; only index 1 is used here, as the amount each point
				// is pushed down.
				double[] labelBB = new double[2];
				if (myLabelLayouter != null)
				{
					myLabelLayouter.MeasureLabels(graph, sl, 0, labelBB, true, (sx < tx), rm);
				}
				double labelHeight = labelBB[1];

				// Points are ordered from the left end to the right end, so the bend order is
				// reversed when the source lies right of the target.
				if (sx < tx)
				{
					points.Add(new YPoint(sourcePoint.X, sourcePoint.Y + labelHeight + yOffset));
					for (int i = 0; i < pointCount; i++)
					{
						YPoint sameLayerPoints = slLayout.GetPoint(i);
						points.Add(new YPoint(dx + sameLayerPoints.X,
							dy + sameLayerPoints.Y + labelHeight + yOffset));
					}
					points.Add(new YPoint(targetPoint.X, targetPoint.Y + labelHeight + yOffset));
				}
				else
				{
					points.Add(new YPoint(targetPoint.X, targetPoint.Y + labelHeight + yOffset));
					for (int i = pointCount - 1; 0 <= i; i--)
					{
						YPoint sameLayerPoints = slLayout.GetPoint(i);
						points.Add(new YPoint(dx + sameLayerPoints.X,
							dy + sameLayerPoints.Y + labelHeight + yOffset));
					}
					points.Add(new YPoint(sourcePoint.X, sourcePoint.Y + labelHeight + yOffset));
				}
				BorderLine sl_border = ComputePolygonBoundaries(points);
				externalBorderLine.MergeWithMax(sl_border);
			}
			else if (pointCount >= 2)
			{
				// Without port points, the first and last bend serve as the two ends, and their x
				// values set the direction.
				ObjectArrayList points = new ObjectArrayList(pointCount);

				double sx = slLayout.GetPoint(0).X;
				double tx = slLayout.GetPoint(pointCount - 1).X;

				double[] labelBB = new double[2];
				if (myLabelLayouter != null)
				{
					myLabelLayouter.MeasureLabels(graph, sl, 0, labelBB, true, (sx < tx), rm);
				}
				double labelHeight = labelBB[1];

				if (sx < tx)
				{
					for (int i = 0; i < pointCount; i++)
					{
						YPoint p = slLayout.GetPoint(i);
						points.Add(new YPoint(p.X, p.Y + labelHeight));
					}
				}
				else
				{
					for (int i = pointCount - 1; 0 <= i; i--)
					{
						// add points in reversed order if source is after target.
						YPoint p = slLayout.GetPoint(i);
						points.Add(new YPoint(p.X, p.Y + labelHeight));
					}
				}
				BorderLine sl_border = ComputePolygonBoundaries(points);
				externalBorderLine.MergeWithMax(sl_border);
			}
		}
	}

	/// <summary>
	/// Builds the upper envelope of a polyline. Each segment with distinct x ends becomes a sloped
	/// piece starting at its left end and is merged into the total by maximum. Vertical segments
	/// add nothing, and an empty list returns null.
	/// </summary>
	BorderLine ComputePolygonBoundaries(IList<object> points)
	{
		if (CollectionExtensions.IsEmptyCollection<object>(points))
		{
			return null;
		}
		// Both lines start at Double.MinValue, so merging by maximum keeps only the values that
		// segments actually set.
		BorderLine totalBorderLine = new BorderLine(Double.MinValue);
		BorderLine currentBorderLine = new BorderLine(Double.MinValue);

		// Compute boundaries of segments from points
		YPoint previousPoint = null;
		IToggleable iter = CollectionExtensions.AsIterator<object>(points);
		while (iter.IsEnabled())
		{
			YPoint currentPoint = (YPoint) iter.GetValue();
			if (previousPoint != null)
			{
				double maxX = Math.Max(previousPoint.X, currentPoint.X);
				double minX = Math.Min(previousPoint.X, currentPoint.X);
				if (minX != maxX)
				{
					double startY = (previousPoint.X < currentPoint.X) ? previousPoint.Y : currentPoint.Y;
					double endY = (previousPoint.X < currentPoint.X) ? currentPoint.Y : previousPoint.Y;
					// Slope per unit of x from the left end. Example: segment (0,10) to (20,30)
					// gives (30-10)/20 = 1, starting at y 10 over 0..20.
					double gradient = (endY == startY) ? 0 : ((endY - startY) / (maxX - minX));
					currentBorderLine.SetSloped(minX, maxX, startY, gradient);
					totalBorderLine.MergeWithMax(currentBorderLine);
					// Resets the scratch line to MinValue across the whole axis, so one segment's
					// piece does not carry into later merges.
					currentBorderLine.SetValue(Double.MinValue, Double.MaxValue, Double.MinValue);
				}
			}
			previousPoint = currentPoint;
		}
		return totalBorderLine;
	}

	/**
	 * Counts the same-layer edges between real nodes whose ports allow a side connection and
	 * sets their fallback side from the edges crossed between their end nodes.
	 */
	public virtual int ResolvePortConflicts(LayoutGraph graph, ILayers layers, ILayoutDataProvider rm,
		IItemFactory itemFactory)
	{
		// Counts every edge that passes all the filters below; the return value is that count, not
		// the number of edges whose fallback side changed.
		int direct = 0;
		// Holds the cells of the nodes already visited in the current layer, in visit order, so an
		// earlier node's cell can be found by its position; it is cleared for each layer.
		IList<object> labeledNodesAtLayer = new ObjectArrayList(120);
		for (int i = 0; i < layers.Size(); i++)
		{
			ILayer layer = layers.GetLayer(i);
			// Label layers are skipped entirely.
			if (layer.Type == LayerType.Label)
				continue;
			labeledNodesAtLayer.Clear();
			for (ListCell currentCell = layer.List.FirstCell;
				currentCell != null; currentCell = currentCell.Succ())
			{
				Node node = (Node) currentCell.Info;
				INodeData nodeData = rm.GetNodeData(node);
				if (nodeData.SameLayerEdgeCount() > 0)
				{
					for (ListCell sameLayerCell = nodeData.FirstSameLayerEdgeCell;
						sameLayerCell != null; sameLayerCell = sameLayerCell.Succ())
					{
						Edge edge = (Edge) sameLayerCell.Info;
						IEdgeData edgeData = rm.GetEdgeData(edge);
						// Skips direct edges, edges at nodes with a label group, edges whose
						// opposite node is not normal, group begin, group end or group proxy, and
						// edges whose port constraints allow neither east, west nor any side.
						if (edgeData.Type == EdgeDataType.DirectSameLayerEdge) continue;
						if (myLabelLayouter.GetNodeLabelGroup(edge.Source) != null || myLabelLayouter.GetNodeLabelGroup(edge.Target) != null)
							continue;
						Node opposite = edge.Opposite(node);
						INodeData oppositeData = rm.GetNodeData(opposite);
						if (oppositeData.Type != NodeDataType.Normal && oppositeData.Type != NodeDataType.GroupBegin
							&& oppositeData.Type != NodeDataType.GroupEnd
							&& oppositeData.Type != NodeDataType.ProxyForEdgeAtGroup) continue;
						int position = rm.GetNodeData(opposite).Position;
						// If the opposite node's position is not yet stored, that node was not
						// visited before the current one, and the edge is skipped here.
						if (labeledNodesAtLayer.Count <= position) continue;
						PortConstraint sourcePC = edgeData.SourcePortConstraint;
						if (sourcePC != null && !sourcePC.AtAnySide && !sourcePC.AtEast && !sourcePC.AtWest) continue;
						PortConstraint targetPC = edgeData.TargetPortConstraint;
						if (targetPC != null && !targetPC.AtAnySide && !targetPC.AtEast && !targetPC.AtWest) continue;
						direct++;
						// nodes between the opposite and the current node are inspected.
						ListCell cellPos = (ListCell) labeledNodesAtLayer[position];
						ListCell startCell = cellPos;
						ListCell endCell = currentCell;
						if (edge.Source == opposite)
						{
							if (!(sourcePC != null && sourcePC.AtWest))
								startCell = cellPos.Succ();
							if (targetPC != null && targetPC.AtEast)
								endCell = endCell.Succ();
						}
						else
						{
							if (!(targetPC != null && targetPC.AtWest))
								startCell = cellPos.Succ();
							if (sourcePC != null && sourcePC.AtEast)
								endCell = endCell.Succ();
						}
						// innerEdges sums the in-degrees and outerEdges the out-degrees of the
						// nodes in the span. A same-layer edge of such a node whose other end lies
						// before the opposite position, or beyond the visited count, adds to inner
						// if marked upper, otherwise to outer.
						int innerEdges = 0, outerEdges = 0;
						for (ListCell lstCell = startCell; lstCell != endCell; lstCell = lstCell.Succ())
						{
							Node innerNode = (Node) lstCell.Info;
							innerEdges += innerNode.InDegree;
							outerEdges += innerNode.OutDegree;
							INodeData innerNodeData = rm.GetNodeData(innerNode);
							if (innerNodeData.SameLayerEdgeCount() <= 0)
								continue;
							for (ListCell cell = innerNodeData.FirstSameLayerEdgeCell; cell != null; cell = cell.Succ())
							{
								Edge adjacentEdge = (Edge) cell.Info;
								Node oppositeOfAdjacentEdge = adjacentEdge.Opposite(innerNode);
								int oppositePosition = rm.GetNodeData(oppositeOfAdjacentEdge).Position;
								if (oppositePosition < position || oppositePosition > labeledNodesAtLayer.Count)
								{
									if (rm.GetEdgeData(adjacentEdge).UpperSameLayerEdge)
										innerEdges++;
									else
										outerEdges++;
								}
							}
						}
						// A tie leaves the fallback unchanged. Otherwise the fallback becomes
						// upper when fewer inner than outer edges were found; for example, 2 inner
						// and 5 outer set it to true.
						if (innerEdges == outerEdges) continue; // no change

						Edge associatedEdge = edgeData.AssociatedEdge ?? edge;
						if (!myInplaceLabelPlacementLayouter.IsRecursiveDummyEdge(associatedEdge))
						{
							edgeData.FallbackUpperSameLayerEdge = innerEdges < outerEdges;
						}
					}
				}
				// The cell is added after its edges are handled, so a lookup at this node's own
				// position is never found during that handling.
				labeledNodesAtLayer.Add(currentCell);
			}
		}
		return direct;
	}

	/**
	 * Registers the same-layer edges of the given layer with the given packer, together with
	 * the bounds their horizontal segment must respect.
	 */
	public virtual void SetSameLayerBorderValues(LayoutGraph graph, FrontierPacker rm, ILayer layer,
		ILayoutDataProvider ldp, bool upperSameLayerEdge, double yOffset)
	{
		// Each same-layer edge is handled once, from its source, and only when its upper flag
		// matches. It gets a packer item spanning its x ends, plus the bound its horizontal
		// segment must keep.
		for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
		{
			Node n = (Node) cell.Info;
			INodeData nData = ldp.GetNodeData(n);
			if (nData.SameLayerEdgeCount() <= 0) continue;

			for (ListCell nslEdgeCell = nData.FirstSameLayerEdgeCell;
				nslEdgeCell != null; nslEdgeCell = nslEdgeCell.Succ())
			{
				Edge nslEdge = (Edge) nslEdgeCell.Info;
				if (nslEdge.Source != n || upperSameLayerEdge != IsUpperSameLayerEdge(ldp, nslEdge))
					continue; // avoid processing an edge twice
				// For upper edges minMoveDownDist starts at MaxValue and each end can only lower
				// it. For lower edges minMoveUpDist starts at MinValue and each end can only raise
				// it. An end that is neither an east/west port nor a real node leaves the bound
				// unchanged.
				double minMoveDownDist = Double.MaxValue, minMoveUpDist = Double.MinValue;

				IEdgeData nslEdgeData = ldp.GetEdgeData(nslEdge);
				if (nslEdgeData.Type == EdgeDataType.DirectSameLayerEdge)
					continue;

				YPoint sPoint;
				PortConstraint sourcePC = nslEdgeData.SourcePortConstraint;
				// With an east or west source port, the first bend is taken as the start point and
				// its y plus yOffset becomes the bound.
				if (sourcePC != null &&
					(sourcePC.Side == PortSide.East || sourcePC.Side == PortSide.West))
				{
					// the first bend must not change to not disturb port-assignment
					sPoint = graph.GetEdgeLayout(nslEdge).GetPoint(0);
					if (upperSameLayerEdge)
						minMoveDownDist = sPoint.Y + yOffset;
					else
						minMoveUpDist = sPoint.Y + yOffset;
				}
				else
				{
					// Otherwise the absolute source port is the start, and for a real node the
					// bound keeps the stub length and the halo clear. Example: port y 100, yOffset
					// 0, stub 10 and halo top 5 give an upper bound of 85.
					sPoint = graph.GetSourcePointAbs(nslEdge);
					INodeData srcData = ldp.GetNodeData(nslEdge.Source);
					if (upperSameLayerEdge)
					{
						if (IsRealNode(srcData))
						{
							minMoveDownDist = sPoint.Y + yOffset
								- GetStubLength(ldp, nslEdge, true) - GetHalo(srcData).Top;
						}
					}
					else
					{
						if (IsRealNode(srcData))
						{
							minMoveUpDist = sPoint.Y + GetStubLength(ldp, nslEdge, true)
								+ GetHalo(srcData).Bottom;
						}
					}
				}
				YPoint tPoint;
				PortConstraint targetPC = nslEdgeData.TargetPortConstraint;
				if (targetPC != null && (targetPC.Side == PortSide.East || targetPC.Side == PortSide.West))
				{
					IEdgeLayout nslLayout = graph.GetEdgeLayout(nslEdge);
					tPoint = nslLayout.GetPoint(nslLayout.PointCount() - 1);
					if (upperSameLayerEdge)
						minMoveDownDist = Math.Min(minMoveDownDist, tPoint.Y + yOffset);
					else
						minMoveUpDist = Math.Max(minMoveUpDist, tPoint.Y + yOffset);
				}
				else
				{
					tPoint = graph.GetTargetPointAbs(nslEdge);
					INodeData tgtData = ldp.GetNodeData(nslEdge.Target);
					if (upperSameLayerEdge)
					{
						if (IsRealNode(tgtData))
						{
							minMoveDownDist = Math.Min(
								minMoveDownDist, tPoint.Y + yOffset
								- GetStubLength(ldp, nslEdge, false) - GetHalo(tgtData).Top);
						}
					}
					else
					{
						if (IsRealNode(tgtData))
						{
							minMoveUpDist = Math
								.Max(minMoveUpDist, tPoint.Y + GetStubLength(ldp, nslEdge, false)
								+ GetHalo(tgtData).Bottom);
						}
					}
				}

				// The item gets equal spacing on both sides, the measured label box, both x ends
				// with the negated upper flag, a flag for edges that are not orthogonal, and the
				// edge's octilinear segment length.
				double minDist = GetEdgeSeparation(graph, ldp, nslEdge);
				double[] labelBB = new double[2];
				myLabelLayouter.MeasureLabels(graph, nslEdge, 0, labelBB, true, (sPoint.X < tPoint.X), ldp);
				double edgeThickness = GetEdgeThickness(nslEdge, ldp);
				FrontierPacker.LabelItem edgeItem = rm.AddItemCore(nslEdge, edgeThickness, minDist, minDist,
					labelBB[0], labelBB[1], sPoint.X, !upperSameLayerEdge, tPoint.X, !upperSameLayerEdge,
					!AvoidBendPoints(ldp, nslEdge),
					HierarchicLayoutCore.GetOctilinearSegmentLength(ldp.GetEdgeData(nslEdge)));
				// An upper edge caps the item with maxBound, and a lower edge floors it with
				// minBound.
				if (upperSameLayerEdge)
					edgeItem.maxBound = minMoveDownDist;
				else
					edgeItem.minBound = minMoveUpDist;
			}
		}
	}

	/// <summary>
	/// The node data must also implement INodeDataWriter, because the cast throws otherwise.
	/// </summary>
	static NodeHalo GetHalo(INodeData nodeData)
	{
		return ((INodeDataWriter) nodeData).Halo();
	}

	/// <summary>
	/// Only normal and group nodes count as real, so ends at group begin, group end or proxy nodes
	/// set no halo bound.
	/// </summary>
	static bool IsRealNode(INodeData nodeData)
	{
		return nodeData.Type == NodeDataType.Normal || nodeData.Type == NodeDataType.Group;
	}

	/**
	 * Returns the minimum length of the first or last segment of the given edge at the
	 * given end.
	 */
	double GetStubLength(ILayoutDataProvider ldp, Edge edge, bool atSource)
	{
		// A reversed edge swaps its first and last segments, so its source end uses the
		// descriptor's last segment length.
		IEdgeData edgeData = ldp.GetEdgeData(edge);
		EdgeLayoutDescriptor descriptor = edgeData.EdgeLayoutDescriptor;
		if (descriptor != null)
		{
			if (atSource)
			{
				return !edgeData.Reversed ? descriptor.MinimumFirstSegmentLength : descriptor.MinimumLastSegmentLength;
			}
			return !edgeData.Reversed ? descriptor.MinimumLastSegmentLength : descriptor.MinimumFirstSegmentLength;
		}
		// Without a descriptor the constants apply; for example, a non-reversed edge gets 10 at
		// its source and 15 at its target.
		if (atSource)
		{
			return !edgeData.Reversed ? OPPOSED_SAME_LAYER_EDGES_PORT_OFFSET : DIRECT_SAME_LAYER_EDGES_PORT_OFFSET;
		}
		return !edgeData.Reversed ? DIRECT_SAME_LAYER_EDGES_PORT_OFFSET : OPPOSED_SAME_LAYER_EDGES_PORT_OFFSET;
	}

	YDimension GetPortSize(Graph graph)
	{
		// Reads the port size stored for the whole graph under the node port size key, or null if
		// no such provider is registered.
		IDataProvider provider = graph.GetDataProvider(HierarchicLayoutCore.NodePortSizeDpKey);
		if (provider == null)
		{
			return null;
		}
		return (YDimension) provider.Get(graph);
	}

	protected virtual double GetEdgeSeparation(LayoutGraph graph, ILayoutDataProvider ldp, Edge edge)
	{
		// An edge touching a group proxy gets half the port height added. Example: port height 8
		// and a descriptor distance of 10 give 14; without a descriptor, myMinimumEdgeDistance is
		// the base.
		double extra = 0;
		YDimension portSize = GetPortSize(graph);
		if (portSize != null)
		{
			NodeDataType sourceType = ldp.GetNodeData(edge.Source).Type;
			NodeDataType targetType = ldp.GetNodeData(edge.Target).Type;
			if (sourceType == NodeDataType.ProxyForEdgeAtGroup || targetType == NodeDataType.ProxyForEdgeAtGroup)
			{
				extra = portSize.HeightValue * 0.5;
			}
		}
		EdgeLayoutDescriptor descriptor = ldp.GetEdgeData(edge).EdgeLayoutDescriptor;
		return extra + (descriptor != null ? descriptor.MinimumDistance : myMinimumEdgeDistance);
	}

	/**
	 * Routes the given same-layer edges between the two given nodes and returns the
	 * area they need, or null if there are no edges.
	 */
	public virtual Rectangle2D ComputeSameLayerBounds(LayoutGraph graph, ILayoutDataProvider ldp, Node srcNode,
		Node tgtNode, IList<object> edges, double labelHeight)
	{
		// An empty edge list yields null.
		if (edges.Count <= 0) return null;
		INodeLayout srcLayout = graph.GetNodeLayout(srcNode);
		INodeLayout tgtLayout = graph.GetNodeLayout(tgtNode);

		// A fresh packer is built for each call, with bottom level 0 and NaN as the fallback
		// value. An edge whose position stays NaN gets no bends in the second loop.
		FrontierPacker sameLayerCoordinateAssignment = new FrontierPacker(myCoordinateAssignment);
		double maxReservedSpace = 0;
		sameLayerCoordinateAssignment.SetBottomLevel(0);
		sameLayerCoordinateAssignment.SetHideSmallLabels(true);
		sameLayerCoordinateAssignment.FallbackValue(Double.NaN);

		// These track the vertical extent of all edge ends, including label reservations, and
		// become the rectangle's y and height.
		double minCost = Double.MaxValue;
		double maxCost = Double.MinValue;
		for (int i = 0; i < edges.Count; i++)
		{
			Edge ev = (Edge) edges[i];
			IEdgeLayout evLayout = graph.GetEdgeLayout(ev);
			// Old bends are dropped here; only edges the packer places get new ones.
			evLayout.ClearPoints();
			double edgeMinDist = GetEdgeSeparation(graph, ldp, ev);
			// Stub lengths are taken relative to srcNode: the upper stub is the end at srcNode and
			// the lower stub the end at tgtNode.
			double upperEdgeStubLength = (srcNode == ev.Source) ? GetStubLength(ldp, ev, true)
				: GetStubLength(ldp, ev, false);
			double lowerEdgeStubLength = (srcNode == ev.Source) ? GetStubLength(ldp, ev, false)
				: GetStubLength(ldp, ev, true);
			double edgeThickness = GetEdgeThickness(ev, ldp);
			double[] labelBB = new double[2];
			YDimension edgeAHalo = new YDimension(0, 0);
			double[] edgeBLabelBB = new double[2];
			YDimension edgeBHalo = new YDimension(0, 0);
			if (srcNode == ev.Source)
			{
				if (myLabelLayouter != null)
				{
					edgeAHalo = myLabelLayouter.MeasureLabelsByMode(graph, ev, 0, labelBB, true, true,
						2, ldp);
					edgeBHalo = myLabelLayouter.MeasureLabelsByMode(graph, ev, 0, edgeBLabelBB, true, true,
						1, ldp);
				}
				// Port points are offsets from node centres, so adding the centre y gives the
				// absolute end heights.
				double sY = (srcLayout.Y + srcLayout.Height * 0.5)
					+ evLayout.SourcePoint.Y;
				double tY = (tgtLayout.Y + tgtLayout.Height * 0.5)
					+ evLayout.TargetPoint.Y;
				double upwardReserved, downwardReserved;
				// The end heights are widened by the label boxes. Example: sY 100, tY 80,
				// labelBB[1] 12 and edgeBLabelBB[1] 5 give upwardReserved = max(12, 5-100+80) =
				// 12.
				if (sY >= tY)
				{
					upwardReserved = Math.Max(labelBB[1], edgeBLabelBB[1] - sY + tY);
					downwardReserved = -Math.Max(edgeBLabelBB[0], labelBB[0] - sY + tY);
				}
				else
				{
					upwardReserved = -Math.Max(labelBB[0], edgeBLabelBB[0] - tY + sY);
					downwardReserved = Math.Max(edgeBLabelBB[1], labelBB[1] - tY + sY);
				}

				minCost = Math.Min(minCost, Math.Min(sY + upwardReserved, tY + downwardReserved));
				maxCost = Math.Max(maxCost, Math.Max(sY + upwardReserved, tY + downwardReserved));

				IEdgeData evData = ldp.GetEdgeData(ev);
				EdgeLayoutDescriptor evDesc = evData.EdgeLayoutDescriptor;

				double halfThickness = EdgeHalfThickness(evData);
				// An edge that is not orthogonal reserves its snapped half thickness on both
				// sides, leaving room for its cut corners.
				double edgeThicknessReserve = !AvoidBendPoints(ldp, ev) ? myCoordinateAssignment.SnapUp(halfThickness) : 0;
				FrontierPacker.LabelItem sleHelper = sameLayerCoordinateAssignment.AddItemRanged(ev, edgeThickness,
					Math.Max(edgeMinDist, edgeAHalo.WidthValue) + edgeThicknessReserve,
					Math.Max(edgeMinDist, edgeBHalo.WidthValue) + edgeThicknessReserve,
					sY + upwardReserved, true, tY + downwardReserved, false, false, 0);
				// The item is bounded below by the stub length at srcNode and limited to values of
				// at least zero.
				sleHelper.minBound = upperEdgeStubLength;
				sleHelper.minLimit = 0;
				// maxReservedSpace becomes the smallest width the result may have: the
				// descriptor's minimum length minus the vertical gap, or either stub length if
				// that is larger.
				if (evDesc != null)
					maxReservedSpace = Math.Max(maxReservedSpace,
						Math.Max(Math.Max(evDesc.MinimumLength - Math.Abs(sY - tY), upperEdgeStubLength),
						lowerEdgeStubLength));
			}
			else
			{
				// For an edge running from tgtNode to srcNode, the ports are read swapped so that
				// sY stays at srcNode and tY at tgtNode, and the two label halos exchange sides.
				if (myLabelLayouter != null)
				{
					edgeAHalo = myLabelLayouter.MeasureLabelsByMode(graph, ev, 0, labelBB, true,
						false, 2, ldp);
					edgeBHalo = myLabelLayouter.MeasureLabelsByMode(graph, ev, 0, edgeBLabelBB, true,
						false, 1, ldp);
				}
				double sY = (srcLayout.Y + srcLayout.Height * 0.5)
					+ evLayout.TargetPoint.Y;
				double tY = (tgtLayout.Y + tgtLayout.Height * 0.5)
					+ evLayout.SourcePoint.Y;
				double downwardReserved;
				double upwardReserved;
				if (tY < sY)
				{
					downwardReserved = -Math.Max(
						labelBB[0], edgeBLabelBB[0] - sY + tY);
					upwardReserved = Math.Max(edgeBLabelBB[1],
						labelBB[1] - sY + tY);
				}
				else
				{
					downwardReserved = Math.Max(labelBB[1], edgeBLabelBB[1] - tY + sY);
					upwardReserved = -Math.Max(edgeBLabelBB[0],
						labelBB[0] - tY + sY);
				}

				minCost = Math.Min(minCost, Math.Min(tY + downwardReserved, sY
					+ upwardReserved));
				maxCost = Math.Max(maxCost, Math.Max(tY + downwardReserved, sY
					+ upwardReserved));

				IEdgeData evData = ldp.GetEdgeData(ev);
				EdgeLayoutDescriptor evDesc = evData.EdgeLayoutDescriptor;

				double halfThickness = EdgeHalfThickness(evData);
				double edgeThicknessReserve = !AvoidBendPoints(ldp, ev) ? myCoordinateAssignment.SnapUp(halfThickness) : 0;
				FrontierPacker.LabelItem sleHelper = sameLayerCoordinateAssignment.AddItemRanged(ev, edgeThickness,
					Math.Max(edgeMinDist, edgeBHalo.WidthValue) + edgeThicknessReserve,
					Math.Max(edgeMinDist, edgeAHalo.WidthValue) + edgeThicknessReserve,
					sY + upwardReserved, true, tY + downwardReserved, false, false, 0);
				sleHelper.minBound = upperEdgeStubLength;
				sleHelper.minLimit = 0;
				if (evDesc != null)
					maxReservedSpace = Math.Max(maxReservedSpace,
						Math.Max(Math.Max(evDesc.MinimumLength - Math.Abs(tY - sY), upperEdgeStubLength),
						lowerEdgeStubLength));
			}
		}

		// Packs all items; afterwards each placed item's Position is the x of its vertical
		// segment.
		sameLayerCoordinateAssignment.CompactSymmetrically();
		// The extent starts inverted. If no edge receives bends it stays inverted, and the
		// fallback rectangle below is returned.
		double minRequiredHorizontalPosition = Double.MaxValue;
		double maxRequiredHorizontalPosition = Double.MinValue;
		for (int i = 0; i < edges.Count; i++)
		{
			Edge edge = (Edge) edges[i];
			IEdgeLayout el = graph.GetEdgeLayout(edge);

			FrontierPacker.LabelItem coord = sameLayerCoordinateAssignment.GetItem(edge);
			if (coord != null && !Double.IsNaN(coord.Position))
			{
				YPoint s = el.SourcePoint;
				YPoint t = el.TargetPoint;
				double sY;
				double tY;
				if (edge.Source == srcNode)
				{
					sY = (srcLayout.Y + srcLayout.Height*0.5) + s.Y;
					tY = (tgtLayout.Y + tgtLayout.Height*0.5) + t.Y;
				}
				else
				{
					sY = (tgtLayout.Y + tgtLayout.Height*0.5) + s.Y;
					tY = (srcLayout.Y + srcLayout.Height*0.5) + t.Y;
				}
				// Ends at equal height with no label need no detour, so this edge gets no bends and
				// the loop goes on with the next edge.
				if (sY == tY && !HasConnectorLabel(edge, graph))
					continue;
				double edgeNodeMinDist = (srcNode == edge.Source) ? GetStubLength(ldp, edge, true)
					: GetStubLength(ldp, edge, false);

				double edgeNodeMinDist2 = (srcNode == edge.Source) ? GetStubLength(ldp, edge, false)
					: GetStubLength(ldp, edge, true);

				// The extent grows on each side by the largest of the item spacing, the stub
				// length and labelHeight. Example: Position 40, left spacing 10, stub 15 and
				// labelHeight 12 give a left end at 25.
				minRequiredHorizontalPosition =
						Math.Min(minRequiredHorizontalPosition, coord.Position - Math.Max(coord.leftSpacing,
						Math.Max(edgeNodeMinDist, labelHeight)));
				maxRequiredHorizontalPosition = Math.Max(maxRequiredHorizontalPosition, coord.Position + Math.Max(coord.rightSpacing,
						Math.Max(edgeNodeMinDist2, labelHeight)));

				double tX = coord.Position;
				// An orthogonal edge gets two bends, forming a vertical segment at tX.
				if (AvoidBendPoints(ldp, edge))
				{
					el.AddPoint(tX, sY);
					el.AddPoint(tX, tY);
				}
				else if (edge.Source == srcNode)
				{
					IEdgeData eData = ldp.GetEdgeData(edge);
					double halfEdgeThickness = myCoordinateAssignment.SnapUp(EdgeHalfThickness(eData));
					// Otherwise the corners are cut by halfEdgeThickness. When the vertical gap is
					// at most twice that amount, the edge becomes a single diagonal; for example,
					// a gap of 6 gives bends at Position-3 and Position+3.
					if (coord.Kind() == 2)
					{
						if (tY - sY <= 2.0*halfEdgeThickness)
						{
							el.AddPoint(coord.Position - (tY - sY)*0.5, sY);
							el.AddPoint(coord.Position + (tY - sY)*0.5, tY);
						}
						else
						{
							el.AddPoint(coord.Position - halfEdgeThickness, sY);
							el.AddPoint(coord.Position, sY + halfEdgeThickness);
							el.AddPoint(coord.Position, tY - halfEdgeThickness);
							el.AddPoint(coord.Position + halfEdgeThickness, tY);
						}
					}
					else if (sY - tY <= 2.0*halfEdgeThickness)
					{
						el.AddPoint(coord.Position - (sY - tY)*0.5, sY);
						el.AddPoint(coord.Position + (sY - tY)*0.5, tY);
					}
					else
					{
						el.AddPoint(coord.Position - halfEdgeThickness, sY);
						el.AddPoint(coord.Position, sY - halfEdgeThickness);
						el.AddPoint(coord.Position, tY + halfEdgeThickness);
						el.AddPoint(coord.Position + halfEdgeThickness, tY);
					}
				}
				else
				{
					// Same construction for an edge starting at tgtNode, with the x offsets
					// mirrored and the Kind test inverted.
					IEdgeData eData = ldp.GetEdgeData(edge);
					double halfEdgeThickness = myCoordinateAssignment.SnapUp(EdgeHalfThickness(eData));
					if (coord.Kind() != 2)
					{
						if (tY - sY <= 2.0*halfEdgeThickness)
						{
							el.AddPoint(coord.Position + (tY - sY) * 0.5, sY);
							el.AddPoint(coord.Position - (tY - sY) * 0.5, tY);
						}
						else
						{
							el.AddPoint(coord.Position + halfEdgeThickness, sY);
							el.AddPoint(coord.Position, sY + halfEdgeThickness);
							el.AddPoint(coord.Position, tY - halfEdgeThickness);
							el.AddPoint(coord.Position - halfEdgeThickness, tY);
						}
					}
					else if (sY - tY <= 2.0*halfEdgeThickness)
					{
						el.AddPoint(coord.Position + (sY - tY) * 0.5, sY);
						el.AddPoint(coord.Position - (sY - tY) * 0.5, tY);
					}
					else
					{
						el.AddPoint(coord.Position + halfEdgeThickness, sY);
						el.AddPoint(coord.Position, sY - halfEdgeThickness);
						el.AddPoint(coord.Position, tY + halfEdgeThickness);
						el.AddPoint(coord.Position - halfEdgeThickness, tY);
					}
				}
			}
		}

		// With a grid, the extent is snapped outward. If its width is not a multiple of two grid
		// units, the left end moves one more unit. Example: grid 10 and an extent of 5..38 snap to
		// 0..40, whose width passes; 0..30 would become -10..30.
		if (myCoordinateAssignment.IsEnabled())
		{
			double even = myCoordinateAssignment.GetGridSize();
			minRequiredHorizontalPosition = myCoordinateAssignment.SnapDown(minRequiredHorizontalPosition);
			maxRequiredHorizontalPosition = myCoordinateAssignment.SnapUp(maxRequiredHorizontalPosition);
			if ((maxRequiredHorizontalPosition - minRequiredHorizontalPosition) % (2d*even) != 0d)
			{
				minRequiredHorizontalPosition -= even;
			}
		}

		// An inverted extent means no edge received bends, so the rectangle starts at x 0 and has
		// the reserved width.
		if (minRequiredHorizontalPosition > maxRequiredHorizontalPosition)
		{
			return new Rectangle2D(0, minCost, maxReservedSpace, maxCost - minCost);
		}
		else
		{
			return new Rectangle2D(minRequiredHorizontalPosition, minCost,
				Math.Max(maxReservedSpace, maxRequiredHorizontalPosition - minRequiredHorizontalPosition),
				maxCost - minCost);
		}
	}

	/// <summary>
	/// True only when the label layouter exists and reports at least one label for the edge.
	/// </summary>
	bool HasConnectorLabel(Edge edge, LayoutGraph graph)
	{
		if (myLabelLayouter == null)
			return false;

		LabelLayoutData[] cLabels = myLabelLayouter.GetEdgeLabels(graph, edge);

		return cLabels != null && cLabels.Length > 0;
	}

	/// <summary>
	/// Falls back to myDefaultThickness when there is no provider or no edge data.
	/// </summary>
	double GetEdgeThickness(Edge edge, ILayoutDataProvider ldp)
	{
		if ((ldp != null) && (ldp.GetEdgeData(edge) != null))
		{
			return ldp.GetEdgeData(edge).Thickness;
		}
		else
		{
			return myDefaultThickness;
		}
	}

	/**
	 * Determines whether the given edge is routed orthogonally. If no descriptor has been
	 * registered for the given edge, orthogonal routing is assumed.
	 */
	bool AvoidBendPoints(ILayoutDataProvider dp, Edge edge)
	{
		// The edge's role picks the routing style field: the back loop style for internalized
		// edges, the same-layer style for direct same-layer edges, and the default style
		// otherwise. An edge with no data or no descriptor counts as orthogonal.
		if ((dp != null) && (dp.GetEdgeData(edge) != null) && (dp.GetEdgeData(edge).EdgeLayoutDescriptor != null))
		{
			RoutingStyle routingStyle = dp.GetEdgeData(edge).EdgeLayoutDescriptor.RoutingStyle;
			if (InternalizeEdge(edge, dp))
			{
				return routingStyle.BackLoopRoutingStyle == EdgeRoutingStyle.Orthogonal;
			}
			else if (DirectSameLayerEdge(edge, dp))
			{
				return routingStyle.SameLayerEdgeRoutingStyle == EdgeRoutingStyle.Orthogonal;
			}
			else
			{
				return routingStyle.DefaultEdgeRoutingStyle == EdgeRoutingStyle.Orthogonal;
			}
		}
		else
		{
			return true;
		}
	}

	/**
	 * Determines whether the edge, or the edge it stands for, connects two nodes of the same layer
	 * without a group proxy at any end.
	 */
	static bool DirectSameLayerEdge(Edge edge, ILayoutDataProvider dp)
	{
		// Without an associated edge, equal layers at the two ends decide. With one, the
		// associated edge's ends must share a layer, and none of the four end nodes may be a group
		// proxy.
		Edge associatedEdge = dp.GetEdgeData(edge).AssociatedEdge;

		INodeData sourceData = dp.GetNodeData(edge.Source);
		INodeData targetData = dp.GetNodeData(edge.Target);

		if (associatedEdge == null)
		{
			return sourceData.Layer == targetData.Layer;
		}
		else
		{
			INodeData associatedSourceData = dp.GetNodeData(associatedEdge.Source);
			INodeData associatedTargetData = dp.GetNodeData(associatedEdge.Target);

			return !IsProxyForEdgeAtGroup(sourceData)
				&& !IsProxyForEdgeAtGroup(targetData)
				&& !IsProxyForEdgeAtGroup(associatedSourceData)
				&& !IsProxyForEdgeAtGroup(associatedTargetData)
				&& associatedSourceData.Layer == associatedTargetData.Layer;
		}
	}

	static bool IsProxyForEdgeAtGroup(INodeData nd)
	{
		// Null data counts as no proxy, which lets InternalizeEdge pass the null values it gets
		// when there is no associated edge.
		if (nd == null)
		{
			return false;
		}
		return nd.Type == NodeDataType.ProxyForEdgeAtGroup;
	}

	/**
	 * Determines whether the edge ends at a back loop proxy or at a group proxy.
	 */
	static bool InternalizeEdge(Edge edge, ILayoutDataProvider dp)
	{
		// sNj and tNj stay null when there is no associated edge.
		INodeData sNi = dp.GetNodeData(edge.Source);
		INodeData tNi = dp.GetNodeData(edge.Target);
		Edge associatedEdge = dp.GetEdgeData(edge).AssociatedEdge;
		INodeData sNj = (associatedEdge == null) ? null : dp.GetNodeData(associatedEdge.Source);
		INodeData tNj = (associatedEdge == null) ? null : dp.GetNodeData(associatedEdge.Target);

		return (sNi.Type == NodeDataType.SourceBackLoopProxy)
			|| (sNi.Type == NodeDataType.TargetBackLoopProxy)
			|| (tNi.Type == NodeDataType.SourceBackLoopProxy)
			|| (tNi.Type == NodeDataType.TargetBackLoopProxy)
			|| IsProxyForEdgeAtGroup(sNi)
			|| IsProxyForEdgeAtGroup(tNi)
			|| IsProxyForEdgeAtGroup(sNj)
			|| IsProxyForEdgeAtGroup(tNj);
	}

	/**
	 * Connects same-layer edges between real nodes directly at the west and east sides of
	 * their end nodes where no node in between prevents it.
	 */
	public virtual void AssignDirectSameLayerEdges(LayoutGraph graph, ILayers layers, ILayoutDataProvider ldp,
		IItemFactory itemFactory)
	{
		// Walks each non-label layer from left to right, with index as the visit order. lastAnchor
		// remembers the last normal node or the last node that received a direct edge; an edge
		// whose opposite node lies left of that anchor is skipped, because that node stands
		// between the two ends.
		for (int i = 0; i < layers.Size(); i++)
		{
			ILayer layer = layers.GetLayer(i);
			if (layer.Type == LayerType.Label)
				continue;
			int index = 0;
			NodeList nodes = layer.List;
			int lastAnchor = -1;
			for (ListCell cell = nodes.FirstCell; cell != null; cell = cell.Succ(), index++)
			{
				Node node = (Node) cell.Info;
				INodeData nodeData = ldp.GetNodeData(node);
				NodeDataType type = nodeData.Type;
				bool connected = false;
				if (type == NodeDataType.Normal || type == NodeDataType.GroupBegin
					|| type == NodeDataType.GroupEnd || type == NodeDataType.ProxyForEdgeAtGroup
					|| type == NodeDataType.Group)
				{
					for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
					{
						Edge edge = (Edge) edgeCell.Info;
						IEdgeData edgeData = ldp.GetEdgeData(edge);
						Edge associatedEdge = edgeData.AssociatedEdge ?? edge;
						if (myInplaceLabelPlacementLayouter.IsRecursiveDummyEdge(associatedEdge))
							continue;
						Node opposite = edge.Opposite(node);
						INodeData oppositeData = ldp.GetNodeData(opposite);
						// Also skips opposite nodes that are not left of the current one. Example:
						// with the anchor at 2, an opposite at 1 is skipped, while an opposite at
						// 3 with current index 4 qualifies.
						if (oppositeData.Position >= index || lastAnchor > oppositeData.Position)
							continue;
						IEdgeData data = ldp.GetEdgeData(edge);
						bool atSource = edge.Source == node;
						PortConstraint nearPC, farPC;
						if (atSource)
						{
							nearPC = data.SourcePortConstraint;
							farPC = data.TargetPortConstraint;
						}
						else
						{
							nearPC = data.TargetPortConstraint;
							farPC = data.SourcePortConstraint;
						}
						// The current, right node must allow a west port and the opposite, left
						// node an east port, because the edge joins the left node's east side to
						// the right node's west side.
						if (nearPC != null && !nearPC.AtAnySide && !nearPC.AtWest) continue;
						if (farPC != null && !farPC.AtAnySide && !farPC.AtEast) continue;

						// Each temporary constraint keeps the strength of the existing constraint
						// at that end, and is weak when none existed.
						itemFactory.SetDirectlyConnectSameLayerEdge(edge);
						if (atSource)
						{
							itemFactory.SetTemporaryPortConstraint(edge, true,
								PortConstraint.Create(PortSide.West, nearPC != null && nearPC.Strong));
							itemFactory.SetTemporaryPortConstraint(edge, false,
								PortConstraint.Create(PortSide.East, farPC != null && farPC.Strong));
						}
						else
						{
							itemFactory.SetTemporaryPortConstraint(edge, false,
								PortConstraint.Create(PortSide.West, nearPC != null && nearPC.Strong));
							itemFactory.SetTemporaryPortConstraint(edge, true,
								PortConstraint.Create(PortSide.East, farPC != null && farPC.Strong));
						}
						connected = true;
					}
				}
				// The non-short-circuit or is evaluated on two plain booleans, so the result
				// equals that of ||.
				if (type == NodeDataType.Normal | connected)
				{
					lastAnchor = index;
				}
			}
		}
	}

	/**
	 * Sets the bends of the same-layer edges of the given layer from the positions the given
	 * packer assigned to them.
	 *
	 * @param graph the graph which should get the coordinates
	 * @param flowLayout the packer holding the edge positions
	 * @param layer the current layer
	 * @param ldp the layout data provider
	 * @param upperSameLayerEdge whether we set the coordinates for upper or lower edges
	 * @param addYOffset some offset that is added to the y-coordinates at the ports
	 */
	public virtual void RouteSameLayerEdges(LayoutGraph graph, FrontierPacker flowLayout, ILayer layer,
		ILayoutDataProvider ldp, bool upperSameLayerEdge, double addYOffset)
	{
		for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
		{
			Node n = (Node) cell.Info;
			INodeData nData = ldp.GetNodeData(n);
			if (nData.SameLayerEdgeCount() <= 0) continue;
			for (ListCell nslEdgeCell = nData.FirstSameLayerEdgeCell; nslEdgeCell != null; nslEdgeCell =
				nslEdgeCell.Succ())
			{
				Edge nslEdge = (Edge) nslEdgeCell.Info;
				if (nslEdge.Source != n || upperSameLayerEdge != IsUpperSameLayerEdge(ldp, nslEdge))
					continue; // avoid processing an edge twice

				// An edge is unhidden only while its layout is written and is hidden again
				// afterwards; a direct edge is hidden again at once.
				graph.Unhide(nslEdge);
				IEdgeLayout edgeLayout = graph.GetEdgeLayout(nslEdge);
				IEdgeData edgeData = ldp.GetEdgeData(nslEdge);
				if (edgeData.Type == EdgeDataType.DirectSameLayerEdge)
				{
					graph.Hide(nslEdge);
					continue;
				}

				PortConstraint sourcePC = edgeData.SourcePortConstraint;
				bool sourceAtEastWest = sourcePC != null && (sourcePC.Side == PortSide.East || sourcePC.Side == PortSide.West);
				PortConstraint targetPC = edgeData.TargetPortConstraint;
				bool targetAtEastWest = targetPC != null && (targetPC.Side == PortSide.East || targetPC.Side == PortSide.West);

				// Orthogonal route: with an east or west source port, the first bend is moved to
				// the port height plus the offset, and the horizontal run lies at the packer
				// position.
				if (AvoidBendPoints(ldp, nslEdge))
				{
					double sx;
					if (sourceAtEastWest)
					{
						sx = edgeLayout.GetPoint(0).X;
						edgeLayout.SetPoint(0, sx, graph.GetSourcePointAbs(nslEdge).Y + addYOffset);
					}
					else
						sx = graph.GetSourcePointAbs(nslEdge).X;
					// With an east or west target port, the last bend is moved to (sx, packer
					// position), and two bends bring the edge to tx and then to the port height.
					if (targetAtEastWest)
					{
						double tx = edgeLayout.GetPoint(edgeLayout.PointCount()-1).X;
						edgeLayout.SetPoint(edgeLayout.PointCount()-1, sx, flowLayout.GetPosition(nslEdge));
						edgeLayout.AddPoint(tx, flowLayout.GetPosition(nslEdge));
						edgeLayout.AddPoint(tx, graph.GetTargetPointAbs(nslEdge).Y + addYOffset);
					}
					else
					{
						double tx = graph.GetTargetPointAbs(nslEdge).X;
						edgeLayout.AddPoint(sx, flowLayout.GetPosition(nslEdge));
						edgeLayout.AddPoint(tx, flowLayout.GetPosition(nslEdge));
					}
				}
				else
				{
					// Route that is not orthogonal: the bend list is rebuilt from scratch, with
					// corners cut by the half thickness.
					double sx = sourceAtEastWest ? edgeLayout.GetPoint(0).X
						: graph.GetSourcePointAbs(nslEdge).X;
					double tx = targetAtEastWest ? edgeLayout.GetPoint(edgeLayout.PointCount()-1).X
						: graph.GetTargetPointAbs(nslEdge).X;

					double edgeStubLength = EdgeHalfThickness(ldp.GetEdgeData(nslEdge));

					FrontierPacker.LabelItem sleHelper = flowLayout.GetItem(nslEdge);

					// Kind 0 subtracts the insets from Position and other kinds add them. up and
					// down are Position shifted by the horizontal inset at the left and right
					// ends, giving the heights where the corner diagonals start.
					bool firstKind = sleHelper.Kind() == 0;
					double up = firstKind
						? sleHelper.Position - (sleHelper.LeftPosition - sleHelper.Start)
						: sleHelper.Position + (sleHelper.LeftPosition - sleHelper.Start);
					double down = firstKind
						? sleHelper.Position - (sleHelper.End - sleHelper.RightPosition)
						: sleHelper.Position + (sleHelper.End - sleHelper.RightPosition);

					edgeLayout.ClearPoints();
					bool leftToRight = sx < tx;
					// jx is the corner height at the source side and jy at the target side; they
					// swap for an edge running right to left.
					double jx = leftToRight ? up : down;
					double jy = leftToRight ? down : up;
					if (sourceAtEastWest)
					{
						double esy = graph.GetSourcePointAbs(nslEdge).Y + addYOffset;
						bool eastPC = sourcePC.Side == PortSide.East;

						// If the port lies farther from the corner than the stub, the route leaves
						// horizontally, bends diagonally by the stub and runs vertically to jx.
						// Otherwise it uses one shortened stub, plus a bend at jx only when the
						// direction and the port side disagree.
						double outdist = Math.Abs(esy - jx);
						if (outdist > edgeStubLength)
						{
							edgeLayout.AddPoint(eastPC ? sx - edgeStubLength : sx + edgeStubLength, esy);
							edgeLayout.AddPoint(sx, firstKind ? esy + edgeStubLength : esy - edgeStubLength);
							edgeLayout.AddPoint(sx, jx);
						}
						else
						{
							edgeLayout.AddPoint(eastPC ? sx - outdist : sx + outdist, esy);
							if (leftToRight != eastPC)
							{
								edgeLayout.AddPoint(sx, jx);
							}
						}
					}
					else
					{
						edgeLayout.AddPoint(sx, jx);
					}

					// The two ends of the horizontal segment at the packer's Position, taken from
					// left to right or from right to left to match the edge direction.
					edgeLayout.AddPoint(leftToRight ? sleHelper.LeftPosition : sleHelper.RightPosition, sleHelper.Position);
					edgeLayout.AddPoint(leftToRight ? sleHelper.RightPosition : sleHelper.LeftPosition, sleHelper.Position);

					// The target end mirrors the source end: a long gap gets vertical, diagonal
					// and horizontal pieces, and a short gap gets a shortened stub.
					if (targetAtEastWest)
					{
						double ety = graph.GetTargetPointAbs(nslEdge).Y + addYOffset;
						bool westPC = targetPC.Side == PortSide.West;
						double inndist = Math.Abs(ety - jy);
						if (inndist > edgeStubLength)
						{
							edgeLayout.AddPoint(tx, jy);
							edgeLayout.AddPoint(tx, firstKind ? ety + edgeStubLength : ety - edgeStubLength);
							edgeLayout.AddPoint(westPC ? tx + edgeStubLength : tx - edgeStubLength, ety);
						}
						else
						{
							if (leftToRight != westPC)
							{
								edgeLayout.AddPoint(tx, jy);
							}
							edgeLayout.AddPoint(westPC ? tx + inndist : tx - inndist, ety);
						}
					}
					else
					{
						edgeLayout.AddPoint(tx, jy);
					}
				}
				graph.Hide(nslEdge);
			}
		}
	}

	/// <summary>
	/// Reads only the upper flag; the fallback flag that ResolvePortConflicts sets is not read
	/// here.
	/// </summary>
	public virtual bool IsUpperSameLayerEdge(ILayoutDataProvider ldp, Edge edge)
	{
		IEdgeData edgeData = ldp.GetEdgeData(edge);
		return edgeData.UpperSameLayerEdge;
	}

	/// <summary>
	/// Returns the marked list itself, so changes made through it affect what RestoreEdges
	/// restores.
	/// </summary>
	public virtual EdgeList SameLayerEdges
	{
		get { return myMarkedEdges; }
	}

	public virtual double MinimumEdgeDistance
	{
		get { return myMinimumEdgeDistance; }
		set { myMinimumEdgeDistance = value; }
	}

	#region Utility Methods

	/**
	 * Returns the octilinear segment length of the given edge divided by sqrt(2).
	 */
	static double EdgeHalfThickness(IEdgeData iEdgeData)
	{
		// Example: an octilinear segment length of 14.14 gives about 10.
		return HierarchicLayoutCore.GetOctilinearSegmentLength(iEdgeData) / SQRT2;
	}

	static readonly double SQRT2 = Math.Sqrt(2);

	#endregion
}
