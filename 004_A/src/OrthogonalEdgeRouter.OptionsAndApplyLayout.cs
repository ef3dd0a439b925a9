/*
 * Sets up and runs an orthogonal edge routing stage. Getters, setters and a string-keyed option
 * switch fill fields that ApplyLayout reads later. ApplyLayout checks node sizes, runs any core
 * layout and switches the routing scope. When an edge is in scope, it builds per-edge and per-node
 * maps, prepares the routing structures and routes, then disposes the maps and clears the per-run
 * fields. Edges left unplaced go into an affected-edge map for a second pass, either a grid-free
 * copy of this router or a channel router with a pattern path finder.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using static zaldaNia.Algorithms.Util.Maps;
using zaldaNia.Layout;

internal partial class OrthogonalEdgeRouter : LayoutStageBase
{
	/// <summary>
	/// Graph of the current run, set near the start of ApplyLayout and read by the helpers that
	/// create, index and dispose the per-run maps.
	/// </summary>
	private zaldaNia.Layout.LayoutGraph layoutGraph;
	/// <summary>
	/// Routing scope as a raw value: compared with Scope.RouteAllEdges in HasAffectedEdges and
	/// passed on as the lane router's RouteScope; the constructor sets 0.
	/// </summary>
	private sbyte edgeMode;
	/// <summary>
	/// When true, unplaced edges go to a grid-free copy of this router, PrepareRouting shifts ports
	/// by half the base spacing, and the lane router uses fixed spacing.
	/// </summary>
	private bool isGridRouting;
	private zaldaNia.Algorithms.Geometry.YPoint gridOrigin;
	private int baseSpacing;
	private int gridSpacing;
	/// <summary>
	/// Passed to the lane router as TrackSpacing; the constructor sets it and clearance to 2.
	/// </summary>
	private double baseDistance;
	private double clearance;
	/// <summary>
	/// Routing structure whose node and edge counts are read after routing, just before the field
	/// is cleared.
	/// </summary>
	private zaldaNia.Algorithms.Graph workingGraph;
	private EdgeList candidateEdges;
	private Node sourceNode;
	private Node targetNode;
	private Edge currentEdge;
	private bool dirtyFlag;
	private IDataProvider edgeFlags;
	/// <summary>
	/// Gives a PortSideBuckets per node, with north, south, east and west lists of routing patches,
	/// as read by IndexPortNodes and AdjustPortPositions.
	/// </summary>
	private IDataProvider nodeAdjacencies;
	private VersionedDoubleMap edgeData;
	private RouteSegmentDataProvider segmentNodeMap;
	private INodeMap nodeSegments;
	private INodeMap nodeLevels;
	private IEdgeMap edgeInfoMap;
	private INodeMap nodeBends;
	private const double DefaultSpacing = 2;
	private const int DefaultMinimumSpacing = 2;
	internal const sbyte EdgeFlagOne = 1;
	internal const sbyte EdgeFlagTen = 10;
	internal const sbyte EdgeFlagTwo = 2;
	internal const sbyte EdgeFlagTwenty = 20;
	internal const sbyte EdgeFlagEight = 8;
	internal const sbyte EdgeFlagEighty = 80;
	internal const sbyte EdgeFlagFour = 4;
	internal const sbyte EdgeFlagForty = 40;
	private const int None = 0;
	private const int FlagSixteen = 16;
	private const int FlagSixtyFour = 64;
	private const int FlagOneTwentyEight = 128;
	private const int FlagOneFortyFour = 144;
	private const int FlagOneNinetyTwo = 192;
	/// <summary>
	/// Set by the "Stats" option; when true, ApplyLayout writes the statistics report to standard
	/// output after a routed run.
	/// </summary>
	private bool hasPendingRoute;
	private bool printDiagnostics;
	private int dijkstraRunCount;
	private int routedEdgeCount;
	private int badEdgeCount;
	private int bendCount;
	private int channelCount;
	private int nodeCount;
	private int edgeCount;
	/// <summary>
	/// Started at the beginning of a routed run and stopped once all per-run maps are released.
	/// </summary>
	private ElapsedTimer portTable;
	private ElapsedTimer horizontalPortTable;
	private ElapsedTimer rigBuildTimer;
	/// <summary>
	/// Times only the MarkConflictingEdges step of PrepareRouting.
	/// </summary>
	private ElapsedTimer channelPortTable;
	private ElapsedTimer leftPortTable;
	private ElapsedTimer rightPortTable;
	private ElapsedTimer allEdgesTimer;
	private ElapsedTimer bottomPortTable;
	private IEdgeMap edgeSideOne;
	private IEdgeMap edgeBends;
	private IEdgeMap edgeRoutes;
	private INodeMap nodeCandidateSets;
	/// <summary>
	/// When true, PrepareRouting creates nodeBends on the working graph; the "AMD" option sets it.
	/// </summary>
	private bool allowMultipleDistances;
	private bool isPreprocessingEnabled;
	private bool allowNodeOverlapFlag;
	/// <summary>
	/// Distance used to shift ports in PrepareRouting when allowNodeOverlapFlag is set, taking
	/// precedence over the grid half-spacing.
	/// </summary>
	private int fixedSpacing;
	private bool hasCustomLaneCount;
	private int customLaneCount;
	private bool tryTwoTurns;
	private bool containsDistance;
	private bool shortDistance;
	private double compactnessFactor;
	private sbyte pathMode;
	private bool isStyleConstant3;
	private bool alignToNodeCenter;
	private bool avoidBends;
	private bool isStyleConstant1;
	private const double UnitValue = 1;
	private const double ForcedWeight = 100;
	private const double MinGapTolerance = 0.01;
	private EdgeList sortedEdges;
	private HashMap edgePortCandidates;
	/// <summary>
	/// Stored as a raw sbyte; the setter only admits values 0 to 3.
	/// </summary>
	private sbyte monotonicRestriction;
	private bool disableFallback;
	private bool compactMode;
	private bool observeOccupiedPorts;
	/// <summary>
	/// Read from the graph at the start of a routed run; its Check result can stop ApplyRouting
	/// from running.
	/// </summary>
	private zaldaNia.Algorithms.AbortHandler abortHandler;
	internal object affectedEdgesKey;
	internal object affectedNodesKey;
	private bool allowRigModification;
	private bool ignoreUnselectedEdges;
	/// <summary>
	/// Maps each routing patch on the marked sides of a node to that node; rebuilt from an empty
	/// map on every IndexPortNodes call.
	/// </summary>
	internal IDictionary<object,object> blockingNodeMap;
	/// <summary>
	/// Edges flagged here are hidden while RouteOrthogonally runs the restoration stage, so that
	/// stage leaves them out.
	/// </summary>
	private IEdgeMap edgeHidden;
	/// <summary>
	/// Collects edges for the fallback pass; affectedCount is reset to 0 per run and a fallback
	/// runs only when it ends above 0.
	/// </summary>
	private IEdgeMap affectedEdgeMap;
	private int affectedCount;
	private double boundsLeft;
	private double boundsRight;
	private double boundsTop;
	private double bottomBound;
	private int edgeSequence;
	/// <summary>
	/// Gates the ApplyRouting step and, together with observeOccupiedPorts, the first orthogonal
	/// pass.
	/// </summary>
	private bool enabled;
	internal GraphElementPool geometry;
	internal INodeMap dummyOwnerMap;
	private INodeMap edgeOfNodeMap;
	private INodeMap nodeEdgeAfter;
	private VersionedIntMap nodeDataMap;
	private VersionedDoubleMap distanceFromSource;
	private VersionedDoubleMap distanceFromTarget;
	private VersionedDoubleMap edgeCostMap;
	private Edge[] edgeArray;
	private bool keepsOrthogonalBends;
	private bool skipRouting;
	private bool addSpacing;
	private bool flagTwentyFour;
	[System.Runtime.CompilerServices.SpecialName]
	public virtual object AffectedNodesKey()
	{
		return affectedNodesKey;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetAffectedNodesKey( object key )
	{
		// A null key is rejected so the later GetDataProvider lookups that use it always have a
		// key.
		if (key == null)
		{
			throw new System.ArgumentException("null");
		}
		affectedNodesKey = key;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public virtual object AffectedEdgesKey()
	{
		return affectedEdgesKey;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetAffectedEdgesKey( object key )
	{
		if (key == null)
		{
			throw new System.ArgumentException("null");
		}
		affectedEdgesKey = key;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public virtual bool IsCompactMode()
	{
		return compactMode;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetCompactMode( bool value )
	{
		compactMode = value;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public virtual zaldaNia.Layout.Router.MonotonicPathRestriction MonotonicRestriction()
	{
		return (zaldaNia.Layout.Router.MonotonicPathRestriction) monotonicRestriction;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetMonotonicRestriction( zaldaNia.Layout.Router.MonotonicPathRestriction restriction )
	{
		sbyte value = (sbyte) restriction;
		// Casting to uint turns negative sbyte values into huge numbers, so one compare rejects
		// both sides: -1 becomes 4294967295 and throws, while 3 passes.
		if ((uint) value > (uint) 3)
		{
			throw new System.ArgumentException("Not a valid monotonic path restriction: " + ((sbyte) restriction).ToString());
		}
		monotonicRestriction = (sbyte) restriction;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public virtual bool PreserveOrder()
	{
		return disableFallback;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void SetPreserveOrder( bool value )
	{
		disableFallback = value;
	}
	private bool IsHorizontalRouting()
	{
		return monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Vertical || monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Both;
	}
	private bool IsVerticalRouting()
	{
		return monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Horizontal || monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Both;
	}
	/// <summary>
	/// None is the only value that means no restriction; each other accepted value counts as
	/// restricted.
	/// </summary>
	private bool HasRestriction()
	{
		return monotonicRestriction != (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.None;
	}
	/// <summary>
	/// Chains with no core layout, so ApplyLayout skips the core step and routes the graph as it
	/// is.
	/// </summary>
	public OrthogonalEdgeRouter() : this(null)
	{
	}
	/// <summary>
	/// Field initializers run before either constructor body, so these defaults hold for both
	/// constructors.
	/// </summary>
	private double bendCost = 1.5;
	private bool collapseToNode = true;
	private bool lessSpacingEnabled = true;
	/// <summary>
	/// The base gets null and CoreLayout is set afterwards. Grid spacing starts equal to the base
	/// spacing of 2, and clearance equal to the base distance of 2.
	/// </summary>
	public OrthogonalEdgeRouter(zaldaNia.Layout.ILayoutAlgorithm coreLayout) : base(null)
	{
		edgePortCandidates = new HashMap();
		affectedEdgesKey = zaldaNia.Layout.LayoutKeys.AffectedEdgesDpKey;
		affectedNodesKey = zaldaNia.Layout.LayoutKeys.AffectedNodesDpKey;
		base.CoreLayout = coreLayout;
		allowRigModification = true;
		observeOccupiedPorts = true;
		ignoreUnselectedEdges = false;
		PortAssignmentStyle = LevelSetting.High;
		alignToNodeCenter = true;
		edgeMode = 0;
		isGridRouting = false;
		gridOrigin = new YPoint(0, 0);
		baseSpacing = 2;
		gridSpacing = baseSpacing;
		baseDistance = 2;
		clearance = baseDistance;
		allowMultipleDistances = true;
		keepsOrthogonalBends = true;
		tryTwoTurns = true;
		containsDistance = true;
		shortDistance = true;
		compactnessFactor = .5;
		hasPendingRoute = false;
		printDiagnostics = false;
		avoidBends = true;
		isPreprocessingEnabled = true;
		skipRouting = false;
	}
	public override void ApplyLayout( zaldaNia.Layout.LayoutGraph graph )
	{
		// Records whether this call added the node-size marker, so only that call removes it. A
		// nested call on the same graph, such as the grid fallback, finds the marker and skips
		// validation.
		bool flag = false;
		if (graph.GetDataProvider(NodeSizeCheckedKey) == null)
		{
			PrepareLayoutGraph(graph);
			graph.AddDataProvider(NodeSizeCheckedKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider((object) true));
			flag = true;
		}
		if (CoreLayout != null)
		{
			// The core layout runs first, so routing works from the node placement it produced.
			CoreLayout.ApplyLayout(graph);
		}
		// The scope switch is undone by RestoreScope at the end, whether or not any routing took
		// place.
		RouteScopeHandler scopeHandler = new RouteScopeHandler(graph, this);
		scopeHandler.ValidateProviders();
		scopeHandler.SaveAndSwitchScope();
		IDataProvider affectedEdges = graph.GetDataProvider(AffectedEdgesKey());
		// When the scope selects no edge, all routing work is skipped and only scope and marker
		// cleanup run.
		if (HasAffectedEdges(graph, affectedEdges))
		{
			abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);
			portTable = new ElapsedTimer();
			layoutGraph = graph;
			sortedEdges = new EdgeList();
			affectedEdgeMap = graph.CreateEdgeMap();
			affectedCount = 0;
			OrthogonalEdgeRouter.LabelObstacleBuilder labelObstacles = new OrthogonalEdgeRouter.LabelObstacleBuilder(graph);
			// In compact mode, label obstacle nodes exist only for this run and are removed after
			// DisposeMaps.
			if (IsCompactMode())
			{
				labelObstacles.CreateLabelNodes();
			}
			// The per-edge route infos and node levels made here are disposed again by DisposeMaps
			// after routing.
			nodeCandidateSets = graph.CreateNodeMap();
			CreateEdgeInfos();
			PrepareRouting();
			edgeBends = graph.CreateEdgeMap();
			edgeRoutes = graph.CreateEdgeMap();
			// Edges outside the affected set keep their end ports. Recording them before
			// RouteEdges makes the existing ports known while the others are routed.
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (!(affectedEdges.GetBool(edge)))
				{
					RecordEdgeEndPorts(edge, graph);
				}
				edgeCursor.Next();
			}
			RouteEdges();
			// Edges still queued after RouteEdges were not placed; each is marked unrouted before
			// the later passes.
			while (!(sortedEdges.IsEmpty()))
			{
				Edge unroutedEdge = sortedEdges.PopEdge();
				MarkEdgeUnrouted(unroutedEdge);
			}
			// Counts are copied here because workingGraph is cleared further down.
			nodeCount = workingGraph.N;
			edgeCount = workingGraph.E;
			// The first orthogonal pass runs only when bends are kept and either occupied ports
			// are ignored or the router is disabled.
			if (keepsOrthogonalBends)
			{
				if (!observeOccupiedPorts || !enabled)
				{
					RouteOrthogonally();
				}
			}
			// ApplyRouting runs only when the run was not aborted, the router is enabled and the
			// bend cost is positive; a second orthogonal pass follows it when bends are kept.
			if (!(abortHandler.Check() || !enabled || !(HasPositiveBendCost())))
			{
				ApplyRouting();
				if (keepsOrthogonalBends)
				{
					RouteOrthogonally();
				}
			}
			// Grid routing takes precedence over the channel fallback. A copy with the grid off
			// routes only the edges this pass left, because the affected-edge key temporarily
			// points at affectedEdgeMap and the previous provider is put back afterwards.
			if (affectedCount > 0 && isGridRouting)
			{
				OrthogonalEdgeRouter fallbackRouter = CloneConfiguration(this);
				fallbackRouter.UseGrid = false;
				fallbackRouter.RoutingScope = zaldaNia.Layout.Router.Scope.RouteAffectedEdges;
				object key = AffectedEdgesKey();
				IDataProvider previousProvider = graph.GetDataProvider(key);
				graph.AddDataProvider(key, affectedEdgeMap);
				fallbackRouter.ApplyLayout(graph);
				graph.RemoveDataProvider(key);
				if (previousProvider != null)
				{
					graph.AddDataProvider(key, previousProvider);
				}
			}
			else if (affectedCount > 0 && isPreprocessingEnabled)
			{
				zaldaNia.Layout.Router.ChannelEdgeRouter channelEdgeRouter = new zaldaNia.Layout.Router.ChannelEdgeRouter();
				graph.AddDataProvider(zaldaNia.Layout.Router.ChannelEdgeRouter.AffectedEdgesDpKey, affectedEdgeMap);
				zaldaNia.Layout.Router.OrthogonalPatternEdgeRouter orthogonalPatternEdgeRouter = new zaldaNia.Layout.Router.OrthogonalPatternEdgeRouter();
				orthogonalPatternEdgeRouter.AffectedEdgesDpKey = zaldaNia.Layout.Router.ChannelEdgeRouter.AffectedEdgesDpKey;
				orthogonalPatternEdgeRouter.MonotonicPathRestriction = MonotonicRestriction();
				channelEdgeRouter.PathFinderStrategy = orthogonalPatternEdgeRouter;
				channelEdgeRouter.ApplyLayout(graph);
				graph.RemoveDataProvider(zaldaNia.Layout.Router.ChannelEdgeRouter.AffectedEdgesDpKey);
			}
			// DisposeMaps still needs layoutGraph, so it runs before the remaining maps are
			// disposed and the fields are cleared.
			DisposeMaps();
			if (IsCompactMode())
			{
				labelObstacles.RemoveCreatedNodes();
			}
			graph.DisposeEdgeMap(affectedEdgeMap);
			graph.DisposeNodeMap(nodeCandidateSets);
			graph.DisposeEdgeMap(edgeBends);
			graph.DisposeEdgeMap(edgeRoutes);
			// Clearing the per-run structures lets them be released between runs, since this
			// router object can be used again.
			workingGraph = null;
			candidateEdges = null;
			nodeAdjacencies = null;
			edgeFlags = null;
			edgeData = null;
			segmentNodeMap = null;
			nodeSegments = null;
			nodeLevels = null;
			edgeInfoMap = null;
			nodeBends = null;
			portTable.Stop();
			if (hasPendingRoute)
			{
				System.Console.Out.Write(GetStatisticsReport());
			}
		}
		scopeHandler.RestoreScope();
		// Only the call that added the node-size marker removes it, so an outer call's marker
		// survives a nested call.
		if (flag)
		{
			graph.RemoveDataProvider(NodeSizeCheckedKey);
		}
	}
	/// <summary>
	/// Returns true when the scope is all edges or no affected-edge provider exists. Otherwise it
	/// scans edges and stops at the first flagged one, so a graph with no flagged edge, or no edges
	/// at all, gives false.
	/// </summary>
	private bool HasAffectedEdges( zaldaNia.Layout.LayoutGraph graph, IDataProvider affectedEdges )
	{
		if (edgeMode != (sbyte) zaldaNia.Layout.Router.Scope.RouteAllEdges && affectedEdges != null)
		{
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				if (affectedEdges.GetBool(edgeCursor.Edge))
				{
					return true;
				}
				edgeCursor.Next();
			}
			return false;
		}
		return true;
	}
	/// <summary>
	/// Copies settings through the public properties only, not per-run state. The affected-nodes
	/// key and the string options from TrySetOption are not copied, so the copy keeps its
	/// constructor defaults for those.
	/// </summary>
	private OrthogonalEdgeRouter CloneConfiguration( OrthogonalEdgeRouter original )
	{
		OrthogonalEdgeRouter clone = new OrthogonalEdgeRouter();
		clone.CoreLayout = original.CoreLayout;
		clone.SetCompactMode(original.IsCompactMode());
		clone.SegmentSpacing = original.SegmentSpacing;
		clone.IsPreprocessingEnabled = original.IsPreprocessingEnabled;
		clone.CompactnessFactor = original.CompactnessFactor;
		clone.AllowNodeOverlap = original.AllowNodeOverlap;
		clone.BendCost = original.BendCost;
		clone.PortDistance = original.PortDistance;
		clone.IsBendOptimized = original.IsBendOptimized;
		clone.SetPreserveOrder(original.PreserveOrder());
		// The grid origin is stored as doubles but set on the copy through integer arguments, so
		// LangSupport.TruncateToInt converts each coordinate.
		clone.SetGridOrigin(LangSupport.TruncateToInt(original.GridOrigin.X), LangSupport.TruncateToInt(original.GridOrigin.Y));
		clone.UseGrid = original.UseGrid;
		clone.GridWidth = original.GridWidth;
		clone.UseNodeCenters = original.UseNodeCenters;
		clone.KeepsOrthogonalBends = original.KeepsOrthogonalBends;
		clone.MinimumDistance = original.MinimumDistanceUnits;
		clone.SegmentSpacing = original.SegmentSpacing;
		clone.SetMonotonicRestriction(original.MonotonicRestriction());
		clone.Enabled = original.Enabled;
		clone.PortAssignmentStyle = original.PortAssignmentStyle;
		clone.RoutingScope = original.RoutingScope;
		clone.SetAffectedEdgesKey(original.AffectedEdgesKey());
		return clone;
	}
	private void PrepareLayoutGraph( zaldaNia.Layout.LayoutGraph graph )
	{
		zaldaNia.Layout.LayoutGraphUtilities.ValidateNodeSizes(graph);
	}
	/// <summary>
	/// Gives every edge of the layout graph its own EdgeRouteInfo, while nodeLevels and edgeHidden
	/// start empty.
	/// </summary>
	internal virtual void CreateEdgeInfos()
	{
		nodeLevels = layoutGraph.CreateNodeMap();
		edgeInfoMap = layoutGraph.CreateEdgeMap();
		edgeHidden = layoutGraph.CreateEdgeMap();
		IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			edgeInfoMap.Set(edgeCursor.Edge, new EdgeRouteInfo(edgeCursor.Edge));
			edgeCursor.Next();
		}
	}
	internal virtual void DisposeMaps()
	{
		layoutGraph.DisposeNodeMap(nodeLevels);
		layoutGraph.DisposeEdgeMap(edgeInfoMap);
		layoutGraph.DisposeEdgeMap(edgeHidden);
	}
	/// <summary>
	/// Resets edgeSequence, builds the routing index and bounds, then indexes port nodes, which
	/// reads nodeAdjacencies. Port shifting uses fixedSpacing when node overlap is allowed,
	/// otherwise half the base spacing on a grid (a base spacing of 2 gives 1.0), and nothing in
	/// any other case.
	/// </summary>
	internal virtual void PrepareRouting()
	{
		edgeSequence = 0;
		BuildRoutingIndex();
		ComputeBounds();
		IndexPortNodes();
		if (allowMultipleDistances)
		{
			nodeBends = workingGraph.CreateNodeMap();
		}
		channelPortTable = new ElapsedTimer();
		MarkConflictingEdges();
		channelPortTable.Stop();
		if (allowNodeOverlapFlag)
		{
			AdjustPortPositions(fixedSpacing);
		}
		else
		{
			if (isGridRouting)
			{
				AdjustPortPositions(.5 * baseSpacing);
			}
		}
	}
	/// <summary>
	/// A node with the source marker has its north and south patches selected and mapped to it, and
	/// a node with the target marker its east and west patches. A node with both markers gets all
	/// four sides, and a patch already in the map is reassigned to the later node.
	/// </summary>
	private void IndexPortNodes()
	{
		blockingNodeMap = new HashMap();
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			PortSideBuckets buckets = (PortSideBuckets) nodeAdjacencies.Get(node);
			if (HasSourceEdgeMarker(node))
			{
				MarkPorts(buckets.north);
				MarkPorts(buckets.south);
				ICursor cursor = buckets.north.Cursor();
				while (cursor.Ok)
				{
					blockingNodeMap[cursor.Current] = node;
					cursor.Next();
				}
				ICursor cursor2 = buckets.south.Cursor();
				while (cursor2.Ok)
				{
					blockingNodeMap[cursor2.Current] = node;
					cursor2.Next();
				}
			}
			if (HasTargetEdgeMarker(node))
			{
				MarkPorts(buckets.east);
				MarkPorts(buckets.west);
				ICursor cursor3 = buckets.east.Cursor();
				while (cursor3.Ok)
				{
					blockingNodeMap[cursor3.Current] = node;
					cursor3.Next();
				}
				ICursor cursor4 = buckets.west.Cursor();
				while (cursor4.Ok)
				{
					blockingNodeMap[cursor4.Current] = node;
					cursor4.Next();
				}
			}
			nodeCursor.Next();
		}
	}
	/// <summary>
	/// Sets isSelected on every patch in the list; an empty list changes nothing.
	/// </summary>
	private void MarkPorts( YList segments )
	{
		ICursor cursor = segments.Cursor();
		while (cursor.Ok)
		{
			((RoutingPatch) cursor.Current).isSelected = true;
			cursor.Next();
		}
	}
	private bool IsEdgeFixed( Edge edge, bool atSource )
	{
		EdgeRouteInfo info = (EdgeRouteInfo) edgeInfoMap.Get(edge);
		// A side flag on an edge that already has bend points makes the edge count as not fixed,
		// before the secondary flag or the candidates are looked at.
		if (info.GetSideFlag(atSource) && !(layoutGraph.GetPointList(edge).IsEmpty()))
		{
			return false;
		}
		if (info.GetSecondaryFlag(atSource))
		{
			return true;
		}
		System.Collections.Generic.ICollection<object> candidates = info.GetObjects(atSource);
		if (candidates != null && !CollectionExtensions.IsEmptyCollection<object>(candidates))
		{
			IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
			while (iterator.IsEnabled())
			{
				if (((zaldaNia.Layout.PortCandidate) iterator.GetValue()).Fixed)
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Configures a lane router from the current fields and puts port constraint providers backed
	/// by this router in place of the graph's own. It hides edges flagged in edgeHidden and runs a
	/// restoration stage, then unhides the edges and restores the saved providers.
	/// </summary>
	internal virtual void RouteOrthogonally()
	{
		EdgeLaneRouter laneRouter = new EdgeLaneRouter();
		laneRouter.AffectedEdgesKey = AffectedEdgesKey();
		laneRouter.AffectedNodesKey = AffectedNodesKey();
		laneRouter.RouteScope = edgeMode;
		laneRouter.AddSpacing = addSpacing;
		laneRouter.TrackTiling = tryTwoTurns;
		laneRouter.UseFixedSpacing = isGridRouting;
		laneRouter.GridOrigin = gridOrigin;
		laneRouter.BaseSpacing = baseSpacing;
		laneRouter.GridSpacing = gridSpacing;
		laneRouter.TrackSpacing = baseDistance;
		IDataProvider sourceProvider = new OrthogonalEdgeRouter.SourcePortConstraintProvider(this);
		IDataProvider dataProvider = new OrthogonalEdgeRouter.TargetPortConstraintProvider(this);
		// The graph's own providers are saved before being overwritten; a null here means none was
		// registered, so the key is left empty afterwards.
		IDataProvider dataProvider2 = layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.SourcePortConstraintDpKey);
		IDataProvider dataProvider3 = layoutGraph.GetDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey);
		layoutGraph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.SourcePortConstraintDpKey, sourceProvider);
		layoutGraph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey, dataProvider);
		zaldaNia.Algorithms.Util.LayoutGraphHider layoutGraphHider = new zaldaNia.Algorithms.Util.LayoutGraphHider(layoutGraph);
		zaldaNia.Algorithms.IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			if (edgeHidden.GetBool(edgeCursor.Edge))
			{
				layoutGraphHider.Hide(edgeCursor.Edge);
			}
			edgeCursor.Next();
		}
		EdgePathRestorationStage restorationStage = new EdgePathRestorationStage(laneRouter);
		// The restoration stage's affected-edge key gets the negation of this router's
		// affected-edge provider, so edges outside the routing scope are the ones it handles.
		layoutGraph.AddDataProvider(EdgePathRestorationStage.AffectedEdgesKey, zaldaNia.Algorithms.Util.DataProviders.CreateNegatedDataProvider(layoutGraph.GetDataProvider(AffectedEdgesKey())));
		restorationStage.ApplyLayout(layoutGraph);
		layoutGraph.RemoveDataProvider(EdgePathRestorationStage.AffectedEdgesKey);
		// Hidden edges are brought back before the port constraint providers are swapped back.
		layoutGraphHider.UnhideAll();
		layoutGraph.RemoveDataProvider(zaldaNia.Layout.PortConstraintKeys.SourcePortConstraintDpKey);
		layoutGraph.RemoveDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey);
		if (dataProvider2 != null)
		{
			layoutGraph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.SourcePortConstraintDpKey, dataProvider2);
		}
		if (dataProvider3 != null)
		{
			layoutGraph.AddDataProvider(zaldaNia.Layout.PortConstraintKeys.TargetPortConstraintDpKey, dataProvider3);
		}
	}
	/// <summary>
	/// Returns true only when the name matches a known option and the value is a boxed bool;
	/// otherwise the field is unchanged. The first ten names must match exactly, the last three
	/// ignore case. For example ("TT", true) sets tryTwoTurns and returns true, ("tt", true)
	/// returns false, and ("TT", 1) returns false.
	/// </summary>
	public virtual bool TrySetOption( string name, object value )
	{
		bool result = false;
		if ("CD".Equals(name))
		{
			// A boxed bool passes this type test, while null or any other boxed type fails it.
			if (value is System.Nullable<bool>)
			{
				containsDistance = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
				result = true;
			}
		}
		else
		{
			if ("SD".Equals(name))
			{
				if (value is System.Nullable<bool>)
				{
					shortDistance = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
					result = true;
				}
			}
			else
			{
				if ("AMD".Equals(name))
				{
					if (value is System.Nullable<bool>)
					{
						allowMultipleDistances = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
						result = true;
					}
				}
				else
				{
					if ("Stats".Equals(name))
					{
						if (value is System.Nullable<bool>)
						{
							hasPendingRoute = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
							result = true;
						}
					}
					else
					{
						if ("swStats".Equals(name))
						{
							if (value is System.Nullable<bool>)
							{
								printDiagnostics = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
								result = true;
							}
						}
						else
						{
							if ("addS".Equals(name))
							{
								if (value is System.Nullable<bool>)
								{
									addSpacing = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
									result = true;
								}
							}
							else
							{
								if ("smallSPR".Equals(name))
								{
									if (value is System.Nullable<bool>)
									{
										collapseToNode = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
										result = true;
									}
								}
								else
								{
									if ("lessSPR".Equals(name))
									{
										if (value is System.Nullable<bool>)
										{
											lessSpacingEnabled = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
											result = true;
										}
									}
									else
									{
										if ("TT".Equals(name))
										{
											if (value is System.Nullable<bool>)
											{
												tryTwoTurns = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
												result = true;
											}
										}
										else
										{
											if ("routingPreferMiddleOfNode".Equals(name))
											{
												if (value is System.Nullable<bool>)
												{
													alignToNodeCenter = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
													result = true;
												}
											}
											else
											{
												if (LangSupport.EqualsIgnoreCase("AllowRigModification", name))
												{
													if (value is System.Nullable<bool>)
													{
														allowRigModification = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
														result = true;
													}
												}
												else
												{
													if (LangSupport.EqualsIgnoreCase("IgnoreUnselectedEdges", name))
													{
														if (value is System.Nullable<bool>)
														{
															ignoreUnselectedEdges = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
															result = true;
														}
													}
													else
													{
														if (LangSupport.EqualsIgnoreCase("ObserveOccupiedPorts", name))
														{
															if (value is System.Nullable<bool>)
															{
																observeOccupiedPorts = LangSupport.ConvertToBoolean((System.IConvertible) (System.Nullable<bool>) value);
																result = true;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Skips nodes that have the edge-data key. For each other node, it takes the largest routing
	/// patch on each side in the order north, south, west, east and adjusts the segments around it
	/// by the given distance, ordered by a comparer centered on the node. Sides with no such patch
	/// are skipped.
	/// </summary>
	private void AdjustPortPositions( double distance )
	{
		INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (!(HasEdgeDataKey(node)))
			{
				EdgeDistanceComparer comparer = new EdgeDistanceComparer(layoutGraph.GetCenter(node), nodeSegments);
				PortSideBuckets buckets = (PortSideBuckets) nodeAdjacencies.Get(node);
				RoutingPatch segment = FindLargestRoutingNode(buckets.north);
				if (segment != null)
				{
					AdjustSegmentsAroundNode(node, segment, comparer, distance);
				}
				segment = FindLargestRoutingNode(buckets.south);
				if (segment != null)
				{
					AdjustSegmentsAroundNode(node, segment, comparer, distance);
				}
				segment = FindLargestRoutingNode(buckets.west);
				if (segment != null)
				{
					AdjustSegmentsAroundNode(node, segment, comparer, distance);
				}
				segment = FindLargestRoutingNode(buckets.east);
				if (segment != null)
				{
					AdjustSegmentsAroundNode(node, segment, comparer, distance);
				}
			}
			nodeCursor.Next();
		}
	}
}

#pragma warning restore 1591
