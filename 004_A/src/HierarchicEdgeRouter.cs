/*
 * Routes the edges of a layered, ordered hierarchic graph. Earlier layering-stage calls insert
 * temporary port proxies, same-layer side proxies and distance nodes into the layer lists, so that
 * side ports and same-layer edges reserve horizontal room. Later calls destroy those nodes again.
 * Prepare then walks the layers from top to bottom. It moves each layer down by an accumulated
 * offset and packs the horizontal segments crossing each gap with a FrontierPacker. Each gap is
 * sized from the packer's extent, the layer distance and the polyline slope and length rules.
 * Bends collect in the bendPoints map during the walk and are written to the edge layouts at the
 * end, while lowerBorder and the currentRow/previousRow pair carry state from one gap to the next.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Each list field holds items created in one stage callback and released in another. RouteLayers
/// fills proxyNodes, sameLayerSideProxies and distanceNodes; BalanceLayers, OptimizeLayers and
/// FinishLayers empty them. SortLayers creates the two same-layer proxy lists that CompactLayers
/// releases and nulls.
/// </summary>
internal class HierarchicEdgeRouter : ILayeringStage {
	/// <summary>
	/// An octilinear segment length divided by this gives the horizontal and vertical extent of a
	/// 45-degree segment: a length of 14.14 gives about 10 in each direction.
	/// </summary>
	private static readonly double Sqrt2 = Math.Sqrt(2.0);

	/// <summary>
	/// Computes, routes and outlines same-layer edges for the packer and the border lines.
	/// SetMinimumEdgeDistance also pushes its value here.
	/// </summary>
	private SameLayerEdgeHandler sameLayerEdgeHandler;

	/// <summary>
	/// Reserves and applies vertical space for group nodes in each gap, and enforces the layer
	/// distance after a gap is packed.
	/// </summary>
	private GroupHierarchy groupHierarchy;

	/// <summary>
	/// Snaps the running offset and the first layer's node shifts upward to the grid.
	/// </summary>
	private readonly GridSnapper gridSnapper;

	/// <summary>
	/// When true, IsPolyline, IsOctilinear and IsNonOrthogonalGroupEdge answer false and
	/// GetOctilinearSegmentLength returns 0, so every segment is packed as a plain orthogonal item.
	/// </summary>
	private bool orthogonalRoutingOnly;

	/// <summary>
	/// Answer of IsPolyline for an ordinary edge that has no EdgeLayoutDescriptor.
	/// </summary>
	private bool polylineRoutingEnabled = true;

	/// <summary>
	/// When set, edges touching source or target group nodes count as polyline. RouteChannels then
	/// stops treating group-node layers as separate bus channels.
	/// </summary>
	private bool polygonalGroupRouting;

	/// <summary>
	/// Fallback for GetMinimumSlope. RouteChannel multiplies a polyline's horizontal span by it to
	/// get the vertical extent needed, so a span of 100 asks for 20.
	/// </summary>
	private double defaultMinimumSlope = 0.2;

	/// <summary>
	/// Upper cap, from GetMaxBonusDistance, on how much the slope requirement may add on top of the
	/// minimum-length requirement in RouteChannel.
	/// </summary>
	private double defaultMaxBonusDistance = 150.0;

	/// <summary>
	/// Fallback minimum polyline segment length returned by GetMinimumLength when an edge has no
	/// descriptor.
	/// </summary>
	private double defaultMinimumPolylineDistance = 10.0;

	/// <summary>
	/// Gap kept between two layers unless IsDirectlyAttached says they are label layers glued to
	/// their neighbour.
	/// </summary>
	private double defaultMinimumLayerDistance = 20.0;

	/// <summary>
	/// Fallbacks used by GetMinimumSegmentLength when an edge has no descriptor. Reversed edges
	/// swap the two.
	/// </summary>
	private double defaultMinimumFirstSegmentLength = 10.0;

	private double defaultMinimumLastSegmentLength = 15.0;

	/// <summary>
	/// Clearance around nodes in AddNodeBorder and in the same-layer bounds computed for distance
	/// nodes.
	/// </summary>
	private double minimumNodeToEdgeDistance = 10.0;

	/// <summary>
	/// Fallback from GetEdgeDistance; also added to the required distance of a gap between layers
	/// that are not directly attached.
	/// </summary>
	private double minimumEdgeDistance = 10.0;

	/// <summary>
	/// Switches RouteChannel to SolveOptimalScale and GetExtent instead of symmetric compaction.
	/// Polyline limits are then blended with the opposite layer.
	/// </summary>
	private bool fromSketchMode;

	/// <summary>
	/// When set, proxies created in RouteLayers receive the swim lane descriptor of their anchor
	/// node; otherwise they receive null.
	/// </summary>
	private bool assignLaneToProxyNodes;

	/// <summary>
	/// Allows AddSegment to attach a NodeLabelPlacer to a horizontal orthogonal segment so a label
	/// can sit on it.
	/// </summary>
	private bool placeLabelsOnHorizontalSegments = true;

	/// <summary>
	/// When true, the gap distance computed for each channel is not added to the offset, so later
	/// layers keep their vertical positions.
	/// </summary>
	private bool enforceExactLayering;

	/// <summary>
	/// Total time budget read by RouteChannels. long.MaxValue means unlimited, and SetTimeLimit
	/// clamps negative values to 0.
	/// </summary>
	private long timeLimit = long.MaxValue;

	/// <summary>
	/// Options map from the last ApplySettings call. RouteChannels reads packer limits from it when
	/// it is not null.
	/// </summary>
	private IDictionary<object, object> settings;

	/// <summary>
	/// Maps an original edge (or an edge with no associated edge) to the segment that leaves its
	/// real, group-proxy or side-proxy source. It exists only while RouteChannels runs.
	/// </summary>
	private IEdgeMap firstSegmentEdgeMap;

	/// <summary>
	/// When true, layerBottom tracks the highest node bottom instead of the lowest. Skipped
	/// polyline chains then still add their bends to lowerBorder.
	/// </summary>
	private bool layerOverlapAllowed;

	/// <summary>
	/// Port proxies created in RouteLayers and destroyed in BalanceLayers.
	/// </summary>
	private IList<object> proxyNodes;

	/// <summary>
	/// Same-layer side proxies created in RouteLayers; OptimizeLayers turns their positions into
	/// node border values before destroying them.
	/// </summary>
	private IList<object> sameLayerSideProxies;

	/// <summary>
	/// Distance nodes created in RouteLayers. RouteChannels maps their edges, and FinishLayers
	/// destroys them, so they must still exist when Prepare runs for the map to be filled.
	/// </summary>
	private IList<object> distanceNodes;

	private IList<object> sameLayerProxyEdges;

	private IList<object> sameLayerSwitchProxies;

	/// <summary>
	/// Edge to YList of Point2D bends. It exists only during Prepare; GetBendPoints dereferences
	/// it, so it must not be called outside that window.
	/// </summary>
	private IDictionary<object, object> bendPoints;

	/// <summary>
	/// Row of the layer below the gap being routed, or null when the gap does not change rows.
	/// RouteChannel reads it to size the rows.
	/// </summary>
	private RowDescriptor currentRow;

	/// <summary>
	/// Last row given a position. Gaps that change rows measure from it, and it is advanced after
	/// each row change.
	/// </summary>
	private RowDescriptor previousRow;

	/// <summary>
	/// Creates only the three lists filled by RouteLayers; the same-layer proxy lists are created
	/// later in SortLayers.
	/// </summary>
	internal HierarchicEdgeRouter(SameLayerEdgeHandler sameLayerEdgeHandler, GroupHierarchy groupHierarchy, GridSnapper gridSnapper)
	{
		proxyNodes = new ObjectArrayList();
		sameLayerSideProxies = new ObjectArrayList();
		distanceNodes = new ObjectArrayList();
		this.sameLayerEdgeHandler = sameLayerEdgeHandler;
		this.groupHierarchy = groupHierarchy;
		this.gridSnapper = gridSnapper;
	}

	[System.Runtime.CompilerServices.SpecialName]
	private void SetPolygonalGroupRouting(bool value)
	{
		polygonalGroupRouting = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual bool GetEnforceExactLayering()
	{
		return enforceExactLayering;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetEnforceExactLayering(bool value)
	{
		enforceExactLayering = value;
	}

	/// <summary>
	/// Copies recognised option values into the router and keeps the map for RouteChannels. Numeric
	/// options accept any IConvertible value; boolean options require an actual bool. A value of
	/// another type leaves the current setting unchanged.
	/// </summary>
	internal virtual void ApplySettings(IDictionary<object, object> options)
	{
		settings = options;
		object value = options["DefaultEdgeRouter.minimumNodeToEdgeDistance"];
		if (value is IConvertible)
		{
			SetMinimumNodeToEdgeDistance(LangSupport.ConvertToDouble((IConvertible)value));
		}
		// Only a boxed bool is accepted here, so a numeric value for this key is ignored.
		value = options["DefaultEdgeRouter.enforceExactLayering"];
		if (value is bool)
		{
			SetEnforceExactLayering(LangSupport.ConvertToBoolean((IConvertible)value));
		}
		// Goes through the setter so the same-layer edge handler receives the distance too.
		value = options["DefaultEdgeRouter.minimumEdgeDistance"];
		if (value is IConvertible)
		{
			SetMinimumEdgeDistance(LangSupport.ConvertToDouble((IConvertible)value));
		}
		value = options["DefaultEdgeRouter.polygonalGroupRoutingEnabled"];
		if (value is bool)
		{
			SetPolygonalGroupRouting(LangSupport.ConvertToBoolean((IConvertible)value));
		}
		value = options["DefaultEdgeRouter.polygonalRoutingEnabled"];
		if (value is bool)
		{
			polylineRoutingEnabled = LangSupport.ConvertToBoolean((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.defaultMaxBonusDist"];
		if (value is IConvertible)
		{
			defaultMaxBonusDistance = LangSupport.ConvertToDouble((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.defaultMinPolyDistance"];
		if (value is IConvertible)
		{
			defaultMinimumPolylineDistance = LangSupport.ConvertToDouble((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.defaultMinLayerDistance"];
		if (value is IConvertible)
		{
			defaultMinimumLayerDistance = LangSupport.ConvertToDouble((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.defaultMinPolyDistance"];
		if (value is IConvertible)
		{
			defaultMinimumPolylineDistance = LangSupport.ConvertToDouble((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.defaultMinimumSlope"];
		if (value is IConvertible)
		{
			defaultMinimumSlope = LangSupport.ConvertToDouble((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.defaultMinimumFirstSegmentLength"];
		if (value is IConvertible)
		{
			defaultMinimumFirstSegmentLength = LangSupport.ConvertToDouble((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.defaultMinimumLastSegmentLength"];
		if (value is IConvertible)
		{
			defaultMinimumLastSegmentLength = LangSupport.ConvertToDouble((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.fromSketchMode"];
		if (value is bool)
		{
			fromSketchMode = LangSupport.ConvertToBoolean((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.assignLaneToProxyNodes"];
		if (value is bool)
		{
			assignLaneToProxyNodes = LangSupport.ConvertToBoolean((IConvertible)value);
		}
		value = options["DefaultEdgeRouter.allowToPlaceEdgeLabelsOnHorizontalSegments"];
		if (value is bool)
		{
			placeLabelsOnHorizontalSegments = LangSupport.ConvertToBoolean((IConvertible)value);
		}
		// The overlap flag is read under the layouter's key instead of the DefaultEdgeRouter
		// prefix.
		value = options["y.layout.hierarchic.incremental.HierarchicLayouter.layerOverlapAllowed"];
		if (value is bool)
		{
			layerOverlapAllowed = LangSupport.ConvertToBoolean((IConvertible)value);
		}
	}

	/// <summary>
	/// Runs the whole channel routing and then replaces the points of every edge that received
	/// bends. Edges that got no entry in bendPoints keep their current points.
	/// </summary>
	public virtual void Prepare(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider)
	{
		// The map must exist before RouteChannels, because GetBendPoints writes into it.
		bendPoints = new HashMap();
		RouteChannels(layoutGraph, layers, layoutDataProvider);
		IToggleable entries = CollectionExtensions.GetEntryIterator(bendPoints);
		while (entries.IsEnabled())
		{
			IKeyValuePair entry = (IKeyValuePair)entries.GetValue();
			Edge edge = (Edge)entry.Key();
			YList bends = (YList)entry.Value();
			IEdgeLayout edgeLayout = layoutGraph.GetEdgeLayout(edge);
			// Points are cleared first so the bends gathered for the edge fully replace its old
			// route, in insertion order.
			edgeLayout.ClearPoints();
			for (ListCell cell = bends.FirstCell; cell != null; cell = cell.Succ())
			{
				Point2D point = (Point2D)cell.Info;
				edgeLayout.AddPoint(point.X, point.Y);
			}
		}
		// Released so later GetBendPoints calls cannot silently add to stale data.
		bendPoints = null;
	}

	/// <summary>
	/// Inserts temporary nodes into each layer list next to every anchor node. Distance nodes cover
	/// direct same-layer edges, port proxies cover west or east ports of edges to other layers, and
	/// side proxies cover other same-layer edges. Each is placed on the correct side in a fixed
	/// order so later ordering and placement reserve room for them.
	/// </summary>
	public virtual void RouteLayers(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
	{
		LayoutGraphUtilities.ResetPaths(layoutGraph, false);
		// Lists left over from a previous run are emptied; the nodes they held are not destroyed
		// here.
		proxyNodes.Clear();
		sameLayerSideProxies.Clear();
		distanceNodes.Clear();
		// Scratch buckets reused for every anchor node and cleared before each use. Their size of
		// 32 is only the initial capacity.
		IList<object> westInEdges = new ObjectArrayList(32);
		IList<object> eastInEdges = new ObjectArrayList(32);
		IList<object> westOutEdges = new ObjectArrayList(32);
		IList<object> eastOutEdges = new ObjectArrayList(32);
		IList<object> westUpperRightEdges = new ObjectArrayList(32);
		IList<object> eastUpperLeftEdges = new ObjectArrayList(32);
		IList<object> westUpperLeftEdges = new ObjectArrayList(32);
		IList<object> eastUpperRightEdges = new ObjectArrayList(32);
		IList<object> westLowerRightEdges = new ObjectArrayList(32);
		IList<object> eastLowerLeftEdges = new ObjectArrayList(32);
		IList<object> westLowerLeftEdges = new ObjectArrayList(32);
		IList<object> eastLowerRightEdges = new ObjectArrayList(32);
		IList<object> directSameLayerEdges = new ObjectArrayList(32);
		// The source and target comparers order port proxies by edge offsets; yComparer orders
		// same-layer edges by their port Y on the current node.
		IComparer<object> sourceComparer = new EdgeOrderComparers.SourceEdgeOffsetComparer(layoutGraph, layers, layoutDataProvider);
		IComparer<object> targetComparer = new EdgeOrderComparers.TargetEdgeOffsetComparer(layoutGraph, layers, layoutDataProvider);
		EdgeYComparer yComparer = new EdgeYComparer(layoutGraph);
		for (int i = 0; i < layers.Size(); i++)
		{
			ILayer layer = layers.GetLayer(i);
			YList layerNodes = layer.List;
			Node previousNode = null;
			ListCell cell = layerNodes.FirstCell;
			while (cell != null)
			{
				Node node = (Node)cell.Info;
				INodeData nodeData = layoutDataProvider.GetNodeData(node);
				// Only nodes of these four types anchor proxies. Proxies already present,
				// including those inserted below, are stepped over because the loop resumes after
				// the last inserted cell.
				if (nodeData.Type == NodeDataType.Normal || nodeData.Type == NodeDataType.GroupBegin || nodeData.Type == NodeDataType.GroupEnd || nodeData.Type == NodeDataType.ProxyForEdgeAtGroup)
				{
					// directSameLayerEdges still holds the rightward direct same-layer edges of
					// the previous anchor. The distance node built here therefore lies between
					// previousNode and node. A null bounds result, or one with zero width and
					// height, creates nothing.
					if (directSameLayerEdges.Count != 0)
					{
						Rectangle2D bounds = sameLayerEdgeHandler.ComputeSameLayerBounds(layoutGraph, layoutDataProvider, previousNode, node, directSameLayerEdges, GetMinimumNodeToEdgeDistance());
						if (bounds != null && (bounds.height > 0.0 || bounds.width > 0.0))
						{
							distanceNodes.Add(itemFactory.CreateDistanceNode(layer, bounds, (Edge[])CollectionExtensions.CopyToArray(directSameLayerEdges, new Edge[directSameLayerEdges.Count])));
							// The factory's new node is taken from the tail of the layer list and
							// moved right in front of the current node. Every proxy insertion
							// below uses the same tail-move pattern.
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellBefore(moved, cell);
						}
					}
					// The comparer reads port offsets relative to this node, so it must be
					// re-pointed before any sort for the node.
					yComparer.node = node;
					previousNode = node;
					// The direct edges of the previous anchor were consumed above; this node's own
					// rightward direct edges are gathered afresh.
					directSameLayerEdges.Clear();
					westUpperRightEdges.Clear();
					westUpperLeftEdges.Clear();
					eastUpperLeftEdges.Clear();
					eastUpperRightEdges.Clear();
					westLowerRightEdges.Clear();
					westLowerLeftEdges.Clear();
					eastLowerLeftEdges.Clear();
					eastLowerRightEdges.Clear();
					// Sorts each other same-layer edge into one of eight buckets. The sort uses
					// the port side (east, or anything else taken as west), whether the opposite
					// node lies left (positionDelta below zero) or right, and the
					// UpperSameLayerEdge flag.
					for (ListCell edgeCell = nodeData.FirstSameLayerEdgeCell; edgeCell != null; edgeCell = edgeCell.Succ())
					{
						Edge edge = (Edge)edgeCell.Info;
						Node opposite = edge.Opposite(node);
						IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
						IEdgeLayout edgeLayout = layoutGraph.GetEdgeLayout(edge);
						int positionDelta = layoutDataProvider.GetNodeData(opposite).Position - nodeData.Position;
						PortConstraint portConstraint;
						if (edge.Source == node)
						{
							portConstraint = edgeData.SourcePortConstraint;
						}
						else
						{
							portConstraint = edgeData.TargetPortConstraint;
						}
						// A direct same-layer edge is recorded only at its left endpoint, where
						// positionDelta is above zero. Each such edge is therefore counted once,
						// in the distance node built when the next anchor is reached.
						if (edgeData.Type == EdgeDataType.DirectSameLayerEdge)
						{
							if (positionDelta > 0)
							{
								directSameLayerEdges.Add(edge);
							}
							continue;
						}
						// Points of the remaining same-layer edges are cleared before the port
						// check, so even edges skipped just below lose their previous bends.
						edgeLayout.ClearPoints();
						// No constraint, a north or south port, or a port allowed on any side
						// needs no side proxy.
						if (portConstraint == null || portConstraint.AtNorth || portConstraint.AtSouth || portConstraint.AtAnySide)
						{
							continue;
						}
						if (portConstraint.AtEast)
						{
							if (positionDelta < 0)
							{
								if (edgeData.UpperSameLayerEdge)
								{
									eastUpperLeftEdges.Add(edge);
								}
								else
								{
									eastLowerLeftEdges.Add(edge);
								}
							}
							else if (edgeData.UpperSameLayerEdge)
							{
								eastUpperRightEdges.Add(edge);
							}
							else
							{
								eastLowerRightEdges.Add(edge);
							}
						}
						else if (positionDelta > 0)
						{
							if (edgeData.UpperSameLayerEdge)
							{
								westUpperRightEdges.Add(edge);
							}
							else
							{
								westLowerRightEdges.Add(edge);
							}
						}
						else if (edgeData.UpperSameLayerEdge)
						{
							westUpperLeftEdges.Add(edge);
						}
						else
						{
							westLowerLeftEdges.Add(edge);
						}
					}
					westInEdges.Clear();
					eastInEdges.Clear();
					ListCell insertionCell = cell;
					for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
					{
						IEdgeData inEdgeData = layoutDataProvider.GetEdgeData(inEdge);
						// Only west and east target ports produce a proxy. A null constraint and a
						// north port are skipped first, and a south port matches neither branch.
						if (inEdgeData.TargetPortConstraint != null && !inEdgeData.TargetPortConstraint.AtNorth)
						{
							if (inEdgeData.TargetPortConstraint.AtWest)
							{
								westInEdges.Add(inEdge);
							}
							else if (inEdgeData.TargetPortConstraint.AtEast)
							{
								eastInEdges.Add(inEdge);
							}
						}
					}
					westOutEdges.Clear();
					eastOutEdges.Clear();
					for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
					{
						IEdgeData outEdgeData = layoutDataProvider.GetEdgeData(outEdge);
						// Same rule for out-edges at the source: a south port, or one on neither
						// side, produces no proxy.
						if (outEdgeData.SourcePortConstraint != null && !outEdgeData.SourcePortConstraint.AtSouth)
						{
							if (outEdgeData.SourcePortConstraint.AtWest)
							{
								westOutEdges.Add(outEdge);
							}
							else if (outEdgeData.SourcePortConstraint.AtEast)
							{
								eastOutEdges.Add(outEdge);
							}
						}
					}
					// West-side items are inserted directly before the node, so the first one
					// created ends up leftmost. The resulting order is lower-left, outgoing,
					// lower-right, upper-left, incoming and upper-right items, then the node.
					if (westLowerLeftEdges.Count > 0)
					{
						// yComparer sorts by descending relative port Y; walking backwards inserts
						// the smallest Y first, so it lands farthest left.
						ListUtilities.SortWithComparer(westLowerLeftEdges, yComparer);
						for (int j = westLowerLeftEdges.Count - 1; j >= 0; j--)
						{
							Edge edge = (Edge)westLowerLeftEdges[j];
							sameLayerSideProxies.Add(itemFactory.CreateSameLayerSideProxy(layer, node, edge, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellBefore(moved, cell);
						}
					}
					if (westOutEdges.Count > 0)
					{
						// Outgoing west edges keep the target comparer order, so the first in that
						// order is the leftmost proxy of its group.
						ListUtilities.SortWithComparer(westOutEdges, targetComparer);
						for (int j = 0; j < westOutEdges.Count; j++)
						{
							Edge edge = (Edge)westOutEdges[j];
							proxyNodes.Add(itemFactory.CreateProxyNode(edge, true, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellBefore(moved, cell);
						}
					}
					if (westLowerRightEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(westLowerRightEdges, yComparer);
						for (int j = westLowerRightEdges.Count - 1; j >= 0; j--)
						{
							Edge edge = (Edge)westLowerRightEdges[j];
							sameLayerSideProxies.Add(itemFactory.CreateSameLayerSideProxy(layer, node, edge, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellBefore(moved, cell);
						}
					}
					// Walked forward after the descending sort, so the largest port Y comes first
					// and lands leftmost in this group.
					if (westUpperLeftEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(westUpperLeftEdges, yComparer);
						for (int j = 0; j < westUpperLeftEdges.Count; j++)
						{
							Edge edge = (Edge)westUpperLeftEdges[j];
							sameLayerSideProxies.Add(itemFactory.CreateSameLayerSideProxy(layer, node, edge, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellBefore(moved, cell);
						}
					}
					if (westInEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(westInEdges, sourceComparer);
						for (int j = 0; j < westInEdges.Count; j++)
						{
							Edge edge = (Edge)westInEdges[j];
							proxyNodes.Add(itemFactory.CreateProxyNode(edge, false, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellBefore(moved, cell);
						}
					}
					if (westUpperRightEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(westUpperRightEdges, yComparer);
						for (int j = 0; j < westUpperRightEdges.Count; j++)
						{
							Edge edge = (Edge)westUpperRightEdges[j];
							sameLayerSideProxies.Add(itemFactory.CreateSameLayerSideProxy(layer, node, edge, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellBefore(moved, cell);
						}
					}
					// East-side items are chained after the node through insertionCell, so the
					// first one created sits next to the node. The order is upper-left, incoming,
					// upper-right, lower-left, outgoing, then lower-right items. In this group the
					// backward walk puts the smallest Y nearest the node.
					if (eastUpperLeftEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(eastUpperLeftEdges, yComparer);
						for (int j = eastUpperLeftEdges.Count - 1; j >= 0; j--)
						{
							Edge edge = (Edge)eastUpperLeftEdges[j];
							sameLayerSideProxies.Add(itemFactory.CreateSameLayerSideProxy(layer, node, edge, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellAfter(moved, insertionCell);
							// Advancing insertionCell keeps each later proxy to the right of the
							// previous one.
							insertionCell = moved;
						}
					}
					if (eastInEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(eastInEdges, sourceComparer);
						for (int j = 0; j < eastInEdges.Count; j++)
						{
							Edge edge = (Edge)eastInEdges[j];
							proxyNodes.Add(itemFactory.CreateProxyNode(edge, false, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellAfter(moved, insertionCell);
							insertionCell = moved;
						}
					}
					if (eastUpperRightEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(eastUpperRightEdges, yComparer);
						for (int j = eastUpperRightEdges.Count - 1; j >= 0; j--)
						{
							Edge edge = (Edge)eastUpperRightEdges[j];
							sameLayerSideProxies.Add(itemFactory.CreateSameLayerSideProxy(layer, node, edge, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellAfter(moved, insertionCell);
							insertionCell = moved;
						}
					}
					if (eastLowerLeftEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(eastLowerLeftEdges, yComparer);
						for (int j = 0; j < eastLowerLeftEdges.Count; j++)
						{
							Edge edge = (Edge)eastLowerLeftEdges[j];
							sameLayerSideProxies.Add(itemFactory.CreateSameLayerSideProxy(layer, node, edge, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellAfter(moved, insertionCell);
							insertionCell = moved;
						}
					}
					if (eastOutEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(eastOutEdges, targetComparer);
						for (int j = 0; j < eastOutEdges.Count; j++)
						{
							Edge edge = (Edge)eastOutEdges[j];
							proxyNodes.Add(itemFactory.CreateProxyNode(edge, true, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellAfter(moved, insertionCell);
							insertionCell = moved;
						}
					}
					if (eastLowerRightEdges.Count > 0)
					{
						ListUtilities.SortWithComparer(eastLowerRightEdges, yComparer);
						for (int j = 0; j < eastLowerRightEdges.Count; j++)
						{
							Edge edge = (Edge)eastLowerRightEdges[j];
							sameLayerSideProxies.Add(itemFactory.CreateSameLayerSideProxy(layer, node, edge, assignLaneToProxyNodes ? nodeData.SwimLaneDescriptor : null));
							ListCell moved = layerNodes.LastCell;
							layerNodes.RemoveCell(moved);
							layerNodes.InsertCellAfter(moved, insertionCell);
							insertionCell = moved;
						}
					}
					// Resuming from the last east proxy makes the outer loop skip every node just
					// inserted for this anchor.
					cell = insertionCell;
				}
				cell = cell.Succ();
			}
		}
	}

	/// <summary>
	/// Destroys the port proxies made in RouteLayers. Clearing the list makes a repeated call do
	/// nothing.
	/// </summary>
	public virtual void BalanceLayers(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
	{
		for (int i = 0; i < proxyNodes.Count; i++)
		{
			Node proxy = (Node)proxyNodes[i];
			itemFactory.DestroyProxyNode(proxy);
		}
		proxyNodes.Clear();
	}

	/// <summary>
	/// Turns each same-layer side proxy into a notch in its anchor node's top (index 0) and bottom
	/// (index 2) border lines, then destroys the proxy. The notch spans from the node side to the
	/// proxy's x, relative to the node, at the proxy's relative y.
	/// </summary>
	public virtual void OptimizeLayers(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
	{
		double epsilon = 1E-4;
		for (int i = 0; i < sameLayerSideProxies.Count; i++)
		{
			Node proxy = (Node)sameLayerSideProxies[i];
			INodeData proxyData = layoutDataProvider.GetNodeData(proxy);
			Node associatedNode = proxyData.AssociatedNode;
			Edge associatedEdge = proxyData.AssociatedEdge;
			INodeData associatedData = layoutDataProvider.GetNodeData(associatedNode);
			INodeLayout nodeLayout = layoutGraph.GetNodeLayout(associatedNode);
			// Picks the constraint at the end of the associated edge that touches the anchor node.
			PortConstraint portConstraint = ((associatedNode != associatedEdge.Source) ? layoutDataProvider.GetEdgeData(associatedEdge).TargetPortConstraint : layoutDataProvider.GetEdgeData(associatedEdge).SourcePortConstraint);
			// Only Normal anchors with an east or west port get border values; group and other
			// anchors only have their proxy destroyed.
			if (portConstraint != null && (portConstraint.AtEast || portConstraint.AtWest) && layoutDataProvider.GetNodeData(associatedNode).Type == NodeDataType.Normal)
			{
				YPoint location = layoutGraph.GetLocation(proxy);
				BorderLine topBorder = associatedData.CreateBorderLine(0, nodeLayout);
				BorderLine bottomBorder = associatedData.CreateBorderLine(2, nodeLayout);
				double dx = location.X - nodeLayout.X;
				// Proxy right of the node's left edge. A value is set only beyond the right edge:
				// with node X 100, width 40 and proxy X 160, dx is 60 and the range is 40 to 60. A
				// proxy within 1E-4 of the right edge collapses the range to width..width.
				if (location.X > nodeLayout.X)
				{
					double width = nodeLayout.Width;
					if (width < dx)
					{
						double end = ((!(dx - width > epsilon)) ? width : dx);
						topBorder?.SetMinValue(width, end, location.Y - nodeLayout.Y);
						bottomBorder?.SetMaxValue(width, end, location.Y - nodeLayout.Y);
					}
				}
				else
				{
					// Proxy at or left of the node's left edge. With proxy X 80 and node X 100, dx
					// is -20 and the range is -20 to 0; a proxy within 1E-4 of the edge gives 0 to
					// 0.
					double start = ((!(Math.Abs(dx) > epsilon)) ? 0.0 : dx);
					topBorder?.SetMinValue(start, 0.0, location.Y - nodeLayout.Y);
					bottomBorder?.SetMaxValue(start, 0.0, location.Y - nodeLayout.Y);
				}
			}
			// Every side proxy is destroyed, whether or not it changed a border.
			itemFactory.DestroySameLayerSideProxy(proxy);
		}
		sameLayerSideProxies.Clear();
	}

	/// <summary>
	/// Destroys the distance nodes from RouteLayers. RouteChannels reads distanceNodes, so this
	/// must come after Prepare for their edges to be mapped.
	/// </summary>
	public virtual void FinishLayers(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
	{
		for (int i = 0; i < distanceNodes.Count; i++)
		{
			Node distanceNode = (Node)distanceNodes[i];
			itemFactory.DestroyDistanceNode(distanceNode);
		}
		distanceNodes.Clear();
	}

	/// <summary>
	/// Creates same-layer proxy edges for edges whose ports face the other way (south at the
	/// target, north at the source) and switch proxies for same-layer edges joining a south and a
	/// north port.
	/// </summary>
	public virtual void SortLayers(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
	{
		// Created fresh on each call. CompactLayers dereferences and then nulls both lists, so it
		// needs this method to have run first.
		sameLayerProxyEdges = new ObjectArrayList(62);
		sameLayerSwitchProxies = new ObjectArrayList(62);
		for (int i = 0; i < layers.Size(); i++)
		{
			ILayer layer = layers.GetLayer(i);
			for (ListCell cell = layer.List.FirstCell; cell != null; cell = cell.Succ())
			{
				Node node = (Node)cell.Info;
				switch (layoutDataProvider.GetNodeData(node).Type)
				{
				case NodeDataType.Normal:
				case NodeDataType.GroupBegin:
				case NodeDataType.GroupEnd:
				case NodeDataType.ProxyForEdgeAtGroup:
				case NodeDataType.ProxyForContentEdgeAtGroup:
				{
					// Edges are walked from last to first, with the neighbour read before
					// processing. The walk thus does not depend on the current edge's links after
					// the factory has built proxies for it.
					Edge inEdge = node.LastInEdge;
					while (inEdge != null)
					{
						Edge previousInEdge = inEdge.PrevInEdge;
						IEdgeData edgeData = layoutDataProvider.GetEdgeData(inEdge);
						// An in-edge from the same layer i is a same-layer edge and may need a
						// switch proxy. An in-edge from another layer may need a same-layer proxy
						// for a south target port.
						if (layoutDataProvider.GetNodeData(inEdge.Source).Layer == i)
						{
							ProcessNodes(layoutGraph, layer, edgeData, itemFactory, node, inEdge);
						}
						else
						{
							ProcessEdges(layoutGraph, layer, edgeData, itemFactory, node, inEdge);
						}
						inEdge = previousInEdge;
					}
					Edge outEdge = node.LastOutEdge;
					while (outEdge != null)
					{
						Edge previousOutEdge = outEdge.PrevOutEdge;
						IEdgeData outEdgeData = layoutDataProvider.GetEdgeData(outEdge);
						INodeData targetData = layoutDataProvider.GetNodeData(outEdge.Target);
						// Out-edges to other layers may need a proxy for a north source port.
						// Same-layer out-edges are otherwise handled from their target's in-edge
						// side.
						if (targetData.Layer != i)
						{
							ProcessEdges(layoutGraph, layer, outEdgeData, itemFactory, node, outEdge);
						}
						else if (targetData.Type == NodeDataType.RecursiveEdgeDummy)
						{
							ProcessNodes(layoutGraph, layer, outEdgeData, itemFactory, node, outEdge);
						}
						outEdge = previousOutEdge;
					}
					break;
				}
				}
			}
		}
	}

	/// <summary>
	/// Adds a switch proxy only when one end has a south port and the other a north port, in either
	/// pairing. A missing constraint at either end rules it out.
	/// </summary>
	public virtual void ProcessNodes(LayoutGraph layoutGraph, ILayer layer, IEdgeData edgeData, IItemFactory itemFactory, Node node, Edge edge)
	{
		PortConstraint sourcePortConstraint = edgeData.SourcePortConstraint;
		PortConstraint targetPortConstraint = edgeData.TargetPortConstraint;
		if (sourcePortConstraint != null && targetPortConstraint != null && ((sourcePortConstraint.AtSouth && targetPortConstraint.AtNorth) || (sourcePortConstraint.AtNorth && targetPortConstraint.AtSouth)))
		{
			sameLayerSwitchProxies.Add(itemFactory.CreateSameLayerSwitchProxy(layer, edge));
		}
	}

	/// <summary>
	/// At the target end an edge gets a same-layer proxy for a south port; at the source end, for a
	/// north port. node decides which end is meant.
	/// </summary>
	public virtual void ProcessEdges(LayoutGraph layoutGraph, ILayer layer, IEdgeData edgeData, IItemFactory itemFactory, Node node, Edge edge)
	{
		if (node == edge.Target)
		{
			if (edgeData.TargetPortConstraint != null && edgeData.TargetPortConstraint.AtSouth)
			{
				Edge proxyEdge = itemFactory.CreateSameLayerProxy(layer, edge, node);
				sameLayerProxyEdges.Add(proxyEdge);
			}
		}
		else if (edgeData.SourcePortConstraint != null && edgeData.SourcePortConstraint.AtNorth)
		{
			Edge proxyEdge = itemFactory.CreateSameLayerProxy(layer, edge, node);
			sameLayerProxyEdges.Add(proxyEdge);
		}
	}

	/// <summary>
	/// Destroys every proxy edge and switch proxy from SortLayers and drops both lists. A second
	/// call without a new SortLayers fails on the null lists.
	/// </summary>
	public virtual void CompactLayers(LayoutGraph layoutGraph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
	{
		for (int i = 0; i < sameLayerProxyEdges.Count; i++)
		{
			Edge proxyEdge = (Edge)sameLayerProxyEdges[i];
			itemFactory.DestroySameLayerProxy(proxyEdge);
		}
		for (int j = 0; j < sameLayerSwitchProxies.Count; j++)
		{
			Node switchProxy = (Node)sameLayerSwitchProxies[j];
			itemFactory.DestroySameLayerSwitchProxy(switchProxy);
		}
		sameLayerSwitchProxies.Clear();
		sameLayerSwitchProxies = null;
		sameLayerProxyEdges.Clear();
		sameLayerProxyEdges = null;
	}

	/// <summary>
	/// Two known rows differ by identity. When exactly one layer has no row, the known row is
	/// compared with previousRow, so a missing row is treated as previousRow. Two missing rows
	/// never count as a change.
	/// </summary>
	private bool IsRowChange(ILayer upperLayer, ILayer lowerLayer)
	{
		RowDescriptor row = upperLayer.Row;
		RowDescriptor row2 = lowerLayer.Row;
		if (row != null && row2 != null)
		{
			return row != row2;
		}
		if (row == null && row2 == null)
		{
			return false;
		}
		if (row == null)
		{
			return row2 != previousRow;
		}
		return row2 == null && row != previousRow;
	}

	/// <summary>
	/// Returns the grid rows strictly between two rows, top to bottom. A null upper row means every
	/// row above lowerRow; a null lowerRow means every row below upperRow. The result is empty
	/// without a partition grid or when both are null.
	/// </summary>
	private YList GetRowsBetween(RowDescriptor upperRow, RowDescriptor lowerRow, LayoutGraph layoutGraph)
	{
		PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(layoutGraph);
		YList rows = new YList();
		if (partitionGrid != null && (upperRow != null || lowerRow != null))
		{
			if (upperRow == null)
			{
				int index = lowerRow.Index;
				for (int i = 0; i < index; i++)
				{
					rows.AddLast(partitionGrid.GetRow(i));
				}
			}
			else if (lowerRow == null)
			{
				for (int j = upperRow.Index + 1; j < partitionGrid.GetRowsInternal().Count; j++)
				{
					rows.AddLast(partitionGrid.GetRow(j));
				}
			}
			else
			{
				// Min and max make the result independent of argument order: rows with index 1 and
				// 4 give rows 2 and 3 either way.
				int last = lowerRow.Index;
				int first = Math.Min(upperRow.Index, last);
				last = Math.Max(upperRow.Index, last);
				for (int k = first + 1; k < last; k++)
				{
					rows.AddLast(partitionGrid.GetRow(k));
				}
			}
		}
		return rows;
	}

	/// <summary>
	/// Stacks the rows above row upward from its computed position at their minimum heights. With
	/// row at 100 and rows 0 and 1 of heights 30 and 20, row 1 gets 80 and row 0 gets 50.
	/// </summary>
	private void PlaceRowsAbove(RowDescriptor row, LayoutGraph layoutGraph)
	{
		YList rows = GetRowsBetween(null, row, layoutGraph);
		if (!rows.IsEmpty())
		{
			// Reversed so the row nearest to row is placed first.
			rows.Reverse();
			double position = row.ComputedPosition;
			for (ICursor cursor = rows.Cursor(); cursor.Ok; cursor.Next())
			{
				RowDescriptor rowDescriptor = (RowDescriptor)cursor.Current;
				position -= rowDescriptor.MinimumHeight;
				rowDescriptor.ComputedPosition = position;
				rowDescriptor.ComputedHeight = rowDescriptor.MinimumHeight;
			}
		}
	}

	/// <summary>
	/// Stacks the rows below row downward from its bottom, each at its minimum height.
	/// </summary>
	private void PlaceRowsBelow(RowDescriptor row, LayoutGraph layoutGraph)
	{
		YList rows = GetRowsBetween(row, null, layoutGraph);
		if (!rows.IsEmpty())
		{
			double position = row.ComputedPosition + row.ComputedHeight;
			for (ICursor cursor = rows.Cursor(); cursor.Ok; cursor.Next())
			{
				RowDescriptor rowDescriptor = (RowDescriptor)cursor.Current;
				rowDescriptor.ComputedPosition = position;
				rowDescriptor.ComputedHeight = rowDescriptor.MinimumHeight;
				position += rowDescriptor.ComputedHeight;
			}
		}
	}

	/// <summary>
	/// Places the rows between two rows directly below upperRow at minimum height and returns the y
	/// where the last one ends.
	/// </summary>
	private double PlaceRowsBetween(RowDescriptor upperRow, RowDescriptor lowerRow, LayoutGraph layoutGraph)
	{
		double position = upperRow.ComputedPosition + upperRow.ComputedHeight;
		for (ICursor cursor = GetRowsBetween(upperRow, lowerRow, layoutGraph).Cursor(); cursor.Ok; cursor.Next())
		{
			RowDescriptor rowDescriptor = (RowDescriptor)cursor.Current;
			rowDescriptor.ComputedPosition = position;
			rowDescriptor.ComputedHeight = rowDescriptor.MinimumHeight;
			position += rowDescriptor.ComputedHeight;
		}
		return position;
	}

	/// <summary>
	/// Sum of the minimum heights of the rows strictly between the two rows, or 0 when there are
	/// none.
	/// </summary>
	private double GetHeightOfRowsBetween(RowDescriptor upperRow, RowDescriptor lowerRow, LayoutGraph layoutGraph)
	{
		double height = 0.0;
		YList rows = GetRowsBetween(upperRow, lowerRow, layoutGraph);
		if (!rows.IsEmpty())
		{
			for (ICursor cursor = rows.Cursor(); cursor.Ok; cursor.Next())
			{
				RowDescriptor rowDescriptor = (RowDescriptor)cursor.Current;
				height += rowDescriptor.MinimumHeight;
			}
		}
		return height;
	}

	/// <summary>
	/// True only when every edge has data and a descriptor whose group routing style is Polyline. A
	/// graph without edges gives true; a null provider gives false.
	/// </summary>
	private bool AllGroupEdgesPolyline(LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider)
	{
		if (layoutDataProvider == null)
		{
			return false;
		}
		IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			IEdgeData edgeData = layoutDataProvider.GetEdgeData(edgeCursor.Edge);
			if (edgeData == null || edgeData.EdgeLayoutDescriptor == null || edgeData.EdgeLayoutDescriptor.RoutingStyle.EdgeGroupRoutingStyle != EdgeRoutingStyle.Polyline)
			{
				return false;
			}
			edgeCursor.Next();
		}
		return true;
	}

	/// <summary>
	/// Processes one layer per iteration. It moves the layer down by offset, packs the horizontal
	/// segments of the gap below it, converts packed positions into bends or dummy-node positions,
	/// grows offset by the gap size and merges everything placed into lowerBorder. Layers of source
	/// or target group nodes are folded into the gap above them unless group edges are polyline.
	/// </summary>
	private void RouteChannels(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
	{
		// Polyline edges of the current gap are routed separately by RouteChannel; the list is
		// cleared for each gap.
		IList<object> polylineEdges = new ObjectArrayList(120);
		// Total downward shift so far. A layer's nodes are moved by it when that layer is reached,
		// and each routed gap adds its distance to it.
		double offset = 0.0;
		FrontierPacker packer = new FrontierPacker(gridSnapper);
		long startTime = LangSupport.GetFixedTimeMillis();
		// Splits the time limit evenly across layers as the packer's rank iteration limit: 4
		// layers and a limit of 1000 give 250 each.
		long layerTimeLimit = ((timeLimit != long.MaxValue) ? (timeLimit / layers.Size()) : long.MaxValue);
		packer.SetRankIterationLimit(layerTimeLimit);
		// A limit below 10, including 0 from a negative SetTimeLimit, sets all three packer counts
		// to zero; otherwise they are unbounded until a setting or an overrun changes them.
		if (timeLimit < 10)
		{
			packer.SetMaxEdgeCount(0);
			packer.SetMaxComponentSize(0);
			packer.SetMaxCandidateEdges(0);
		}
		else
		{
			packer.SetMaxEdgeCount(int.MaxValue);
			packer.SetMaxComponentSize(int.MaxValue);
			packer.SetMaxCandidateEdges(int.MaxValue);
		}
		// Explicit ChannelRouter options override the limits derived from the time limit.
		if (settings != null)
		{
			object value = settings["ChannelRouter.maximalConstraintSimplexDuration"];
			if (value is IConvertible)
			{
				packer.SetRankIterationLimit(LangSupport.ConvertToInt64((IConvertible)value));
			}
			value = settings["ChannelRouter.segmentMisgraphEdgeLimit"];
			if (value is IConvertible)
			{
				packer.SetMaxEdgeCount(LangSupport.ConvertToInt32((IConvertible)value));
			}
			value = settings["ChannelRouter.maxConstraintsCount"];
			if (value is IConvertible)
			{
				packer.SetMaxCandidateEdges(LangSupport.ConvertToInt32((IConvertible)value));
			}
			value = settings["ChannelRouter.segmentMisGraphLimit"];
			if (value is IConvertible)
			{
				packer.SetMaxComponentSize(LangSupport.ConvertToInt32((IConvertible)value));
			}
		}
		// Maps each edge covered by a distance node to that node, so the same-layer border
		// computations can find it.
		HashMap distanceNodeMap = new HashMap();
		IToggleable distanceNodeIterator = CollectionExtensions.AsIterator(distanceNodes);
		while (distanceNodeIterator.IsEnabled())
		{
			Node distanceNode = (Node)distanceNodeIterator.GetValue();
			NodeDataTypes.BusNodeData busData = (NodeDataTypes.BusNodeData)layoutDataProvider.GetNodeData(distanceNode);
			foreach (Edge busEdge in busData.edges)
			{
				distanceNodeMap[busEdge] = distanceNode;
			}
		}
		// Records the segment that leaves a real node, group proxy or side proxy, keyed by its
		// original edge. ComputeRequiredDistance later finds the true start of an edge whose
		// current segment starts at a dummy. Segments into source or target group nodes are not
		// recorded.
		firstSegmentEdgeMap = Maps.CreateHashedEdgeMap();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			INodeData nodeData = layoutDataProvider.GetNodeData(node);
			if (IsRealOrGroupProxy(nodeData) || nodeData.Type == NodeDataType.SideProxy)
			{
				IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null);
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					INodeData targetData = layoutDataProvider.GetNodeData(edge.Target);
					if (targetData.Type != NodeDataType.SourceGroupNode && targetData.Type != NodeDataType.TargetGroupNode)
					{
						Edge associatedEdge = layoutDataProvider.GetEdgeData(edge).AssociatedEdge;
						if (associatedEdge != null)
						{
							firstSegmentEdgeMap.Set(associatedEdge, edge);
						}
						else
						{
							firstSegmentEdgeMap.Set(edge, edge);
						}
					}
					edgeCursor.Next();
				}
			}
			nodeCursor.Next();
		}
		// The packer is created with padding 0. lowerBorder starts at double.MinValue across all
		// x, so initially nothing blocks the first gap.
		packer.Padding(0.0);
		BorderLine lowerBorder = new BorderLine(double.MinValue, double.MaxValue, double.MinValue);
		// When all group edges are polyline, group-node layers are routed like ordinary layers.
		bool groupEdgesPolyline = AllGroupEdgesPolyline(graph, layoutDataProvider);
		EdgeLabelPlacer labelPlacer = EdgeLabelPlacer.GetInstance(graph);
		for (int layerIndex = 0; layerIndex < layers.Size(); layerIndex++)
		{
			ILayer layer = layers.GetLayer(layerIndex);
			NodeList layerNodes = layer.List;
			// Top outline of this layer. It is only fed to the packer for the first layer; below
			// that, the targetBorder of the previous gap plays this role.
			BorderLine upperBorder = new BorderLine(double.MinValue, double.MaxValue, double.MaxValue);
			// With overlap allowed the smallest node bottom is kept, otherwise the largest;
			// RouteChannel uses it as the fallback bottom of the upper side.
			double layerBottom = (layerOverlapAllowed ? double.MaxValue : double.MinValue);
			// Moves every node of the layer down by the snapped offset before any border is taken
			// from it.
			for (ListCell cell = layerNodes.LastCell; cell != null; cell = cell.Pred())
			{
				Node node = (Node)cell.Info;
				INodeLayout nodeLayout = graph.GetNodeLayout(node);
				offset = gridSnapper.SnapUp(offset);
				nodeLayout.SetLocation(nodeLayout.X, nodeLayout.Y + offset);
				if (layerIndex == 0)
				{
					AddNodeBorder(graph, layoutDataProvider, upperBorder, node, nodeLayout, 0.0, true);
				}
				// The node has just been shifted, so its outline goes into lowerBorder with offset
				// 0.
				AddNodeBorder(graph, layoutDataProvider, lowerBorder, node, nodeLayout, 0.0, false);
				layerBottom = (layerOverlapAllowed ? Math.Min(layerBottom, nodeLayout.Y + nodeLayout.Height) : Math.Max(layerBottom, nodeLayout.Y + nodeLayout.Height));
			}
			packer.BottomBorderLine(lowerBorder);
			// The space above the first layer is packed once on its own: same-layer edges routed
			// above the layer, group space and the first row's top inset.
			if (layerIndex == 0)
			{
				packer.TopBorderLine(upperBorder);
				sameLayerEdgeHandler.SetSameLayerBorderValues(graph, packer, layer, layoutDataProvider, true, offset);
				groupHierarchy.ReserveGroupSpace(packer, layer, true, offset);
				currentRow = layer.Row;
				if (currentRow != null)
				{
					packer.AddItemFixed(currentRow, 0.0, 0.0, currentRow.TopInset, double.MinValue, false, double.MaxValue, false);
				}
				packer.CompactSymmetrically();
				sameLayerEdgeHandler.RouteSameLayerEdges(graph, packer, layer, layoutDataProvider, true, 0.0);
				sameLayerEdgeHandler.ComputeSameLayerBorders(graph, lowerBorder, layer, layoutDataProvider, 0.0, distanceNodeMap);
				groupHierarchy.ApplyGroupSpacing(packer, layer, true, 0.0);
				if (currentRow != null)
				{
					// The first row's position comes from the packer; the rows above it are
					// stacked upward from there, and lowerBorder is raised to that position.
					double rowPosition = packer.GetPosition(currentRow);
					currentRow.ComputedPosition = rowPosition;
					PlaceRowsAbove(currentRow, graph);
					previousRow = currentRow;
					lowerBorder.SetMaxValue(double.MinValue, double.MaxValue, rowPosition);
				}
			}
			// Items from the previous gap are dropped so the packer starts empty for the gap below
			// this layer.
			packer.Reset();
			YList channelPoints = new YList();
			// Once the total time is exceeded, the packer is switched to fixed bounded counts for
			// every remaining gap.
			if (LangSupport.GetFixedTimeMillis() - startTime > timeLimit)
			{
				packer.SetMaxEdgeCount(100);
				packer.SetMaxComponentSize(20);
				packer.SetMaxCandidateEdges(500);
			}
			// Reserve room below the current layer for its downward same-layer edges and group
			// bottoms.
			sameLayerEdgeHandler.SetSameLayerBorderValues(graph, packer, layer, layoutDataProvider, false, offset);
			groupHierarchy.ReserveGroupSpace(packer, layer, false, offset);
			// Lowest point placed so far, snapped up. It is the packer's fallback and the y where
			// bus dummies start out.
			double channelTop = gridSnapper.SnapUp(lowerBorder.MaxValue);
			packer.FallbackValue(channelTop);
			polylineEdges.Clear();
			if (layerIndex < layers.Size() - 1)
			{
				ILayer nextLayer = layers.GetLayer(layerIndex + 1);
				double distance = 0.0;
				// afterNextLayer is only needed when a source group layer is followed by a target
				// group layer.
				ILayer afterNextLayer = ((layerIndex < layers.Size() - 2) ? layers.GetLayer(layerIndex + 2) : null);
				bool hasSourceGroupLayer;
				bool hasTargetGroupLayer;
				if (polygonalGroupRouting || groupEdgesPolyline)
				{
					hasSourceGroupLayer = false;
					hasTargetGroupLayer = false;
				}
				else
				{
					if (nextLayer.Type == LayerType.SourceGroupNodes)
					{
						hasSourceGroupLayer = true;
						hasTargetGroupLayer = afterNextLayer != null && afterNextLayer.Type == LayerType.TargetGroupNodes;
					}
					else if (nextLayer.Type == LayerType.TargetGroupNodes)
					{
						hasSourceGroupLayer = false;
						hasTargetGroupLayer = true;
					}
					else
					{
						hasSourceGroupLayer = false;
						hasTargetGroupLayer = false;
					}
					// The group layers are consumed by this gap: with both present the channel
					// runs from the current layer to the layer three below. The loop's own
					// increment then moves past them.
					if (hasSourceGroupLayer && hasTargetGroupLayer)
					{
						layerIndex += 2;
					}
					else if (hasSourceGroupLayer || hasTargetGroupLayer)
					{
						layerIndex++;
					}
				}
				// The layer below the whole channel, after any group layers were skipped.
				ILayer targetLayer = layers.GetLayer(layerIndex + 1);
				currentRow = null;
				// A row change adds a fixed row item whose gap is the height of the rows skipped
				// between previousRow and currentRow. Its minimum is the previous row's start plus
				// its minimum height.
				if (IsRowChange(layer, targetLayer))
				{
					currentRow = targetLayer.Row;
					double rowGap = GetHeightOfRowsBetween(previousRow, currentRow, graph);
					FrontierPacker.LabelItem rowItem = packer.AddItemFixed(currentRow, rowGap, previousRow.BottomInset, currentRow.TopInset, double.MinValue, false, double.MaxValue, true);
					rowItem.minBound = previousRow.ComputedPosition + previousRow.MinimumHeight;
					rowItem.minLimit = rowItem.minBound;
				}
				// The target layer has not been shifted yet, so its outline and top are taken with
				// offset added.
				double targetTop = double.MaxValue;
				BorderLine targetBorder = new BorderLine(double.MinValue, double.MaxValue, double.MaxValue);
				for (ListCell cell = targetLayer.List.LastCell; cell != null; cell = cell.Pred())
				{
					Node node = (Node)cell.Info;
					INodeLayout nodeLayout = graph.GetNodeLayout(node);
					targetTop = Math.Min(targetTop, nodeLayout.Y + offset);
					AddNodeBorder(graph, layoutDataProvider, targetBorder, node, nodeLayout, offset, true);
				}
				packer.TopBorderLine(targetBorder);
				// Starts from the negated GetDistanceTo value of the two outlines, plus the
				// minimum edge distance unless the layers are directly attached.
				// ComputeRequiredDistance and RouteChannel only raise it.
				double requiredDistance = -lowerBorder.GetDistanceTo(targetBorder) + (IsDirectlyAttached(layer.Type, nextLayer.Type) ? 0.0 : GetMinimumEdgeDistance());
				sameLayerEdgeHandler.SetSameLayerBorderValues(graph, packer, targetLayer, layoutDataProvider, true, offset);
				groupHierarchy.ReserveGroupSpace(packer, targetLayer, true, offset);
				bool hasPolylineEdges = false;
				// Ordinary gap: every out-edge of the upper layer's nodes crosses it on its own.
				if (!hasSourceGroupLayer && !hasTargetGroupLayer)
				{
					for (ListCell cell = layerNodes.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (node.FirstOutEdge == null)
						{
							continue;
						}
						NodeDataType type = layoutDataProvider.GetNodeData(node).Type;
						// Bus dummies and recursive-edge dummies are not routed through the
						// channel here.
						if (type == NodeDataType.BusStructureDummy || type == NodeDataType.RecursiveEdgeDummy)
						{
							continue;
						}
						for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
						{
							YPoint sourcePoint = graph.GetSourcePointAbs(edge);
							YPoint targetPoint = graph.GetTargetPointAbs(edge);
							// A non-vertical edge is either deferred as a polyline or packed as
							// one horizontal segment. Its end x values go into channelPoints,
							// which RouteChannel uses to find label gaps.
							if (sourcePoint.X != targetPoint.X)
							{
								if (IsPolyline(layoutDataProvider, edge))
								{
									polylineEdges.Add(edge);
									hasPolylineEdges = true;
								}
								else
								{
									AddSegment(graph, layoutDataProvider, packer, edge, null, false, edge, edge, offset, sourcePoint, targetPoint, true, false, labelPlacer);
									channelPoints.Add(sourcePoint);
									channelPoints.Add(targetPoint);
								}
							}
							else if (!IsPolyline(layoutDataProvider, edge))
							{
								channelPoints.Add(sourcePoint);
							}
							else
							{
								hasPolylineEdges = true;
							}
							// Every edge, vertical or not, may raise the gap through its
							// segment-length and minimum-length needs.
							requiredDistance = ComputeRequiredDistance(layoutDataProvider, packer, edge, edge, sourcePoint, targetPoint, graph, offset, requiredDistance);
						}
					}
					distance += RouteChannel(graph, layoutDataProvider, layer, layerBottom, targetLayer, targetTop, packer, polylineEdges, offset, requiredDistance, channelPoints, hasPolylineEdges, labelPlacer);
					// Reads the packed positions back into bends. Polyline edges already received
					// theirs in RouteChannel and only contribute their border.
					for (ListCell cell = layerNodes.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (node.FirstOutEdge == null)
						{
							continue;
						}
						NodeDataType type = layoutDataProvider.GetNodeData(node).Type;
						if (type == NodeDataType.BusStructureDummy || type == NodeDataType.RecursiveEdgeDummy)
						{
							continue;
						}
						for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
						{
							YPoint sourcePoint = graph.GetSourcePointAbs(edge);
							YPoint targetPoint = graph.GetTargetPointAbs(edge);
							if (sourcePoint.X == targetPoint.X)
							{
								continue;
							}
							if (!IsPolyline(layoutDataProvider, edge))
							{
								YList bends = GetBendPoints(edge);
								// An octilinear item yields up to four bends with 45-degree ends.
								// In the kind-1 case, with sourceX 200, RightPosition 180,
								// LeftPosition 120, targetX 100 and position 50, the bends are
								// (200,30), (180,50), (120,50) and (100,70). Equal left and right
								// positions leave only the two sloped ends.
								if (IsOctilinear(layoutDataProvider, edge))
								{
									FrontierPacker.LabelItem item = packer.GetItem(edge);
									if (!double.IsNaN(item.Position))
									{
										if (item.Kind() == 1)
										{
											bends.Add(new Point2D(sourcePoint.X, item.Position - (sourcePoint.X - item.RightPosition)));
											if (item.LeftPosition != item.RightPosition)
											{
												bends.Add(new Point2D(item.RightPosition, item.Position));
												bends.Add(new Point2D(item.LeftPosition, item.Position));
											}
											bends.Add(new Point2D(targetPoint.X, item.Position + (item.LeftPosition - targetPoint.X)));
										}
										else
										{
											bends.Add(new Point2D(sourcePoint.X, item.Position - (item.LeftPosition - sourcePoint.X)));
											if (item.LeftPosition != item.RightPosition)
											{
												bends.Add(new Point2D(item.LeftPosition, item.Position));
												bends.Add(new Point2D(item.RightPosition, item.Position));
											}
											bends.Add(new Point2D(targetPoint.X, item.Position + (targetPoint.X - item.RightPosition)));
										}
									}
								}
								else
								{
									// An orthogonal item gives two bends at its position. A NaN
									// position means the packer did not place it, and no bends are
									// added.
									double position = packer.GetPosition(edge);
									if (!double.IsNaN(position))
									{
										bends.Add(new Point2D(sourcePoint.X, position));
										bends.Add(new Point2D(targetPoint.X, position));
									}
								}
							}
							// Adds the edge's bend path to lowerBorder, so the next gap keeps
							// clear of it.
							AddBendBorder(edge, lowerBorder);
						}
					}
				}
				else if (hasSourceGroupLayer && hasTargetGroupLayer)
				{
					for (ListCell cell = nextLayer.List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (groupHierarchy.IsDummyNode(node))
						{
							continue;
						}
						object groupId = GetGroupId(node, layoutDataProvider);
						// A node without a group id (degree 2) is a pass-through. When its target
						// group node is one too, the chain from firstEdge to lastEdge is packed as
						// a single edge, as in the ordinary case.
						if (groupId == null)
						{
							Node targetGroupNode = node.FirstOutEdge.Target;
							if (GetGroupId(targetGroupNode, layoutDataProvider) == null)
							{
								Edge firstEdge = node.FirstInEdge;
								Edge lastEdge = targetGroupNode.FirstOutEdge;
								YPoint sourcePoint = graph.GetSourcePointAbs(firstEdge);
								YPoint targetPoint = graph.GetTargetPointAbs(lastEdge);
								if (sourcePoint.X != targetPoint.X)
								{
									if (IsPolyline(layoutDataProvider, firstEdge))
									{
										polylineEdges.Add(firstEdge);
										hasPolylineEdges = true;
									}
									else
									{
										AddSegment(graph, layoutDataProvider, packer, firstEdge, null, false, firstEdge, lastEdge, offset, sourcePoint, targetPoint, true, false, labelPlacer);
										channelPoints.Add(sourcePoint);
										channelPoints.Add(targetPoint);
									}
								}
								else if (!IsPolyline(layoutDataProvider, firstEdge))
								{
									channelPoints.Add(sourcePoint);
								}
								else
								{
									hasPolylineEdges = true;
								}
								requiredDistance = ComputeRequiredDistance(layoutDataProvider, packer, firstEdge, lastEdge, sourcePoint, targetPoint, graph, offset, requiredDistance);
							}
						}
						else
						{
							// For a grouped source bus, vertical drops from its target group nodes
							// into real or group-proxy nodes cap how low the bus may go. Vertical
							// in-edges from such nodes set how high it may go.
							double minBound = double.MinValue;
							double minLimit = double.MinValue;
							double maxBound = double.MaxValue;
							double maxLimit = double.MaxValue;
							for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
							{
								Node targetGroupNode = outEdge.Target;
								double centerX = graph.GetCenterX(targetGroupNode);
								for (Edge nextEdge = targetGroupNode.FirstOutEdge; nextEdge != null; nextEdge = nextEdge.NextOutEdge)
								{
									YPoint targetPoint = graph.GetTargetPointAbs(nextEdge);
									INodeData targetData = layoutDataProvider.GetNodeData(nextEdge.Target);
									if (centerX == targetPoint.X && IsRealOrGroupProxy(targetData))
									{
										double lowerBound = GetLowerGroupBound(packer, targetData, targetPoint.Y + offset);
										// Target top, minus the last segment length, minus the
										// target halo's top.
										maxBound = Math.Min(maxBound, lowerBound - GetMinimumSegmentLength(layoutDataProvider, nextEdge, false) - GetHalo(targetData).Top);
										maxLimit = Math.Min(maxBound, lowerBound);
									}
								}
							}
							YPoint center = graph.GetCenter(node);
							for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
							{
								YPoint sourcePoint = graph.GetSourcePointAbs(inEdge);
								channelPoints.Add(sourcePoint);
								// Non-vertical in-edges share the group's horizontal position
								// through groupId and are attached at both ends.
								if (sourcePoint.X != center.X)
								{
									FrontierPacker.LabelItem item = AddSegment(graph, layoutDataProvider, packer, inEdge, groupId, true, inEdge, inEdge, offset, sourcePoint, center, true, true, labelPlacer);
									channelPoints.Add(center);
									item.maxBound = Math.Min(item.maxBound, maxBound);
									item.maxLimit = Math.Min(item.maxLimit, maxLimit);
								}
								else
								{
									// A vertical in-edge from a real or group-proxy node pushes
									// the bus below that node by the first segment length plus the
									// halo bottom.
									INodeData sourceData = layoutDataProvider.GetNodeData(inEdge.Source);
									if (IsRealOrGroupProxy(sourceData))
									{
										double upperBound = GetUpperGroupBound(packer, sourceData, sourcePoint.Y);
										minBound = Math.Max(minBound, upperBound + GetMinimumSegmentLength(layoutDataProvider, inEdge, true) + GetHalo(sourceData).bottom);
										minLimit = Math.Max(minBound, upperBound);
									}
								}
							}
							// A fresh object groups the out-segments of this bus that go to
							// ungrouped target group nodes, so they share one position.
							object channelGroup = new object();
							for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
							{
								Node targetGroupNode = outEdge.Target;
								object targetGroupId = GetGroupId(targetGroupNode, layoutDataProvider);
								// An ungrouped target group node passes straight through, so the
								// segment runs from the bus centre to the final target point.
								if (targetGroupId == null)
								{
									Edge lastEdge = targetGroupNode.FirstOutEdge;
									YPoint targetPoint = graph.GetTargetPointAbs(lastEdge);
									channelPoints.Add(targetPoint);
									if (targetPoint.X != center.X)
									{
										FrontierPacker.LabelItem item = AddSegment(graph, layoutDataProvider, packer, outEdge, channelGroup, true, outEdge, lastEdge, offset, center, targetPoint, true, false, labelPlacer);
										channelPoints.Add(center);
										item.minBound = minBound;
										item.minLimit = minLimit;
									}
								}
								else
								{
									YPoint targetCenter = graph.GetCenter(targetGroupNode);
									channelPoints.Add(targetCenter);
									if (center.X != targetCenter.X)
									{
										// Same group id: the segment joins this bus's group;
										// otherwise it becomes a standalone item, and the bus
										// centre is also recorded for label gaps.
										if (targetGroupId.Equals(groupId))
										{
											AddSegment(graph, layoutDataProvider, packer, outEdge, groupId, true, outEdge, outEdge, offset, center, targetCenter, true, false, labelPlacer);
										}
										else
										{
											AddSegment(graph, layoutDataProvider, packer, outEdge, null, true, outEdge, outEdge, offset, center, targetCenter, true, false, labelPlacer);
											channelPoints.Add(center);
										}
									}
								}
							}
						}
					}
					// Grouped target buses take minimum bounds from vertical edges that enter
					// their source group nodes from real or group-proxy nodes. Vertical out-edges
					// give the maximum bounds.
					for (ListCell cell = afterNextLayer.List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (groupHierarchy.IsDummyNode(node))
						{
							continue;
						}
						object groupId = GetGroupId(node, layoutDataProvider);
						if (groupId == null)
						{
							continue;
						}
						double minBound = double.MinValue;
						double minLimit = double.MinValue;
						for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
						{
							Node sourceGroupNode = inEdge.Source;
							YPoint sourceCenter = graph.GetCenter(sourceGroupNode);
							for (Edge previousEdge = sourceGroupNode.FirstInEdge; previousEdge != null; previousEdge = previousEdge.NextInEdge)
							{
								YPoint sourcePoint = graph.GetSourcePointAbs(previousEdge);
								INodeData sourceData = layoutDataProvider.GetNodeData(previousEdge.Source);
								if (sourcePoint.X == sourceCenter.X && IsRealOrGroupProxy(sourceData))
								{
									double upperBound = GetUpperGroupBound(packer, sourceData, sourcePoint.Y);
									minBound = Math.Max(minBound, upperBound + GetMinimumSegmentLength(layoutDataProvider, previousEdge, true) + GetHalo(sourceData).bottom);
									minLimit = Math.Max(minBound, upperBound);
								}
							}
						}
						double maxBound = double.MaxValue;
						double maxLimit = double.MaxValue;
						YPoint center = graph.GetCenter(node);
						for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
						{
							YPoint targetPoint = graph.GetTargetPointAbs(outEdge);
							channelPoints.Add(targetPoint);
							if (center.X != targetPoint.X)
							{
								FrontierPacker.LabelItem item = AddSegment(graph, layoutDataProvider, packer, outEdge, groupId, true, outEdge, outEdge, offset, center, targetPoint, false, false, labelPlacer);
								channelPoints.Add(center);
								item.minBound = Math.Max(item.minBound, minBound);
								item.minLimit = Math.Max(item.minLimit, minLimit);
							}
							else
							{
								INodeData targetData = layoutDataProvider.GetNodeData(outEdge.Target);
								if (IsRealOrGroupProxy(targetData))
								{
									double lowerBound = GetLowerGroupBound(packer, targetData, targetPoint.Y + offset);
									maxBound = Math.Min(maxBound, lowerBound - GetMinimumSegmentLength(layoutDataProvider, outEdge, false) - GetHalo(targetData).Top);
									maxLimit = Math.Min(maxBound, lowerBound);
								}
							}
						}
						// In-segments from ungrouped source group nodes share a fresh channel
						// group and obey this bus's maximum bounds.
						object channelGroup = new object();
						for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
						{
							Node sourceGroupNode = inEdge.Source;
							if (GetGroupId(sourceGroupNode, layoutDataProvider) == null)
							{
								Edge firstEdge = sourceGroupNode.FirstInEdge;
								YPoint sourcePoint = graph.GetSourcePointAbs(firstEdge);
								channelPoints.Add(sourcePoint);
								if (sourcePoint.X != center.X)
								{
									FrontierPacker.LabelItem item = AddSegment(graph, layoutDataProvider, packer, firstEdge, channelGroup, true, firstEdge, inEdge, offset, sourcePoint, center, true, false, labelPlacer);
									channelPoints.Add(center);
									item.maxBound = maxBound;
									item.maxLimit = maxLimit;
								}
							}
						}
					}
					distance += RouteChannel(graph, layoutDataProvider, layer, layerBottom, targetLayer, targetTop, packer, polylineEdges, offset, requiredDistance, channelPoints, hasPolylineEdges, labelPlacer);
					// Writes positions back for the source group layer. Pass-through dummies are
					// set at channelTop, or moved to their packed segment.
					for (ListCell cell = nextLayer.List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (groupHierarchy.IsDummyNode(node))
						{
							continue;
						}
						double centerX = graph.GetCenterX(node);
						object groupId = GetGroupId(node, layoutDataProvider);
						if (groupId == null)
						{
							Edge middleEdge = node.FirstOutEdge;
							Node targetGroupNode = middleEdge.Target;
							if (GetGroupId(targetGroupNode, layoutDataProvider) == null)
							{
								Edge firstEdge = node.FirstInEdge;
								Edge lastEdge = targetGroupNode.FirstOutEdge;
								YPoint sourcePoint = graph.GetSourcePointAbs(firstEdge);
								YPoint targetPoint = graph.GetTargetPointAbs(lastEdge);
								// Polyline chains were placed by RouteChannel; with layer overlap
								// their bends still go into lowerBorder.
								if (IsPolyline(layoutDataProvider, firstEdge) && sourcePoint.X != targetPoint.X)
								{
									if (layerOverlapAllowed)
									{
										AddBendBorder(firstEdge, lowerBorder);
									}
									continue;
								}
								// Both dummies start at channelTop at their own x; packed
								// positions below override their end points.
								graph.SetCenter(node, sourcePoint.X, channelTop);
								graph.SetCenter(targetGroupNode, targetPoint.X, channelTop);
								if (sourcePoint.X != targetPoint.X)
								{
									FrontierPacker.LabelItem item = packer.GetItem(firstEdge);
									double position = item.Position;
									if (!double.IsNaN(position))
									{
										// A rotated item is an octilinear chain. Here with Start
										// 100, LeftPosition 120, RightPosition 160, End 200 and
										// position 300, the bends are (100,280), (120,300) and
										// (160,300), and the chain ends at (200,340). The dummies'
										// edge ends are moved to that end point.
										if (item.IsRotated)
										{
											YList bends = GetBendPoints(firstEdge);
											double endY;
											if (sourcePoint.X < targetPoint.X)
											{
												bends.Add(new Point2D(sourcePoint.X, position - (item.LeftPosition - item.Start)));
												if (item.LeftPosition != item.RightPosition)
												{
													bends.Add(new Point2D(item.LeftPosition, position));
													bends.Add(new Point2D(item.RightPosition, position));
												}
												endY = position + (item.End - item.RightPosition);
											}
											else
											{
												bends.Add(new Point2D(sourcePoint.X, position - (item.End - item.RightPosition)));
												if (item.LeftPosition != item.RightPosition)
												{
													bends.Add(new Point2D(item.RightPosition, position));
													bends.Add(new Point2D(item.LeftPosition, position));
												}
												endY = position + (item.LeftPosition - item.Start);
											}
											graph.SetTargetPointAbs(firstEdge, new YPoint(targetPoint.X, endY));
											graph.SetSourcePointAbs(lastEdge, new YPoint(targetPoint.X, endY));
											AddBendBorder(firstEdge, lowerBorder);
										}
										else
										{
											// An orthogonal chain turns at the packed position:
											// the first edge ends and the last edge starts at that
											// y.
											graph.SetTargetPointAbs(firstEdge, new YPoint(sourcePoint.X, position));
											graph.SetSourcePointAbs(lastEdge, new YPoint(targetPoint.X, position));
											lowerBorder.MergeWithMax(new BorderLine(Math.Min(sourcePoint.X, targetPoint.X), Math.Max(sourcePoint.X, targetPoint.X), position));
										}
									}
								}
								// The middle edge is stretched between the ends just set, so the
								// two dummies are joined at the same y.
								graph.SetSourcePointAbs(middleEdge, graph.GetTargetPointAbs(firstEdge));
								graph.SetTargetPointAbs(middleEdge, graph.GetSourcePointAbs(targetGroupNode.FirstOutEdge));
							}
							else
							{
								graph.SetCenter(node, centerX, channelTop);
							}
							continue;
						}
						// A grouped source bus node is placed at the highest of its out-segment
						// positions, starting from channelTop.
						double nodeY = channelTop;
						for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
						{
							Node targetGroupNode = outEdge.Target;
							object targetGroupId = GetGroupId(targetGroupNode, layoutDataProvider);
							if (targetGroupId == null)
							{
								YPoint targetPoint = graph.GetTargetPointAbs(targetGroupNode.FirstOutEdge);
								graph.SetCenter(targetGroupNode, centerX, channelTop);
								if (targetPoint.X != centerX)
								{
									double position = packer.GetPosition(outEdge);
									if (!double.IsNaN(position))
									{
										nodeY = Math.Min(nodeY, position);
										graph.SetCenter(targetGroupNode, centerX, position);
										graph.SetTargetPointAbs(outEdge, new YPoint(centerX, position));
										graph.SetSourcePointAbs(targetGroupNode.FirstOutEdge, new YPoint(targetPoint.X, position));
										lowerBorder.MergeWithMax(new BorderLine(Math.Min(targetPoint.X, centerX), Math.Max(targetPoint.X, centerX), position));
									}
								}
								continue;
							}
							double targetCenterX = graph.GetCenterX(targetGroupNode);
							graph.SetCenter(targetGroupNode, targetCenterX, channelTop);
							// Only segments to a different group get explicit bends; segments
							// within the same group are carried by the group position.
							if (!targetGroupId.Equals(groupId) && centerX != targetCenterX)
							{
								double position = packer.GetPosition(outEdge);
								if (!double.IsNaN(position))
								{
									nodeY = Math.Min(nodeY, position);
									YList bends = GetBendPoints(outEdge);
									bends.Add(new Point2D(centerX, position));
									bends.Add(new Point2D(targetCenterX, position));
									lowerBorder.MergeWithMax(new BorderLine(Math.Min(targetCenterX, centerX), Math.Max(targetCenterX, centerX), position));
								}
							}
						}
						graph.SetCenter(node, centerX, nodeY);
						// When the packer placed the group as a whole, that position wins for the
						// node. In-edges end at their own segment position, or at the group
						// position when theirs is NaN or they are vertical.
						if (packer.IsGroupPlaced(groupId))
						{
							double groupPosition = packer.GetGroupPosition(groupId);
							graph.SetCenter(node, centerX, groupPosition);
							for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
							{
								YPoint sourcePoint = graph.GetSourcePointAbs(inEdge);
								if (sourcePoint.X != centerX)
								{
									double position = packer.GetPosition(inEdge);
									if (!double.IsNaN(position))
									{
										graph.SetTargetPointAbs(inEdge, new YPoint(sourcePoint.X, position));
									}
									else
									{
										graph.SetTargetPointAbs(inEdge, new YPoint(sourcePoint.X, groupPosition));
									}
								}
								else
								{
									graph.SetTargetPointAbs(inEdge, new YPoint(sourcePoint.X, groupPosition));
								}
							}
						}
					}
					// Target group buses take their group position, or channelTop when the group
					// was not placed. Their out-edges then start at their segment or group
					// position.
					for (ListCell cell = afterNextLayer.List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (groupHierarchy.IsDummyNode(node))
						{
							continue;
						}
						object groupId = GetGroupId(node, layoutDataProvider);
						if (groupId == null)
						{
							continue;
						}
						double centerX = graph.GetCenterX(node);
						if (packer.IsGroupPlaced(groupId))
						{
							double groupPosition = packer.GetGroupPosition(groupId);
							graph.SetCenter(node, centerX, groupPosition);
							for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
							{
								YPoint targetPoint = graph.GetTargetPointAbs(outEdge);
								if (targetPoint.X != centerX)
								{
									double position = packer.GetPosition(outEdge);
									if (!double.IsNaN(position))
									{
										graph.SetSourcePointAbs(outEdge, new YPoint(targetPoint.X, position));
										lowerBorder.MergeWithMax(new BorderLine(Math.Min(targetPoint.X, centerX), Math.Max(targetPoint.X, centerX), position));
									}
									else
									{
										graph.SetSourcePointAbs(outEdge, new YPoint(targetPoint.X, groupPosition));
									}
								}
								else
								{
									graph.SetSourcePointAbs(outEdge, new YPoint(targetPoint.X, groupPosition));
								}
							}
						}
						else
						{
							graph.SetCenter(node, centerX, channelTop);
						}
						// In-edges from pass-through source group nodes: a packed segment moves
						// both ends to its y. A vertical one places the pass-through node at
						// channelTop under the bus.
						for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
						{
							Node sourceGroupNode = inEdge.Source;
							if (GetGroupId(sourceGroupNode, layoutDataProvider) != null)
							{
								continue;
							}
							Edge firstEdge = sourceGroupNode.FirstInEdge;
							YPoint sourcePoint = graph.GetSourcePointAbs(firstEdge);
							if (sourcePoint.X != centerX)
							{
								double position = packer.GetPosition(firstEdge);
								if (!double.IsNaN(position))
								{
									graph.SetTargetPointAbs(firstEdge, new YPoint(sourcePoint.X, position));
									graph.SetSourcePointAbs(inEdge, new YPoint(centerX, position));
									lowerBorder.MergeWithMax(new BorderLine(Math.Min(sourcePoint.X, centerX), Math.Max(sourcePoint.X, centerX), position));
								}
							}
							else
							{
								graph.SetCenter(sourceGroupNode, new YPoint(centerX, channelTop));
							}
						}
					}
				}
				else if (hasSourceGroupLayer)
				{
					for (ListCell cell = nextLayer.List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (groupHierarchy.IsDummyNode(node))
						{
							continue;
						}
						object groupId = GetGroupId(node, layoutDataProvider);
						if (groupId == null)
						{
							Edge firstEdge = node.FirstInEdge;
							YPoint sourcePoint = graph.GetSourcePointAbs(firstEdge);
							Edge lastEdge = node.FirstOutEdge;
							YPoint targetPoint = graph.GetTargetPointAbs(lastEdge);
							if (sourcePoint.X != targetPoint.X)
							{
								if (IsPolyline(layoutDataProvider, firstEdge))
								{
									polylineEdges.Add(firstEdge);
									hasPolylineEdges = true;
								}
								else
								{
									AddSegment(graph, layoutDataProvider, packer, firstEdge, null, false, firstEdge, lastEdge, offset, sourcePoint, targetPoint, true, false, labelPlacer);
									channelPoints.Add(sourcePoint);
									channelPoints.Add(targetPoint);
								}
							}
							else if (!IsPolyline(layoutDataProvider, firstEdge))
							{
								channelPoints.Add(sourcePoint);
							}
							else
							{
								hasPolylineEdges = true;
							}
							requiredDistance = ComputeRequiredDistance(layoutDataProvider, packer, firstEdge, lastEdge, sourcePoint, targetPoint, graph, offset, requiredDistance);
							continue;
						}
						double minBound = double.MinValue;
						double minLimit = double.MinValue;
						double maxBound = double.MaxValue;
						double maxLimit = double.MaxValue;
						YPoint center = graph.GetCenter(node);
						for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
						{
							YPoint targetPoint = graph.GetTargetPointAbs(outEdge);
							INodeData targetData = layoutDataProvider.GetNodeData(outEdge.Target);
							if (center.X == targetPoint.X && IsRealOrGroupProxy(targetData))
							{
								double lowerBound = GetLowerGroupBound(packer, targetData, targetPoint.Y + offset);
								maxBound = Math.Min(maxBound, lowerBound - GetMinimumSegmentLength(layoutDataProvider, outEdge, false) - GetHalo(targetData).Top);
								maxLimit = Math.Min(maxBound, lowerBound);
							}
						}
						for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
						{
							YPoint sourcePoint = graph.GetSourcePointAbs(inEdge);
							channelPoints.Add(sourcePoint);
							if (sourcePoint.X != center.X)
							{
								FrontierPacker.LabelItem item = AddSegment(graph, layoutDataProvider, packer, inEdge, groupId, true, inEdge, inEdge, offset, sourcePoint, center, true, false, labelPlacer);
								channelPoints.Add(center);
								item.maxBound = Math.Min(item.maxBound, maxBound);
								item.maxLimit = Math.Min(item.maxLimit, maxLimit);
							}
							else
							{
								INodeData sourceData = layoutDataProvider.GetNodeData(inEdge.Source);
								if (IsRealOrGroupProxy(sourceData))
								{
									double upperBound = GetUpperGroupBound(packer, sourceData, sourcePoint.Y);
									minBound = Math.Max(minBound, upperBound + GetMinimumSegmentLength(layoutDataProvider, inEdge, true) + GetHalo(sourceData).bottom);
									minLimit = Math.Max(minBound, upperBound);
								}
							}
						}
						object channelGroup = new object();
						for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
						{
							YPoint targetPoint = graph.GetTargetPointAbs(outEdge);
							channelPoints.Add(targetPoint);
							if (targetPoint.X != center.X)
							{
								FrontierPacker.LabelItem item = AddSegment(graph, layoutDataProvider, packer, outEdge, channelGroup, true, outEdge, outEdge, offset, center, targetPoint, false, false, labelPlacer);
								channelPoints.Add(center);
								item.minBound = minBound;
								item.minLimit = minLimit;
							}
						}
					}
					// After packing, source bus nodes take their group position or channelTop.
					// Their out-edges get two bends at their packed positions.
					distance += RouteChannel(graph, layoutDataProvider, layer, layerBottom, targetLayer, targetTop, packer, polylineEdges, offset, requiredDistance, channelPoints, hasPolylineEdges, labelPlacer);
					for (ListCell cell = nextLayer.List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (groupHierarchy.IsDummyNode(node))
						{
							continue;
						}
						object groupId = GetGroupId(node, layoutDataProvider);
						if (groupId == null)
						{
							Edge firstEdge = node.FirstInEdge;
							YPoint sourcePoint = graph.GetSourcePointAbs(firstEdge);
							Edge lastEdge = node.FirstOutEdge;
							YPoint targetPoint = graph.GetTargetPointAbs(lastEdge);
							if (IsPolyline(layoutDataProvider, firstEdge) && sourcePoint.X != targetPoint.X)
							{
								if (layerOverlapAllowed)
								{
									AddBendBorder(firstEdge, lowerBorder);
								}
								continue;
							}
							graph.SetCenter(node, sourcePoint.X, channelTop);
							if (sourcePoint.X != targetPoint.X)
							{
								FrontierPacker.LabelItem item = packer.GetItem(firstEdge);
								double position = item.Position;
								if (!double.IsNaN(position))
								{
									if (item.IsRotated)
									{
										YList bends = GetBendPoints(firstEdge);
										double endY;
										if (sourcePoint.X < targetPoint.X)
										{
											bends.Add(new Point2D(sourcePoint.X, position - (item.LeftPosition - item.Start)));
											if (item.LeftPosition != item.RightPosition)
											{
												bends.Add(new Point2D(item.LeftPosition, position));
												bends.Add(new Point2D(item.RightPosition, position));
											}
											endY = position + (item.End - item.RightPosition);
										}
										else
										{
											bends.Add(new Point2D(sourcePoint.X, position - (item.End - item.RightPosition)));
											if (item.LeftPosition != item.RightPosition)
											{
												bends.Add(new Point2D(item.RightPosition, position));
												bends.Add(new Point2D(item.LeftPosition, position));
											}
											endY = position + (item.LeftPosition - item.Start);
										}
										graph.SetTargetPointAbs(firstEdge, new YPoint(targetPoint.X, endY));
										graph.SetSourcePointAbs(lastEdge, new YPoint(targetPoint.X, endY));
										AddBendBorder(firstEdge, lowerBorder);
									}
									else
									{
										graph.SetTargetPointAbs(firstEdge, new YPoint(sourcePoint.X, position));
										graph.SetSourcePointAbs(lastEdge, new YPoint(targetPoint.X, position));
										lowerBorder.MergeWithMax(new BorderLine(Math.Min(sourcePoint.X, targetPoint.X), Math.Max(sourcePoint.X, targetPoint.X), position));
									}
								}
							}
							continue;
						}
						double centerX = graph.GetCenterX(node);
						if (packer.IsGroupPlaced(groupId))
						{
							double groupPosition = packer.GetGroupPosition(groupId);
							graph.SetCenter(node, centerX, groupPosition);
							for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
							{
								YPoint sourcePoint = graph.GetSourcePointAbs(inEdge);
								if (sourcePoint.X != centerX)
								{
									double position = packer.GetPosition(inEdge);
									if (!double.IsNaN(position))
									{
										graph.SetTargetPointAbs(inEdge, new YPoint(sourcePoint.X, position));
									}
									else
									{
										graph.SetTargetPointAbs(inEdge, new YPoint(sourcePoint.X, groupPosition));
									}
								}
								else
								{
									graph.SetTargetPointAbs(inEdge, new YPoint(sourcePoint.X, groupPosition));
								}
							}
						}
						else
						{
							graph.SetCenter(node, centerX, channelTop);
						}
						for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
						{
							YPoint targetPoint = graph.GetTargetPointAbs(outEdge);
							if (targetPoint.X != centerX)
							{
								double position = packer.GetPosition(outEdge);
								if (!double.IsNaN(position))
								{
									YList bends = GetBendPoints(outEdge);
									bends.Add(new Point2D(centerX, position));
									bends.Add(new Point2D(targetPoint.X, position));
									lowerBorder.MergeWithMax(new BorderLine(Math.Min(targetPoint.X, centerX), Math.Max(targetPoint.X, centerX), position));
								}
							}
						}
					}
				}
				else
				{
					for (ListCell cell = nextLayer.List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (groupHierarchy.IsDummyNode(node))
						{
							continue;
						}
						object groupId = GetGroupId(node, layoutDataProvider);
						if (groupId == null)
						{
							Edge firstEdge = node.FirstInEdge;
							YPoint sourcePoint = graph.GetSourcePointAbs(firstEdge);
							Edge lastEdge = node.FirstOutEdge;
							YPoint targetPoint = graph.GetTargetPointAbs(lastEdge);
							if (sourcePoint.X != targetPoint.X)
							{
								if (IsPolyline(layoutDataProvider, firstEdge))
								{
									polylineEdges.Add(firstEdge);
									hasPolylineEdges = true;
								}
								else
								{
									// For a pass-through chain the item is keyed by lastEdge in
									// this case, and the readback below fetches it the same way.
									AddSegment(graph, layoutDataProvider, packer, lastEdge, null, false, firstEdge, lastEdge, offset, sourcePoint, targetPoint, true, false, labelPlacer);
									channelPoints.Add(sourcePoint);
									channelPoints.Add(targetPoint);
								}
							}
							else if (!IsPolyline(layoutDataProvider, firstEdge))
							{
								channelPoints.Add(sourcePoint);
							}
							else
							{
								hasPolylineEdges = true;
							}
							requiredDistance = ComputeRequiredDistance(layoutDataProvider, packer, firstEdge, lastEdge, sourcePoint, targetPoint, graph, offset, requiredDistance);
							continue;
						}
						YPoint center = graph.GetCenter(node);
						double minBound = double.MinValue;
						double minLimit = double.MinValue;
						for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
						{
							YPoint sourcePoint = graph.GetSourcePointAbs(inEdge);
							INodeData sourceData = layoutDataProvider.GetNodeData(inEdge.Source);
							if (sourcePoint.X == center.X && IsRealOrGroupProxy(sourceData))
							{
								double upperBound = GetUpperGroupBound(packer, sourceData, sourcePoint.Y);
								minBound = Math.Max(minBound, upperBound + GetMinimumSegmentLength(layoutDataProvider, inEdge, true) + GetHalo(sourceData).bottom);
								minLimit = Math.Max(minBound, upperBound);
							}
						}
						double maxBound = double.MaxValue;
						double maxLimit = double.MaxValue;
						for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
						{
							YPoint targetPoint = graph.GetTargetPointAbs(outEdge);
							channelPoints.Add(targetPoint);
							if (center.X != targetPoint.X)
							{
								FrontierPacker.LabelItem item = AddSegment(graph, layoutDataProvider, packer, outEdge, groupId, true, outEdge, outEdge, offset, center, targetPoint, false, false, labelPlacer);
								channelPoints.Add(center);
								item.minBound = Math.Max(item.minBound, minBound);
								item.minLimit = Math.Max(item.minLimit, minLimit);
							}
							else
							{
								INodeData targetData = layoutDataProvider.GetNodeData(outEdge.Target);
								if (IsRealOrGroupProxy(targetData))
								{
									double lowerBound = GetLowerGroupBound(packer, targetData, targetPoint.Y + offset);
									maxBound = Math.Min(maxBound, lowerBound - GetMinimumSegmentLength(layoutDataProvider, outEdge, false) - GetHalo(targetData).Top);
									maxLimit = Math.Min(maxLimit, lowerBound);
								}
							}
						}
						object channelGroup = new object();
						// In-segments of a grouped target bus share a fresh channel group and are
						// capped by the bounds from its vertical out-edges.
						for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
						{
							YPoint sourcePoint = graph.GetSourcePointAbs(inEdge);
							channelPoints.Add(sourcePoint);
							if (sourcePoint.X != center.X)
							{
								FrontierPacker.LabelItem item = AddSegment(graph, layoutDataProvider, packer, inEdge, channelGroup, true, inEdge, inEdge, offset, sourcePoint, center, true, false, labelPlacer);
								channelPoints.Add(center);
								item.maxBound = maxBound;
								item.maxLimit = maxLimit;
							}
						}
					}
					distance += RouteChannel(graph, layoutDataProvider, layer, layerBottom, targetLayer, targetTop, packer, polylineEdges, offset, requiredDistance, channelPoints, hasPolylineEdges, labelPlacer);
					for (ListCell cell = nextLayer.List.FirstCell; cell != null; cell = cell.Succ())
					{
						Node node = (Node)cell.Info;
						if (groupHierarchy.IsDummyNode(node))
						{
							continue;
						}
						object groupId = GetGroupId(node, layoutDataProvider);
						if (groupId == null)
						{
							Edge lastEdge = node.FirstOutEdge;
							YPoint targetPoint = graph.GetTargetPointAbs(lastEdge);
							Edge firstEdge = node.FirstInEdge;
							YPoint sourcePoint = graph.GetSourcePointAbs(firstEdge);
							if (IsPolyline(layoutDataProvider, lastEdge) && sourcePoint.X != targetPoint.X)
							{
								if (layerOverlapAllowed)
								{
									AddBendBorder(firstEdge, lowerBorder);
								}
								continue;
							}
							graph.SetCenter(node, sourcePoint.X, channelTop);
							if (sourcePoint.X != targetPoint.X)
							{
								// Bends of a rotated chain are stored on firstEdge even though the
								// item is keyed by lastEdge.
								FrontierPacker.LabelItem item = packer.GetItem(lastEdge);
								double position = item.Position;
								if (!double.IsNaN(position))
								{
									if (item.IsRotated)
									{
										YList bends = GetBendPoints(firstEdge);
										double endY;
										if (sourcePoint.X < targetPoint.X)
										{
											bends.Add(new Point2D(sourcePoint.X, position - (item.LeftPosition - item.Start)));
											if (item.LeftPosition != item.RightPosition)
											{
												bends.Add(new Point2D(item.LeftPosition, position));
												bends.Add(new Point2D(item.RightPosition, position));
											}
											endY = position + (item.End - item.RightPosition);
										}
										else
										{
											bends.Add(new Point2D(sourcePoint.X, position - (item.End - item.RightPosition)));
											if (item.LeftPosition != item.RightPosition)
											{
												bends.Add(new Point2D(item.RightPosition, position));
												bends.Add(new Point2D(item.LeftPosition, position));
											}
											endY = position + (item.LeftPosition - item.Start);
										}
										graph.SetTargetPointAbs(firstEdge, new YPoint(targetPoint.X, endY));
										graph.SetSourcePointAbs(lastEdge, new YPoint(targetPoint.X, endY));
										AddBendBorder(firstEdge, lowerBorder);
									}
									else
									{
										graph.SetTargetPointAbs(firstEdge, new YPoint(sourcePoint.X, position));
										graph.SetSourcePointAbs(lastEdge, new YPoint(targetPoint.X, position));
										lowerBorder.MergeWithMax(new BorderLine(Math.Min(sourcePoint.X, targetPoint.X), Math.Max(sourcePoint.X, targetPoint.X), position));
									}
								}
							}
							continue;
						}
						double centerX = graph.GetCenterX(node);
						// A placed group sets the bus y, and its out-edges start at their own
						// segment position or at the group position.
						if (packer.IsGroupPlaced(groupId))
						{
							double groupPosition = packer.GetGroupPosition(groupId);
							graph.SetCenter(node, centerX, groupPosition);
							for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
							{
								YPoint targetPoint = graph.GetTargetPointAbs(outEdge);
								if (targetPoint.X != centerX)
								{
									double position = packer.GetPosition(outEdge);
									if (!double.IsNaN(position))
									{
										graph.SetSourcePointAbs(outEdge, new YPoint(targetPoint.X, position));
									}
									else
									{
										graph.SetSourcePointAbs(outEdge, new YPoint(targetPoint.X, groupPosition));
									}
								}
								else
								{
									graph.SetSourcePointAbs(outEdge, new YPoint(targetPoint.X, groupPosition));
								}
							}
						}
						else
						{
							graph.SetCenter(node, centerX, channelTop);
						}
						// In-edges that are not vertical get two bends at their packed position,
						// and the span is added to lowerBorder.
						for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
						{
							YPoint sourcePoint = graph.GetSourcePointAbs(inEdge);
							if (sourcePoint.X != centerX)
							{
								double position = packer.GetPosition(inEdge);
								if (!double.IsNaN(position))
								{
									YList bends = GetBendPoints(inEdge);
									bends.Add(new Point2D(sourcePoint.X, position));
									bends.Add(new Point2D(centerX, position));
									lowerBorder.MergeWithMax(new BorderLine(Math.Min(sourcePoint.X, centerX), Math.Max(sourcePoint.X, centerX), position));
								}
							}
						}
					}
				}
				// Placeable labels take their item's position, or the packer's fallback when the
				// item was not placed.
				IToggleable items = packer.GetItems();
				while (items.IsEnabled())
				{
					FrontierPacker.LabelItem item = (FrontierPacker.LabelItem)items.GetValue();
					NodeLabelPlacer placer = item.model;
					if (IsPlaceable(placer))
					{
						double position = (double.IsNaN(item.Position) ? packer.FallbackValue() : item.Position);
						placer.SetPosition(position);
					}
				}
				// The gap distance shifts all later layers unless exact layering is enforced; the
				// sum is snapped up to the grid.
				if (!enforceExactLayering)
				{
					offset += distance;
					offset = gridSnapper.SnapUp(offset);
				}
				// The target layer's same-layer edges above it are routed with the new offset,
				// because its nodes move only in the next iteration.
				sameLayerEdgeHandler.RouteSameLayerEdges(graph, packer, targetLayer, layoutDataProvider, true, offset);
				sameLayerEdgeHandler.ComputeSameLayerBorders(graph, lowerBorder, targetLayer, layoutDataProvider, offset, distanceNodeMap);
				groupHierarchy.ApplyGroupSpacing(packer, targetLayer, true, offset);
			}
			else
			{
				// Last layer: the row item only holds the bottom inset, and its packed position
				// sets the last row's height; rows below are stacked from there.
				currentRow = layer.Row;
				if (currentRow != null)
				{
					FrontierPacker.LabelItem rowItem = packer.AddItemFixed(currentRow, 0.0, currentRow.BottomInset, 0.0, double.MinValue, true, double.MaxValue, true);
					rowItem.minBound = currentRow.ComputedPosition + currentRow.MinimumHeight;
					rowItem.minLimit = rowItem.minBound;
				}
				packer.CompactSymmetrically();
				sameLayerEdgeHandler.ComputeSameLayerBorders(graph, lowerBorder, layer, layoutDataProvider, offset, distanceNodeMap);
				if (currentRow != null)
				{
					double rowEnd = packer.GetPosition(currentRow);
					currentRow.ComputedHeight = rowEnd - currentRow.ComputedPosition;
					PlaceRowsBelow(currentRow, graph);
				}
			}
			// Same-layer edges below the current layer use offset 0, because its nodes were
			// shifted at the start of the iteration.
			sameLayerEdgeHandler.RouteSameLayerEdges(graph, packer, layer, layoutDataProvider, false, 0.0);
			sameLayerEdgeHandler.ComputeSameLayerBorders(graph, lowerBorder, layer, layoutDataProvider, 0.0, distanceNodeMap);
			groupHierarchy.ApplyGroupSpacing(packer, layer, false, 0.0);
			// With a row in effect, lowerBorder is raised to the row's position, so the next gap
			// starts below it.
			if (currentRow != null)
			{
				double rowPosition = packer.GetPosition(currentRow);
				lowerBorder.SetMaxValue(double.MinValue, double.MaxValue, rowPosition);
			}
		}
		firstSegmentEdgeMap = null;
	}

	/// <summary>
	/// Raises distance to what one chain from firstEdge to lastEdge needs. The need covers minimum
	/// first and last segment lengths with halos, back-loop and side-proxy lengths, and the edge's
	/// minimum length. The horizontal span and the vertical gap already present count against it.
	/// Only targets that are real, group proxies, side proxies or target back-loop proxies are
	/// considered.
	/// </summary>
	private double ComputeRequiredDistance(ILayoutDataProvider layoutDataProvider, FrontierPacker packer, Edge firstEdge, Edge lastEdge, YPoint start, YPoint end, LayoutGraph layoutGraph, double offset, double distance)
	{
		INodeData sourceData = layoutDataProvider.GetNodeData(firstEdge.Source);
		INodeData targetData = layoutDataProvider.GetNodeData(lastEdge.Target);
		if (IsRealOrGroupProxy(targetData) || targetData.Type == NodeDataType.SideProxy || targetData.Type == NodeDataType.TargetBackLoopProxy)
		{
			EdgeLayoutDescriptor edgeLayoutDescriptor = layoutDataProvider.GetEdgeData(firstEdge).EdgeLayoutDescriptor;
			double targetX = end.X;
			// A group-proxy target is bounded by its group's maxBound instead of its own top.
			double targetY = GetLowerGroupBound(packer, targetData, end.Y + offset);
			double sourceX;
			double sourceY;
			double firstSegmentLength = GetMinimumSegmentLength(layoutDataProvider, firstEdge, true);
			double lastSegmentLength = GetMinimumSegmentLength(layoutDataProvider, lastEdge, false);
			NodeHalo targetHalo = GetHalo(targetData);
			NodeHalo sourceHalo = GetHalo(sourceData);
			if (IsRealOrGroupProxy(sourceData) || sourceData.Type == NodeDataType.ProxyForContentEdgeAtGroup)
			{
				sourceX = start.X;
				sourceY = GetUpperGroupBound(packer, sourceData, start.Y);
				double needed = 0.0;
				if (edgeLayoutDescriptor != null)
				{
					if (IsRealOrGroupProxy(targetData))
					{
						// Between two real ends the larger of the two segment minimums plus both
						// halos is needed. For example, minimums 10 and 15 with zero halos give
						// 15; with sourceX 100, targetX 104, sourceY 50 and targetY 60 the need
						// becomes 15 - 4 - 10 = 1.
						needed = Math.Max(edgeLayoutDescriptor.MinimumFirstSegmentLength, edgeLayoutDescriptor.MinimumLastSegmentLength);
						needed += sourceHalo.bottom + targetHalo.Top;
					}
					else if (targetData.Type == NodeDataType.SideProxy)
					{
						needed = firstSegmentLength + sourceHalo.bottom;
					}
					else
					{
						// For a back-loop proxy target the lengths are combined with the part of
						// the associated node below the end point.
						Node associatedNode = targetData.AssociatedNode;
						needed = firstSegmentLength - lastSegmentLength - (layoutGraph.GetY(associatedNode) + layoutGraph.GetHeight(associatedNode) - end.Y) + sourceHalo.bottom;
					}
				}
				distance = Math.Max(distance, needed - Math.Abs(sourceX - targetX) - (targetY - sourceY));
			}
			else if (sourceData.Type == NodeDataType.SideProxy)
			{
				sourceX = start.X;
				sourceY = GetUpperGroupBound(packer, sourceData, start.Y);
				double needed = 0.0;
				if (IsRealOrGroupProxy(targetData) && edgeLayoutDescriptor != null)
				{
					needed = lastSegmentLength + targetHalo.Top;
				}
				distance = Math.Max(distance, needed - Math.Abs(sourceX - targetX) - (targetY - sourceY));
			}
			else if (sourceData.Type == NodeDataType.SourceBackLoopProxy)
			{
				sourceX = start.X;
				sourceY = GetUpperGroupBound(packer, sourceData, start.Y);
				double needed = 0.0;
				if (IsRealOrGroupProxy(targetData) && edgeLayoutDescriptor != null)
				{
					needed = lastSegmentLength - firstSegmentLength - (start.Y - layoutGraph.GetY(sourceData.AssociatedNode)) + targetHalo.Top;
				}
				distance = Math.Max(distance, needed - Math.Abs(sourceX - targetX) - (targetY - sourceY));
			}
			else
			{
				// A chain starting at a dummy is measured from its original first segment. This is
				// only done when the original edge joins two real nodes and that segment was
				// recorded; otherwise distance is returned unchanged.
				Edge associatedEdge = layoutDataProvider.GetEdgeData(firstEdge).AssociatedEdge;
				if (associatedEdge == null || !AreRealNodes(layoutDataProvider.GetNodeData(associatedEdge.Source), layoutDataProvider.GetNodeData(associatedEdge.Target)))
				{
					return distance;
				}
				Edge firstSegment = (Edge)firstSegmentEdgeMap.Get(associatedEdge);
				if (firstSegment == null)
				{
					return distance;
				}
				YPoint sourcePoint = ((LayoutGraph)firstSegment.Graph).GetSourcePointAbs(firstSegment);
				sourceX = sourcePoint.X;
				sourceY = GetUpperGroupBound(packer, layoutDataProvider.GetNodeData(associatedEdge.Source), sourcePoint.Y);
			}
			// A positive minimum length is shared among the proxy detours at both ends and the
			// vertical run here. Only what the detours do not cover, less span and gap, raises the
			// distance.
			if (edgeLayoutDescriptor != null && edgeLayoutDescriptor.MinimumLength > 0.0)
			{
				double sourceLength = GetSourceProxyLength(edgeLayoutDescriptor, sourceData, layoutGraph, firstEdge, layoutDataProvider, start);
				double targetLength = GetTargetProxyLength(edgeLayoutDescriptor, targetData, layoutGraph, lastEdge, layoutDataProvider, end);
				double remainingLength = edgeLayoutDescriptor.MinimumLength - sourceLength - targetLength;
				distance = Math.Max(distance, remainingLength - Math.Abs(sourceX - targetX) - (targetY - sourceY));
			}
		}
		return distance;
	}

	/// <summary>
	/// Length already covered by a source-side detour. A side proxy adds its first segment to the
	/// halo on the proxy's side. A source back-loop proxy counts two segments, the climb from the
	/// node top, two top halos and the width of its same-layer edge. Any other node, or a null
	/// descriptor, gives 0.
	/// </summary>
	private double GetSourceProxyLength(EdgeLayoutDescriptor edgeLayoutDescriptor, INodeData nodeData, LayoutGraph layoutGraph, Edge edge, ILayoutDataProvider layoutDataProvider, YPoint point)
	{
		if (edgeLayoutDescriptor != null)
		{
			NodeHalo halo = GetHalo(layoutDataProvider.GetNodeData(edge.Source));
			double segmentLength = GetMinimumSegmentLength(layoutDataProvider, edge, true);
			if (nodeData.Type == NodeDataType.SideProxy)
			{
				Node associatedNode = nodeData.AssociatedNode;
				// The right halo applies when the associated node lies left of the proxy,
				// otherwise the left halo.
				double sideHalo = ((layoutDataProvider.GetNodeData(associatedNode).Position < nodeData.Position) ? halo.right : halo.left);
				return segmentLength + sideHalo;
			}
			if (nodeData.Type == NodeDataType.SourceBackLoopProxy)
			{
				Node associatedNode2 = nodeData.AssociatedNode;
				double height = point.Y - layoutGraph.GetY(associatedNode2);
				Edge sameLayerEdge = (Edge)nodeData.FirstSameLayerEdgeCell.Info;
				double width = Math.Abs(layoutGraph.GetSourcePointAbs(sameLayerEdge).X - layoutGraph.GetTargetPointAbs(sameLayerEdge).X);
				return segmentLength * 2.0 + height + halo.Top * 2.0 + width;
			}
		}
		return 0.0;
	}

	/// <summary>
	/// Mirror of GetSourceProxyLength for the target end, using the last segment, the distance down
	/// to the node's bottom and the bottom halo.
	/// </summary>
	private double GetTargetProxyLength(EdgeLayoutDescriptor edgeLayoutDescriptor, INodeData nodeData, LayoutGraph layoutGraph, Edge edge, ILayoutDataProvider layoutDataProvider, YPoint point)
	{
		if (edgeLayoutDescriptor != null)
		{
			NodeHalo halo = GetHalo(layoutDataProvider.GetNodeData(edge.Target));
			double segmentLength = GetMinimumSegmentLength(layoutDataProvider, edge, false);
			if (nodeData.Type == NodeDataType.SideProxy)
			{
				Node associatedNode = nodeData.AssociatedNode;
				double sideHalo = ((layoutDataProvider.GetNodeData(associatedNode).Position < nodeData.Position) ? halo.right : halo.left);
				return segmentLength + sideHalo;
			}
			if (nodeData.Type == NodeDataType.TargetBackLoopProxy)
			{
				Node associatedNode2 = nodeData.AssociatedNode;
				double height = layoutGraph.GetY(associatedNode2) + layoutGraph.GetHeight(associatedNode2) - point.Y;
				Edge sameLayerEdge = (Edge)nodeData.FirstSameLayerEdgeCell.Info;
				double width = Math.Abs(layoutGraph.GetSourcePointAbs(sameLayerEdge).X - layoutGraph.GetTargetPointAbs(sameLayerEdge).X);
				return segmentLength * 2.0 + height + halo.bottom * 2.0 + width;
			}
		}
		return 0.0;
	}

	/// <summary>
	/// For a group proxy whose group has a packer item, the y is pushed down to that item's
	/// minBound. Other nodes keep value.
	/// </summary>
	private double GetUpperGroupBound(FrontierPacker packer, INodeData nodeData, double value)
	{
		double bound = value;
		if (IsGroupProxy(nodeData))
		{
			GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(nodeData.GroupNode);
			FrontierPacker.LabelItem item = packer.GetItem(groupInfo);
			bound = ((item == null) ? bound : Math.Max(bound, item.minBound));
		}
		return bound;
	}

	/// <summary>
	/// For a group proxy whose group has a packer item, the y is pulled up to that item's maxBound.
	/// Other nodes keep value.
	/// </summary>
	private double GetLowerGroupBound(FrontierPacker packer, INodeData nodeData, double value)
	{
		double result = value;
		if (IsGroupProxy(nodeData))
		{
			GroupNodeInfo groupInfo = groupHierarchy.GetGroupInfo(nodeData.GroupNode);
			FrontierPacker.LabelItem item = packer.GetItem(groupInfo);
			result = ((item == null) ? value : Math.Min(value, item.maxBound));
		}
		return result;
	}

	/// <summary>
	/// Adds one horizontal segment to the packer, standalone or in a shared group, and records
	/// ordering constraints against group items. It sets bounds from real or group-proxy ends and
	/// may attach a NodeLabelPlacer. minBound and maxBound include segment lengths and halos;
	/// minLimit and maxLimit only the end points.
	/// </summary>
	private FrontierPacker.LabelItem AddSegment(LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, FrontierPacker packer, object segment, object group, bool groupChannel, Edge firstEdge, Edge lastEdge, double offset, YPoint start, YPoint end, bool startAttached, bool endAttached, EdgeLabelPlacer labelPlacer)
	{
		double edgeDistance = GetEdgeDistance(layoutGraph, layoutDataProvider, firstEdge);
		double thickness = GetThickness(layoutDataProvider, firstEdge);
		// Group channels accept any non-orthogonal group style as sloped, while other segments
		// require an octilinear default style.
		bool octilinear = (groupChannel ? IsNonOrthogonalGroupEdge(layoutDataProvider, firstEdge) : IsOctilinear(layoutDataProvider, firstEdge));
		double octilinearLength = GetOctilinearSegmentLength(layoutDataProvider, firstEdge);
		FrontierPacker.LabelItem item;
		if (group != null)
		{
			item = packer.AddToGroup(segment, group, thickness, edgeDistance, start.X, startAttached, end.X, endAttached, octilinear, octilinearLength);
			if (segment is Edge)
			{
				Edge edge = (Edge)segment;
				INodeData sourceData = layoutDataProvider.GetNodeData(edge.Source);
				NodeDataType sourceType = sourceData.Type;
				INodeData targetData = layoutDataProvider.GetNodeData(edge.Target);
				NodeDataType targetType = targetData.Type;
				// Segments that touch a group proxy, or a side proxy of a group begin or end node,
				// are recorded against that group's item. The group node is always the first
				// argument when it is the source.
				if (sourceType == NodeDataType.ProxyForEdgeAtGroup)
				{
					packer.RecordGroupConstraint(groupHierarchy.GetGroupInfo(sourceData.GroupNode), group, 1);
				}
				else if (targetType == NodeDataType.ProxyForEdgeAtGroup)
				{
					packer.RecordGroupConstraint(group, groupHierarchy.GetGroupInfo(targetData.GroupNode), 1);
				}
				else if (sourceType == NodeDataType.SideProxy)
				{
					INodeData associatedData = layoutDataProvider.GetNodeData(sourceData.AssociatedNode);
					if (associatedData.Type == NodeDataType.GroupBegin || associatedData.Type == NodeDataType.GroupEnd)
					{
						packer.RecordGroupConstraint(groupHierarchy.GetGroupInfo(associatedData.GroupNode), group, 1);
					}
				}
				else if (targetType == NodeDataType.SideProxy)
				{
					INodeData associatedData2 = layoutDataProvider.GetNodeData(targetData.AssociatedNode);
					if (associatedData2.Type == NodeDataType.GroupBegin || associatedData2.Type == NodeDataType.GroupEnd)
					{
						packer.RecordGroupConstraint(group, groupHierarchy.GetGroupInfo(targetData.GroupNode), 1);
					}
				}
				// Content-edge proxies are only recorded when both ends lie in one layer.
				if (sourceData.Layer == targetData.Layer)
				{
					if (sourceType == NodeDataType.ProxyForContentEdgeAtGroup)
					{
						packer.RecordGroupConstraint(groupHierarchy.GetGroupInfo(sourceData.GroupNode), group, 1);
					}
					else if (targetType == NodeDataType.ProxyForContentEdgeAtGroup)
					{
						packer.RecordGroupConstraint(group, groupHierarchy.GetGroupInfo(targetData.GroupNode), 1);
					}
				}
			}
		}
		else
		{
			item = packer.AddItemWithFlags(segment, thickness, edgeDistance, start.X, startAttached, end.X, endAttached, octilinear, octilinearLength);
		}
		INodeData firstSourceData = layoutDataProvider.GetNodeData(firstEdge.Source);
		if (IsRealOrGroupProxy(firstSourceData))
		{
			double upperBound = GetUpperGroupBound(packer, firstSourceData, start.Y);
			// With an upper bound of 50, a first segment of 10 and a bottom halo of 5, minBound is
			// 65 and minLimit stays at 50.
			item.minBound = upperBound + GetMinimumSegmentLength(layoutDataProvider, firstEdge, true) + GetHalo(firstSourceData).bottom;
			item.minLimit = upperBound;
		}
		INodeData lastTargetData = layoutDataProvider.GetNodeData(lastEdge.Target);
		if (IsRealOrGroupProxy(lastTargetData))
		{
			double lowerBound = GetLowerGroupBound(packer, lastTargetData, end.Y + offset);
			item.maxBound = lowerBound - GetMinimumSegmentLength(layoutDataProvider, lastEdge, false) - GetHalo(lastTargetData).Top;
			item.maxLimit = lowerBound;
		}
		IDataProvider labelNodeMap = ((labelPlacer == null) ? null : labelPlacer.GetLabelNodeMap());
		// Labels are only placed on single-edge orthogonal segments. At least one end must be
		// Normal, and either end must appear in the label node map.
		if (placeLabelsOnHorizontalSegments && !octilinear && firstEdge == lastEdge && labelNodeMap != null)
		{
			Node source = firstEdge.Source;
			Node target = firstEdge.Target;
			if (IsNormalNode(source, layoutDataProvider) || IsNormalNode(target, layoutDataProvider))
			{
				if (labelNodeMap.Get(source) != null || labelNodeMap.Get(target) != null)
				{
					bool sourceIsNormal;
					// When the source is Normal the label node is the target, otherwise the
					// source; the flag tells the placer which case applies.
					Node labelNode = ((sourceIsNormal = IsNormalNode(source, layoutDataProvider)) ? target : source);
					item.model = new NodeLabelPlacer(labelNode, layoutDataProvider, start, end, sourceIsNormal, labelPlacer, firstEdge);
				}
			}
		}
		return item;
	}

	private static bool IsNormalNode(Node node, ILayoutDataProvider layoutDataProvider)
	{
		return layoutDataProvider.GetNodeData(node).Type == NodeDataType.Normal;
	}

	/// <summary>
	/// Length of the sloped part for octilinear segments, or 0 when routing is orthogonal only.
	/// </summary>
	private double GetOctilinearSegmentLength(ILayoutDataProvider layoutDataProvider, Edge edge)
	{
		if (!orthogonalRoutingOnly)
		{
			return HierarchicLayoutCore.GetOctilinearSegmentLength(layoutDataProvider.GetEdgeData(edge));
		}
		return 0.0;
	}

	private bool IsOctilinear(ILayoutDataProvider layoutDataProvider, Edge edge)
	{
		if (!orthogonalRoutingOnly && layoutDataProvider != null && layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor != null)
		{
			return layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor.RoutingStyle.DefaultEdgeRoutingStyle == EdgeRoutingStyle.Octilinear;
		}
		return false;
	}

	private bool IsNonOrthogonalGroupEdge(ILayoutDataProvider layoutDataProvider, Edge edge)
	{
		if (!orthogonalRoutingOnly && layoutDataProvider != null && layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor != null)
		{
			return layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor.RoutingStyle.EdgeGroupRoutingStyle != EdgeRoutingStyle.Orthogonal;
		}
		return false;
	}

	/// <summary>
	/// The descriptor's minimum distance, or minimumEdgeDistance when the edge has none.
	/// </summary>
	protected virtual double GetEdgeDistance(LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, Edge edge)
	{
		EdgeLayoutDescriptor edgeLayoutDescriptor = layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor;
		if (edgeLayoutDescriptor == null)
		{
			return minimumEdgeDistance;
		}
		return edgeLayoutDescriptor.MinimumDistance;
	}

	private double GetThickness(ILayoutDataProvider layoutDataProvider, Edge edge)
	{
		return layoutDataProvider.GetEdgeData(edge).Thickness;
	}

	/// <summary>
	/// Edges touching source or target group nodes follow the group routing style or
	/// polygonalGroupRouting. Other edges follow their descriptor's default style or, without one,
	/// polylineRoutingEnabled.
	/// </summary>
	private bool IsPolyline(ILayoutDataProvider layoutDataProvider, Edge edge)
	{
		if (orthogonalRoutingOnly)
		{
			return false;
		}
		EdgeLayoutDescriptor edgeLayoutDescriptor = layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor;
		NodeDataType sourceType = layoutDataProvider.GetNodeData(edge.Source).Type;
		if (sourceType == NodeDataType.SourceGroupNode || sourceType == NodeDataType.TargetGroupNode)
		{
			return polygonalGroupRouting || (edgeLayoutDescriptor != null && edgeLayoutDescriptor.RoutingStyle.EdgeGroupRoutingStyle == EdgeRoutingStyle.Polyline);
		}
		NodeDataType targetType = layoutDataProvider.GetNodeData(edge.Target).Type;
		if (targetType == NodeDataType.SourceGroupNode || targetType == NodeDataType.TargetGroupNode)
		{
			return polygonalGroupRouting || (edgeLayoutDescriptor != null && edgeLayoutDescriptor.RoutingStyle.EdgeGroupRoutingStyle == EdgeRoutingStyle.Polyline);
		}
		if (edgeLayoutDescriptor != null)
		{
			return edgeLayoutDescriptor.RoutingStyle.DefaultEdgeRoutingStyle == EdgeRoutingStyle.Polyline;
		}
		return polylineRoutingEnabled;
	}

	/// <summary>
	/// Returns the first or last segment minimum for one end, from the descriptor or the defaults.
	/// For a reversed edge the two are swapped.
	/// </summary>
	private double GetMinimumSegmentLength(ILayoutDataProvider layoutDataProvider, Edge edge, bool atSource)
	{
		IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
		EdgeLayoutDescriptor edgeLayoutDescriptor = edgeData.EdgeLayoutDescriptor;
		if (edgeLayoutDescriptor != null)
		{
			if (atSource)
			{
				if (!edgeData.Reversed)
				{
					return edgeLayoutDescriptor.MinimumFirstSegmentLength;
				}
				return edgeLayoutDescriptor.MinimumLastSegmentLength;
			}
			if (!edgeData.Reversed)
			{
				return edgeLayoutDescriptor.MinimumLastSegmentLength;
			}
			return edgeLayoutDescriptor.MinimumFirstSegmentLength;
		}
		if (atSource)
		{
			if (!edgeData.Reversed)
			{
				return defaultMinimumFirstSegmentLength;
			}
			return defaultMinimumLastSegmentLength;
		}
		if (!edgeData.Reversed)
		{
			return defaultMinimumLastSegmentLength;
		}
		return defaultMinimumFirstSegmentLength;
	}

	private double GetMinimumSlope(ILayoutDataProvider layoutDataProvider, Edge edge)
	{
		EdgeLayoutDescriptor edgeLayoutDescriptor = layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor;
		if (edgeLayoutDescriptor == null)
		{
			return defaultMinimumSlope;
		}
		return edgeLayoutDescriptor.MinimumSlope;
	}

	private double GetMinimumLength(ILayoutDataProvider layoutDataProvider, Edge edge)
	{
		EdgeLayoutDescriptor edgeLayoutDescriptor = layoutDataProvider.GetEdgeData(edge).EdgeLayoutDescriptor;
		if (edgeLayoutDescriptor == null)
		{
			return defaultMinimumPolylineDistance;
		}
		return edgeLayoutDescriptor.MinimumLength;
	}

	/// <summary>
	/// The layers and graph are not consulted; the cap is the configured default.
	/// </summary>
	private double GetMaxBonusDistance(LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, ILayer upperLayer, ILayer lowerLayer)
	{
		return defaultMaxBonusDistance;
	}

	private double GetMinimumLayerDistance(LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, ILayer upperLayer, ILayer lowerLayer)
	{
		if (IsDirectlyAttached(upperLayer.Type, lowerLayer.Type))
		{
			return 0.0;
		}
		return defaultMinimumLayerDistance;
	}

	/// <summary>
	/// True when the upper layer holds source labels or the lower layer holds target labels; the
	/// earlier checks only repeat those cases.
	/// </summary>
	private static bool IsDirectlyAttached(LayerType upperType, LayerType lowerType)
	{
		if (upperType != LayerType.SourceLabels || lowerType != LayerType.SourceLabels)
		{
			if (upperType != LayerType.TargetLabels || lowerType != LayerType.TargetLabels)
			{
				if (upperType != LayerType.SourceLabels)
				{
					return lowerType == LayerType.TargetLabels;
				}
				return true;
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// Copies the x values of the recorded channel points into an array and sorts it for the label
	/// gap search.
	/// </summary>
	private static double[] GetSortedXCoordinates(YList points)
	{
		double[] coordinates = new double[points.Count];
		int index = 0;
		for (ICursor cursor = points.Cursor(); cursor.Ok; cursor.Next())
		{
			coordinates[index++] = ((YPoint)cursor.Current).X;
		}
		ArrayUtilities.SortDoubles(coordinates);
		return coordinates;
	}

	/// <summary>
	/// A null placer counts as not placeable.
	/// </summary>
	private static bool IsPlaceable(NodeLabelPlacer placer)
	{
		if (placer != null)
		{
			return placer.IsFeasible;
		}
		return false;
	}

	/// <summary>
	/// Sizes one gap and returns its distance. Labels are fitted into gaps between channelPoints,
	/// polylines get bends from a sweep over their x ranges and the packer is compacted. The result
	/// is the largest of the packer extent, requiredDistance, the missing layer distance and the
	/// polyline length and slope needs, snapped up. Polyline ends, packed items and row positions
	/// are then shifted by it.
	/// </summary>
	private double RouteChannel(LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, ILayer upperLayer, double upperBottom, ILayer lowerLayer, double lowerTop, FrontierPacker packer, IList<object> polylineEdges, double offset, double requiredDistance, YList channelPoints, bool hasPolylineEdges, EdgeLabelPlacer labelPlacer)
	{
		double[] sortedX = GetSortedXCoordinates(channelPoints);
		IToggleable items = packer.GetItems();
		while (items.IsEnabled())
		{
			FrontierPacker.LabelItem item = (FrontierPacker.LabelItem)items.GetValue();
			NodeLabelPlacer placer = item.model;
			if (IsPlaceable(placer))
			{
				// Labels fit between vertical edge x values only when the gap has no polylines;
				// otherwise, or when no gap fits, the placer is marked infeasible.
				if (!hasPolylineEdges && placer.TryPlaceInGaps(sortedX))
				{
					item.lowerSpacing = placer.Above;
					item.upperSpacing = placer.Below;
					EdgeLabelPlacer.ClearNodeLabelLayout(placer.Node, layoutGraph, labelPlacer);
				}
				else
				{
					placer.ClearFeasibility();
				}
			}
		}
		// 0 for neighbouring layers, 1 or 2 when group layers sit between and polylines run
		// through dummy nodes.
		int skippedLayers = lowerLayer.Index - upperLayer.Index - 1;
		double minimumLengthExtent = 0.0;
		double slopeExtent = 0.0;
		GridSnapper snapper = GridSnapper.GetInstance(layoutGraph);
		if (polylineEdges.Count > 0)
		{
			// Rows are laid out and labels pushed before the sweep, so GetLowerShift and
			// GetUpperShift reflect the orthogonal items.
			packer.LayoutRows();
			packer.PushLabelsUp();
			packer.PushLabelsDown();
			// Each polyline becomes an interval from source x to end x, widened by its thickness
			// on both ends. Two entries per edge make a sweep where the second occurrence of an
			// edge closes it.
			EdgeCoordinate[] coordinates = new EdgeCoordinate[polylineEdges.Count * 2];
			for (int i = 0; i < polylineEdges.Count; i++)
			{
				Edge edge = (Edge)polylineEdges[i];
				double sourceX = layoutGraph.GetSourcePointAbs(edge).X;
				double targetX = layoutGraph.GetTargetPointAbs(GetChannelEndEdge(edge, skippedLayers)).X;
				double thickness = GetThickness(layoutDataProvider, edge);
				coordinates[i * 2] = new EdgeCoordinate((sourceX < targetX) ? (sourceX - thickness) : (sourceX + thickness), edge);
				coordinates[i * 2 + 1] = new EdgeCoordinate((sourceX < targetX) ? (targetX + thickness) : (targetX - thickness), edge);
			}
			int coordinateCount = polylineEdges.Count * 2;
			int openCount = 0;
			IList<object> overlapping = new ObjectArrayList(polylineEdges.Count);
			ArrayUtilities.SortArrayRange(coordinates, 0, coordinateCount, null);
			BitVector opened = new BitVector(layoutGraph.EdgeCount);
			int groupStart = 0;
			double minY = double.MinValue;
			double maxY = double.MaxValue;
			for (int j = 0; j < coordinateCount; j++)
			{
				Edge edge = (Edge)coordinates[j].edge;
				// A seen edge closes its interval; when nothing stays open, the collected edges
				// form one overlapping group.
				if (opened.Get(edge.Index))
				{
					openCount--;
					if (openCount == 0)
					{
						double startX = coordinates[groupStart].coordinate;
						double endX = coordinates[j].coordinate;
						// Shifts from the packer over the group's x range, falling back to the
						// upper layer bottom and lower layer top. They are clamped by the source
						// and target limits gathered while the edges opened.
						double bottom = packer.GetLowerShift(startX, endX, 0.0);
						if (double.IsNaN(bottom))
						{
							bottom = upperBottom;
						}
						bottom = Math.Min(maxY, bottom);
						double top = packer.GetUpperShift(startX, endX, 0.0);
						if (double.IsNaN(top))
						{
							top = lowerTop;
						}
						top = Math.Max(minY, top);
						// Thick edges are stacked side by side, left- and right-going separately
						// and ordered by x, so parallel ends do not overlap.
						if (HasThickEdges(overlapping, layoutDataProvider))
						{
							EdgeList leftPointing = new EdgeList();
							EdgeList rightPointing = new EdgeList();
							IToggleable edgeIterator = CollectionExtensions.AsIterator(overlapping);
							while (edgeIterator.IsEnabled())
							{
								Edge overlappingEdge = (Edge)edgeIterator.GetValue();
								YPoint sourcePoint = layoutGraph.GetSourcePointAbs(overlappingEdge);
								YPoint targetPoint = layoutGraph.GetTargetPointAbs(GetChannelEndEdge(overlappingEdge, skippedLayers));
								if (sourcePoint.X > targetPoint.X)
								{
									rightPointing.Add(overlappingEdge);
								}
								else
								{
									leftPointing.Add(overlappingEdge);
								}
							}
							ListUtilities.SortWithComparer(rightPointing, new SourceXComparer(layoutGraph));
							ListUtilities.SortWithComparer(leftPointing, new SourceXDescendingComparer(layoutGraph));
							AssignSourceBends(rightPointing, top, layoutGraph, layoutDataProvider, snapper);
							AssignSourceBends(leftPointing, top, layoutGraph, layoutDataProvider, snapper);
							ListUtilities.SortWithComparer(rightPointing, new TargetXComparer(layoutGraph));
							ListUtilities.SortWithComparer(leftPointing, new TargetXDescendingComparer(layoutGraph));
							AssignTargetBends(rightPointing, bottom, skippedLayers, offset, layoutGraph, layoutDataProvider, snapper);
							AssignTargetBends(leftPointing, bottom, skippedLayers, offset, layoutGraph, layoutDataProvider, snapper);
							IToggleable bendIterator = CollectionExtensions.AsIterator(overlapping);
							while (bendIterator.IsEnabled())
							{
								Edge overlappingEdge = (Edge)bendIterator.GetValue();
								YList bends = GetBendPoints(overlappingEdge);
								Point2D firstBend = (Point2D)bends.First;
								Point2D lastBend = (Point2D)bends.Last;
								YPoint sourcePoint = layoutGraph.GetSourcePointAbs(overlappingEdge);
								YPoint targetPoint = layoutGraph.GetTargetPointAbs(overlappingEdge);
								double halfThickness = GetThickness(layoutDataProvider, overlappingEdge) * 0.5;
								double dx = Math.Abs(sourcePoint.X - targetPoint.X);
								double dy = lastBend.Y - firstBend.Y;
								minimumLengthExtent = Math.Max(minimumLengthExtent, GetMinimumLength(layoutDataProvider, overlappingEdge) - dy) + halfThickness;
								slopeExtent = Math.Max(slopeExtent, dx * GetMinimumSlope(layoutDataProvider, overlappingEdge) - dy) + halfThickness;
							}
						}
						else
						{
							// Thin edges get one bend under the source, snapped up and no higher
							// than top. They get another at the end x, snapped down and no lower
							// than the lower of bottom and the shifted target.
							for (int k = 0; k < overlapping.Count; k++)
							{
								Edge overlappingEdge = (Edge)overlapping[k];
								YPoint sourcePoint = layoutGraph.GetSourcePointAbs(overlappingEdge);
								YPoint targetPoint = layoutGraph.GetTargetPointAbs(GetChannelEndEdge(overlappingEdge, skippedLayers));
								YList bends = GetBendPoints(overlappingEdge);
								double firstY = snapper.SnapUp((top > sourcePoint.Y) ? top : sourcePoint.Y);
								bends.Add(new Point2D(sourcePoint.X, firstY));
								double lastY = snapper.SnapDown((bottom < targetPoint.Y + offset) ? bottom : (targetPoint.Y + offset));
								bends.Add(new Point2D(targetPoint.X, lastY));
								double dx = Math.Abs(sourcePoint.X - targetPoint.X);
								double dy = lastY - firstY;
								// Records how much more vertical room the edge needs to reach its
								// minimum length and slope. A span of 100, slope 0.2 and a rise of
								// 5 need 15 more.
								minimumLengthExtent = Math.Max(minimumLengthExtent, GetMinimumLength(layoutDataProvider, overlappingEdge) - dy);
								slopeExtent = Math.Max(slopeExtent, dx * GetMinimumSlope(layoutDataProvider, overlappingEdge) - dy);
							}
						}
						// Limits are reset for the next group.
						minY = double.MinValue;
						maxY = double.MaxValue;
						overlapping.Clear();
						groupStart = j + 1;
					}
					opened.Clear(edge.Index);
					continue;
				}
				opened.Set(edge.Index);
				openCount++;
				overlapping.Add(edge);
				Edge endEdge = GetChannelEndEdge(edge, skippedLayers);
				// For a real source, the group's top limit lies below the source by the first
				// segment plus halo. In sketch mode it is relaxed to 0.4 times the sum of source y
				// and the lower top when that is smaller.
				if (IsRealNode(layoutDataProvider.GetNodeData(edge.Source)))
				{
					double sourceLimit = layoutGraph.GetSourcePointAbs(edge).Y + GetMinimumSegmentLength(layoutDataProvider, edge, true) + GetHalo(layoutDataProvider.GetNodeData(edge.Source)).bottom;
					if (fromSketchMode)
					{
						double sketchLimit = (layoutGraph.GetSourcePointAbs(edge).Y + lowerTop) * 0.4;
						minY = Math.Max(minY, Math.Min(sourceLimit, sketchLimit));
					}
					else
					{
						minY = Math.Max(minY, sourceLimit);
					}
				}
				else
				{
					minY = Math.Max(minY, layoutGraph.GetSourcePointAbs(edge).Y);
				}
				// For a real target, the bottom limit lies above the shifted target by the last
				// segment plus halo. In sketch mode it is raised to 0.6 times the sum of target y
				// and the upper bottom when that is larger.
				if (IsRealNode(layoutDataProvider.GetNodeData(endEdge.Target)))
				{
					double targetLimit = layoutGraph.GetTargetPointAbs(endEdge).Y + offset - GetMinimumSegmentLength(layoutDataProvider, edge, false) - GetHalo(layoutDataProvider.GetNodeData(edge.Target)).Top;
					if (fromSketchMode)
					{
						double sketchLimit = (layoutGraph.GetTargetPointAbs(endEdge).Y + upperBottom) * 0.6;
						maxY = Math.Min(maxY, Math.Max(targetLimit, sketchLimit));
					}
					else
					{
						maxY = Math.Min(maxY, targetLimit);
					}
				}
				else
				{
					maxY = Math.Min(maxY, layoutGraph.GetTargetPointAbs(endEdge).Y + offset);
				}
			}
			packer.CompactRows();
		}
		else if (fromSketchMode)
		{
			packer.SolveOptimalScale();
		}
		else
		{
			packer.CompactSymmetrically();
		}
		double currentGap = lowerTop - upperBottom;
		double minimumLayerDistance = GetMinimumLayerDistance(layoutGraph, layoutDataProvider, upperLayer, lowerLayer);
		double missingDistance = minimumLayerDistance - currentGap;
		// Sketch mode takes the packer extent as is; otherwise the bonus is the slope need beyond
		// the length need, capped by GetMaxBonusDistance. With slope need 40, length need 10 and
		// cap 150, the result is at least 40.
		double result = (fromSketchMode ? packer.GetExtent() : packer.GetRequiredExtent(0.0));
		if (!fromSketchMode)
		{
			double bonus = slopeExtent - minimumLengthExtent;
			bonus = Math.Min(GetMaxBonusDistance(layoutGraph, layoutDataProvider, upperLayer, lowerLayer), bonus);
			result = Math.Max(Math.Max(Math.Max(requiredDistance, result), missingDistance), Math.Max(minimumLengthExtent, minimumLengthExtent + bonus));
			result = snapper.SnapUp(result);
		}
		// Target-side bends move down with the lower layer. With no skipped layers the last bend
		// is shifted.
		if (skippedLayers == 0)
		{
			if (result != 0.0)
			{
				for (int l = 0; l < polylineEdges.Count; l++)
				{
					Point2D lastBend = (Point2D)GetBendPoints((Edge)polylineEdges[l]).Last;
					lastBend.yCoord += result;
				}
			}
		}
		else if (skippedLayers == 2)
		{
			for (int m = 0; m < polylineEdges.Count; m++)
			{
				Edge edge = (Edge)polylineEdges[m];
				YList bends = GetBendPoints(edge);
				Point2D firstBend = (Point2D)bends.First;
				Point2D lastBend = (Point2D)bends.Last;
				bends.Clear();
				Node firstDummy = edge.Target;
				Edge middleEdge = firstDummy.FirstOutEdge;
				Node secondDummy = middleEdge.Target;
				Edge lastEdge = secondDummy.FirstOutEdge;
				layoutGraph.SetTargetPointRel(edge, YPoint.Origin);
				layoutGraph.SetSourcePointRel(middleEdge, YPoint.Origin);
				layoutGraph.SetTargetPointRel(middleEdge, YPoint.Origin);
				layoutGraph.SetSourcePointRel(lastEdge, YPoint.Origin);
				layoutGraph.SetCenter(firstDummy, firstBend.X, firstBend.Y);
				layoutGraph.SetCenter(secondDummy, lastBend.X, lastBend.Y + result);
			}
		}
		else if (skippedLayers == 1)
		{
			for (int n = 0; n < polylineEdges.Count; n++)
			{
				Edge edge = (Edge)polylineEdges[n];
				Point2D lastBend = (Point2D)GetBendPoints(edge).Last;
				lastBend.yCoord += result;
				Node dummy = edge.Target;
				Edge nextEdge = dummy.FirstOutEdge;
				layoutGraph.SetTargetPointRel(edge, YPoint.Origin);
				layoutGraph.SetSourcePointRel(nextEdge, YPoint.Origin);
				layoutGraph.SetCenter(dummy, lastBend.X, lastBend.Y);
			}
		}
		if (result != 0.0)
		{
			packer.ShiftPositions(result);
		}
		// The group hierarchy may enlarge the result to keep group items at the minimum layer
		// distance.
		result = groupHierarchy.EnsureMinimumDistance(packer, minimumLayerDistance, result);
		// Splits the skipped rows' height evenly around the packed row position. With previous row
		// at 0, packed row at 200 and 40 of rows between, the previous height is 180, the middle
		// rows fill 180 to 220 and the current row starts at 220.
		if (currentRow != null)
		{
			double rowPosition = packer.GetPosition(currentRow);
			double rowsHeight = GetHeightOfRowsBetween(previousRow, currentRow, layoutGraph);
			previousRow.ComputedHeight = rowPosition - rowsHeight * 0.5 - previousRow.ComputedPosition;
			PlaceRowsBetween(previousRow, currentRow, layoutGraph);
			currentRow.ComputedPosition = rowPosition + rowsHeight * 0.5;
			previousRow = currentRow;
		}
		return result;
	}

	/// <summary>
	/// True when any edge thickness is not at or below zero.
	/// </summary>
	private static bool HasThickEdges(IList<object> edges, ILayoutDataProvider layoutDataProvider)
	{
		IToggleable iterator = CollectionExtensions.AsIterator(edges);
		while (iterator.IsEnabled())
		{
			Edge edge = (Edge)iterator.GetValue();
			if (!(layoutDataProvider.GetEdgeData(edge).Thickness <= 0.0))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stacks source bends downward from top in list order, one thickness apart. A new run restarts
	/// at top when two neighbours are more than their combined thickness apart. With thicknesses 4
	/// and 6 from top 100, the bends lie at 102 and 107 unless a source point is lower.
	/// </summary>
	private void AssignSourceBends(EdgeList edges, double top, LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, GridSnapper snapper)
	{
		double position = top;
		Edge previous = null;
		for (ListCell cell = edges.FirstCell; cell != null; cell = cell.Succ())
		{
			Edge edge = (Edge)cell.Info;
			YPoint sourcePoint = layoutGraph.GetSourcePointAbs(edge);
			YList bends = GetBendPoints(edge);
			if (previous != null && AreSeparated(previous, edge, layoutGraph, layoutDataProvider, true))
			{
				position = top;
			}
			position += GetThickness(layoutDataProvider, edge) * 0.5;
			double y = snapper.SnapUp((position > sourcePoint.Y) ? position : sourcePoint.Y);
			bends.Add(new Point2D(sourcePoint.X, y));
			position += GetThickness(layoutDataProvider, edge) * 0.5;
			previous = edge;
		}
	}

	/// <summary>
	/// Separated means the ends are farther apart in x than the two thicknesses together.
	/// </summary>
	private bool AreSeparated(Edge first, Edge second, LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, bool atSource)
	{
		YPoint firstPoint = (atSource ? layoutGraph.GetSourcePointAbs(first) : layoutGraph.GetTargetPointAbs(first));
		YPoint secondPoint = (atSource ? layoutGraph.GetSourcePointAbs(second) : layoutGraph.GetTargetPointAbs(second));
		return Math.Abs(firstPoint.X - secondPoint.X) > GetThickness(layoutDataProvider, first) + GetThickness(layoutDataProvider, second);
	}

	/// <summary>
	/// Stacks target bends so each run ends at bottom. A run of thicknesses 4 and 6 with bottom 200
	/// starts at 190 and puts bends at 192 and 197, never below the shifted target point.
	/// </summary>
	private void AssignTargetBends(EdgeList edges, double bottom, int skippedLayers, double offset, LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, GridSnapper snapper)
	{
		Edge previous = null;
		double position = bottom - GetLeadingThickness(edges.FirstCell, layoutGraph, layoutDataProvider);
		for (ListCell cell = edges.FirstCell; cell != null; cell = cell.Succ())
		{
			Edge edge = (Edge)cell.Info;
			YPoint targetPoint = layoutGraph.GetTargetPointAbs(GetChannelEndEdge(edge, skippedLayers));
			YList bends = GetBendPoints(edge);
			if (previous != null && AreSeparated(previous, edge, layoutGraph, layoutDataProvider, false))
			{
				position = bottom - GetLeadingThickness(cell, layoutGraph, layoutDataProvider);
			}
			position += GetThickness(layoutDataProvider, edge) * 0.5;
			double y = snapper.SnapDown((position < targetPoint.Y + offset) ? position : (targetPoint.Y + offset));
			bends.Add(new Point2D(targetPoint.X, y));
			position += GetThickness(layoutDataProvider, edge) * 0.5;
			previous = edge;
		}
	}

	/// <summary>
	/// Total thickness of the run that starts at firstCell, ending at the first pair separated at
	/// their target ends.
	/// </summary>
	private double GetLeadingThickness(ListCell firstCell, LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider)
	{
		Edge previous = null;
		double thickness = 0.0;
		for (ListCell cell = firstCell; cell != null; cell = cell.Succ())
		{
			Edge edge = (Edge)cell.Info;
			if (previous != null && AreSeparated(previous, edge, layoutGraph, layoutDataProvider, false))
			{
				break;
			}
			thickness += GetThickness(layoutDataProvider, edge);
			previous = edge;
		}
		return thickness;
	}

	/// <summary>
	/// Follows one or two pass-through dummies to the edge that reaches the lower layer; otherwise
	/// the edge itself.
	/// </summary>
	private static Edge GetChannelEndEdge(Edge edge, int skippedLayers)
	{
		switch (skippedLayers)
		{
		case 1:
			return edge.Target.FirstOutEdge;
		case 2:
			return edge.Target.FirstOutEdge.Target.FirstOutEdge;
		default:
			return edge;
		}
	}

	/// <summary>
	/// Normal and Group nodes count as real.
	/// </summary>
	private static bool IsRealNode(INodeData nodeData)
	{
		if (nodeData.Type != NodeDataType.Normal)
		{
			return nodeData.Type == NodeDataType.Group;
		}
		return true;
	}

	private static bool AreRealNodes(INodeData sourceData, INodeData targetData)
	{
		if (IsRealNode(sourceData))
		{
			return IsRealNode(targetData);
		}
		return false;
	}

	private static bool IsGroupProxy(INodeData nodeData)
	{
		if (nodeData.Type != NodeDataType.ProxyForEdgeAtGroup)
		{
			return nodeData.Type == NodeDataType.ProxyForContentEdgeAtGroup;
		}
		return true;
	}

	private static bool IsRealOrGroupProxy(INodeData nodeData)
	{
		if (!IsRealNode(nodeData))
		{
			return IsGroupProxy(nodeData);
		}
		return true;
	}

	/// <summary>
	/// Degree-2 nodes are treated as pass-through and get no group id; others report their data's
	/// group id, which may also be null.
	/// </summary>
	private static object GetGroupId(Node node, ILayoutDataProvider layoutDataProvider)
	{
		if (node.Degree != 2)
		{
			return layoutDataProvider.GetNodeData(node).GroupId;
		}
		return null;
	}

	/// <summary>
	/// Creates the bend list on first use, so callers may add to it directly.
	/// </summary>
	private YList GetBendPoints(Edge edge)
	{
		YList bends = (YList)bendPoints[edge];
		if (bends == null)
		{
			bends = new YList();
			bendPoints[edge] = bends;
		}
		return bends;
	}

	/// <summary>
	/// Adds each non-vertical piece of the edge's bend path to the border as a sloped maximum.
	/// Vertical pieces and single bends add nothing.
	/// </summary>
	private void AddBendBorder(Edge edge, BorderLine borderLine)
	{
		YList bends = GetBendPoints(edge);
		if (bends == null)
		{
			return;
		}
		Point2D previous = null;
		IToggleable iterator = bends.GetForwardIterator();
		while (iterator.IsEnabled())
		{
			Point2D point = (Point2D)iterator.GetValue();
			if (previous != null && previous.X != point.X)
			{
				if (previous.X < point.X)
				{
					borderLine.MergeWithMax(new BorderLine(previous.X, point.X, previous.Y, point.Y));
				}
				else
				{
					borderLine.MergeWithMax(new BorderLine(point.X, previous.X, point.Y, previous.Y));
				}
			}
			previous = point;
		}
	}

	/// <summary>
	/// Adds one node's outline to a top (min) or bottom (max) border, shifted down by offset. Side
	/// proxies contribute the span towards their associated node, sloped for octilinear routing.
	/// Other nodes contribute their box widened by spacing and halo, their stored normalized border
	/// shape, and narrow pieces for ports lying outside the box.
	/// </summary>
	private void AddNodeBorder(LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, BorderLine borderLine, Node node, INodeLayout nodeLayout, double offset, bool top)
	{
		INodeData nodeData = layoutDataProvider.GetNodeData(node);
		NodeDataType type = nodeData.Type;
		if (type == NodeDataType.SideProxy || type == NodeDataType.SameLayerSideProxy)
		{
			IEdgeData edgeData = layoutDataProvider.GetEdgeData(nodeData.AssociatedEdge);
			EdgeLayoutDescriptor edgeLayoutDescriptor = edgeData.EdgeLayoutDescriptor;
			Node associatedNode = nodeData.AssociatedNode;
			YPoint center = layoutGraph.GetCenter(node);
			double associatedX = layoutGraph.GetCenterX(associatedNode);
			RoutingStyle routingStyle = edgeLayoutDescriptor.RoutingStyle;
			bool octilinear = ((type == NodeDataType.SameLayerSideProxy) ? (routingStyle.SameLayerEdgeRoutingStyle == EdgeRoutingStyle.Octilinear) : (routingStyle.DefaultEdgeRoutingStyle == EdgeRoutingStyle.Octilinear));
			if (octilinear)
			{
				// Octilinear proxies add a 45-degree slope of slopeLength next to the proxy; with
				// an octilinear length of 14.14 it reaches about 10 in x and y.
				double slopeLength = HierarchicLayoutCore.GetOctilinearSegmentLength(edgeData) / Sqrt2;
				if (top)
				{
					if (associatedX > center.X)
					{
						BorderLine sloped = new BorderLine(center.X, associatedX, center.Y + offset);
						sloped.SetSloped(center.X, center.X + slopeLength, center.Y + offset - slopeLength, 1.0);
						borderLine.MergeWithMin(sloped);
					}
					else
					{
						BorderLine sloped2 = new BorderLine(associatedX, center.X, center.Y + offset);
						sloped2.SetSloped(center.X - slopeLength, center.X, center.Y + offset, -1.0);
						borderLine.MergeWithMin(sloped2);
					}
				}
				else if (associatedX > center.X)
				{
					BorderLine sloped3 = new BorderLine(center.X, associatedX, center.Y + offset);
					sloped3.SetSloped(center.X, center.X + slopeLength, center.Y + offset + slopeLength, -1.0);
					borderLine.MergeWithMax(sloped3);
				}
				else
				{
					BorderLine sloped4 = new BorderLine(associatedX, center.X, center.Y + offset);
					sloped4.SetSloped(center.X - slopeLength, center.X, center.Y + offset, 1.0);
					borderLine.MergeWithMax(sloped4);
				}
			}
			else if (top)
			{
				if (associatedX > center.X)
				{
					// Plain proxies cover the span between the two centres, widened by 1 on the
					// right end.
					borderLine.SetMinValue(center.X, associatedX + 1.0, center.Y + offset);
				}
				else
				{
					borderLine.SetMinValue(associatedX, center.X + 1.0, center.Y + offset);
				}
			}
			else if (associatedX > center.X)
			{
				borderLine.SetMaxValue(center.X, associatedX + 1.0, center.Y + offset);
			}
			else
			{
				borderLine.SetMaxValue(associatedX, center.X + 1.0, center.Y + offset);
			}
			return;
		}
		double spacing = GetMinimumNodeToEdgeDistance();
		sameLayerEdgeHandler.AddSameLayerEdgeBorders(layoutGraph, layoutDataProvider, borderLine, node, nodeLayout, nodeData, offset, top);
		NodeHalo nodeHalo = GetHalo(nodeData);
		bool groupBegin = nodeData.Type == NodeDataType.GroupBegin;
		bool groupEnd = nodeData.Type == NodeDataType.GroupEnd;
		if (top)
		{
			// Group begin nodes get no spacing on the right and group end nodes none on the left.
			borderLine.SetMinValue(nodeLayout.X - (groupEnd ? 0.0 : spacing) - nodeHalo.left, nodeLayout.X + nodeLayout.Width + (groupBegin ? 0.0 : spacing) + nodeHalo.right, offset + nodeLayout.Y - nodeHalo.Top);
			BorderLine normalizedBorderLine = nodeData.GetNormalizedBorderLine(0);
			if (normalizedBorderLine != null)
			{
				// The stored normalized line is moved to absolute coordinates for the merge and
				// moved back afterwards, so it is left unchanged for later calls.
				normalizedBorderLine.AddOffset(nodeLayout.X);
				normalizedBorderLine.AddValueOffset(nodeLayout.Y + offset);
				borderLine.MergeWithMin(normalizedBorderLine);
				normalizedBorderLine.AddValueOffset(0.0 - (nodeLayout.Y + offset));
				normalizedBorderLine.AddOffset(0.0 - nodeLayout.X);
			}
			for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
			{
				YPoint targetPoint = layoutGraph.GetTargetPointAbs(edge);
				// Ports outside the widened box add a piece 2×spacing wide at the node's top, so
				// incoming edges stay clear.
				if (targetPoint.X < nodeLayout.X - spacing - nodeHalo.left || targetPoint.X > nodeLayout.X + nodeLayout.Width + spacing + nodeHalo.right)
				{
					borderLine.SetMinValue(targetPoint.X - spacing, targetPoint.X + spacing, offset + nodeLayout.Y);
				}
			}
		}
		else
		{
			borderLine.SetMaxValue(nodeLayout.X - (groupEnd ? 0.0 : spacing) - nodeHalo.left, nodeLayout.X + nodeLayout.Width + (groupBegin ? 0.0 : spacing) + nodeHalo.right, offset + nodeLayout.Y + nodeLayout.Height + nodeHalo.bottom);
			BorderLine normalizedBorderLine2 = nodeData.GetNormalizedBorderLine(2);
			if (normalizedBorderLine2 != null)
			{
				normalizedBorderLine2.AddOffset(nodeLayout.X);
				normalizedBorderLine2.AddValueOffset(nodeLayout.Y + offset);
				borderLine.MergeWithMax(normalizedBorderLine2);
				normalizedBorderLine2.AddValueOffset(0.0 - (nodeLayout.Y + offset));
				normalizedBorderLine2.AddOffset(0.0 - nodeLayout.X);
			}
			for (Edge edge2 = node.FirstOutEdge; edge2 != null; edge2 = edge2.NextOutEdge)
			{
				YPoint sourcePoint = layoutGraph.GetSourcePointAbs(edge2);
				if (sourcePoint.X < nodeLayout.X - spacing - nodeHalo.left || sourcePoint.X > nodeLayout.X + nodeLayout.Width + spacing + nodeHalo.right)
				{
					borderLine.SetMaxValue(sourcePoint.X - spacing, sourcePoint.X + spacing, offset + nodeLayout.Y + nodeLayout.Height);
				}
			}
		}
	}

	/// <summary>
	/// Node data is cast to INodeDataWriter to read the halo; data of another type fails here.
	/// </summary>
	private static NodeHalo GetHalo(INodeData nodeData)
	{
		return ((INodeDataWriter)nodeData).Halo();
	}

	/// <summary>
	/// Maps a single side value to the border-line index used with CreateBorderLine and
	/// GetNormalizedBorderLine, where this class uses 0 for top and 2 for bottom. Any other value
	/// gives defaultIndex.
	/// </summary>
	internal static int ConvertSideToIndex(sbyte side, int defaultIndex)
	{
		switch (side)
		{
		case 1:
			return 0;
		case 2:
			return 2;
		case 4:
			return 1;
		case 8:
			return 3;
		default:
			return defaultIndex;
		}
	}

	/// <summary>
	/// A null constraint gives defaultIndex.
	/// </summary>
	internal static int GetSideIndex(PortConstraint portConstraint, int defaultIndex)
	{
		if (portConstraint == null)
		{
			return defaultIndex;
		}
		return ConvertSideToIndex((sbyte)portConstraint.Side, defaultIndex);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual double GetMinimumNodeToEdgeDistance()
	{
		return minimumNodeToEdgeDistance;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetMinimumNodeToEdgeDistance(double value)
	{
		minimumNodeToEdgeDistance = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual double GetMinimumEdgeDistance()
	{
		return minimumEdgeDistance;
	}

	/// <summary>
	/// The handler receives the same distance, so same-layer routing uses it too.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetMinimumEdgeDistance(double value)
	{
		minimumEdgeDistance = value;
		sameLayerEdgeHandler.MinimumEdgeDistance = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual long GetTimeLimit()
	{
		return timeLimit;
	}

	/// <summary>
	/// Negative limits become 0, which RouteChannels treats as below 10 and answers with zero
	/// packer counts.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetTimeLimit(long value)
	{
		timeLimit = Math.Max(0L, value);
	}

	/// <summary>
	/// Orders edges by ascending source x; used to stack right-going thick polylines.
	/// </summary>
	private sealed class SourceXComparer : IComparer<object>
	{
		private readonly LayoutGraph graph;

		public SourceXComparer(LayoutGraph graph)
		{
			this.graph = graph;
		}

		public int Compare(object edge1, object edge2)
		{
			YPoint first = graph.GetSourcePointAbs((Edge)edge1);
			YPoint second = graph.GetSourcePointAbs((Edge)edge2);
			return Comparers.Compare(first.X, second.X);
		}
	}

	/// <summary>
	/// Descending source x, for left-going thick polylines.
	/// </summary>
	private sealed class SourceXDescendingComparer : IComparer<object>
	{
		private readonly LayoutGraph graph;

		public SourceXDescendingComparer(LayoutGraph graph)
		{
			this.graph = graph;
		}

		public int Compare(object edge1, object edge2)
		{
			YPoint first = graph.GetSourcePointAbs((Edge)edge1);
			YPoint second = graph.GetSourcePointAbs((Edge)edge2);
			return -Comparers.Compare(first.X, second.X);
		}
	}

	/// <summary>
	/// Ascending target x, applied to the right-going group before its target bends are stacked.
	/// </summary>
	private sealed class TargetXComparer : IComparer<object>
	{
		private readonly LayoutGraph graph;

		public TargetXComparer(LayoutGraph graph)
		{
			this.graph = graph;
		}

		public int Compare(object edge1, object edge2)
		{
			YPoint first = graph.GetTargetPointAbs((Edge)edge1);
			YPoint second = graph.GetTargetPointAbs((Edge)edge2);
			return Comparers.Compare(first.X, second.X);
		}
	}

	/// <summary>
	/// Descending target x, for the left-going group.
	/// </summary>
	private sealed class TargetXDescendingComparer : IComparer<object>
	{
		private readonly LayoutGraph graph;

		public TargetXDescendingComparer(LayoutGraph graph)
		{
			this.graph = graph;
		}

		public int Compare(object edge1, object edge2)
		{
			YPoint first = graph.GetTargetPointAbs((Edge)edge1);
			YPoint second = graph.GetTargetPointAbs((Edge)edge2);
			return -Comparers.Compare(first.X, second.X);
		}
	}

	/// <summary>
	/// One end of a widened polyline interval in RouteChannel's sweep. Entries with equal
	/// coordinates compare as equal, so their relative order is left to the sort.
	/// </summary>
	internal sealed class EdgeCoordinate : IComparable
	{
		internal double coordinate;

		internal object edge;

		internal EdgeCoordinate(double coordinate, object edge)
		{
			this.coordinate = coordinate;
			this.edge = edge;
		}

		public int CompareTo(object target)
		{
			return Comparers.Compare(coordinate, ((EdgeCoordinate)target).coordinate);
		}
	}

	/// <summary>
	/// Orders same-layer edges by the relative Y of their port on node, largest first. node must be
	/// set before sorting, and an edge not incident to it throws InvalidOperationException.
	/// </summary>
	private class EdgeYComparer : IComparer<object>
	{
		internal Node node;

		private readonly LayoutGraph graph;

		public EdgeYComparer(LayoutGraph graph)
		{
			this.graph = graph;
		}

		public virtual int Compare(object edge1, object edge2)
		{
			Edge first = (Edge)edge1;
			Edge second = (Edge)edge2;
			double firstY;
			if (first.Source == node)
			{
				firstY = graph.GetSourcePointRel(first).Y;
			}
			else if (first.Target == node)
			{
				firstY = graph.GetTargetPointRel(first).Y;
			}
			else
			{
				throw new InvalidOperationException();
			}
			double secondY;
			if (second.Source == node)
			{
				secondY = graph.GetSourcePointRel(second).Y;
			}
			else if (second.Target == node)
			{
				secondY = graph.GetTargetPointRel(second).Y;
			}
			else
			{
				throw new InvalidOperationException();
			}
			if (firstY > secondY)
			{
				return -1;
			}
			if (firstY < secondY)
			{
				return 1;
			}
			return 0;
		}
	}
}
