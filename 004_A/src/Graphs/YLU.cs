/*
 * Places the nodes marked under PartialNodesKey around the remaining fixed nodes, then reroutes
 * edges in a chosen style. DoLayout drives the run: Initialize builds the hierarchy, splits nodes
 * into C (partial) and bqd (fixed) and prepares edge ends, RouteComponents places the components
 * held in bqe, and ApplyNodeEdges reroutes edges unless keepRoutes is set. Component order comes
 * from a constraint graph that OrderComponents drains through NodePriorityQueue. ComputeLocation
 * then picks and clamps each start point. Every routing pass goes through RouteEdges, which
 * temporarily registers the selected edges under RouteEdgeKey so that whichever router edgeStyle
 * or a custom EdgeRouter selects works only on them.
 */
namespace Graphs {
    using System;
    using System.Collections;

    using zaldaNia.jalsaTro.Algorithms;

    /// <summary>
    /// Layouter that places the partial nodes of a graph and routes its partial edges.
    /// </summary>
public partial class PartialLayouter : EG {

	/// <summary>
	/// Edge style codes kept in edgeStyle. The EdgeStyle property casts the public YLo value
	/// straight into this field, and CreateEdgeRouter and RouteEdges switch on these five numbers,
	/// so the enum's underlying values are read as these codes.
	/// </summary>
	private const sbyte OrthogonalStyle = 0;

	private const sbyte StraightLineStyle = 1;

	private const sbyte AutomaticStyle = 2;

	private const sbyte PolylineStyle = 3;

	private const sbyte OctilinearStyle = 4;

	/// <summary>
	/// Strategy codes. RouteComponents acts only on 2 and 3; any other stored value configures
	/// settings and places nothing.
	/// </summary>
	private const sbyte DefaultStrategy = 2;

	private const sbyte FastStrategy = 3;

	/// <summary>
	/// Alignment codes. -1 keeps CreatePlacementHelper from building a helper, and GetAlignedValue
	/// and GetAlignedOffset switch on 1 to 3.
	/// </summary>
	private const sbyte NoAlignment = -1;

	private const sbyte FirstAlignment = 1;

	private const sbyte SecondAlignment = 2;

	private const sbyte ThirdAlignment = 3;

	/// <summary>
	/// CreatePlacementHelper builds placementHelper only while placement holds this value.
	/// </summary>
	private const sbyte DefaultPlacement = 0;

	/// <summary>
	/// Used by Accepts and passed to the Vx built in PostProcess; either constructor may leave it
	/// null.
	/// </summary>
	private Ez context;

	/// <summary>
	/// Filled by UpdateGroupSize: the size computed for each partial group. UpdateGroupSize also
	/// reads it for nested group heads, so a nested head needs an entry before its parent is
	/// processed.
	/// </summary>
	private tN groupSizes;

	/// <summary>
	/// Group to the box enclosing the rectangles UpdateGroupSize collected for it, or null when it
	/// collected none.
	/// </summary>
	private tN groupBounds;

	/// <summary>
	/// When set, CreateConstraints adds obstacles for a component whose parent is not a partial
	/// group, and CreateConstraintGraph adds edges that tie fixed groups to their ancestors.
	/// </summary>
	private bool locked;

	private long nodeCount;

	/// <summary>
	/// Graph data keys. A node counts as partial only when a provider is registered under
	/// PartialNodesKey and accepts the node; with no provider every node is treated as fixed.
	/// </summary>
	public static readonly object PartialNodesKey = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";

	public static readonly object PartialEdgesKey = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";

	private sbyte edgeStyle;

	private sbyte placement;

	private sbyte strategy;

	/// <summary>
	/// Also reset in the constructor; searchPositions is derived from it only through the Alignment
	/// setter.
	/// </summary>
	private sbyte alignment = NoAlignment;

	/// <summary>
	/// Component head to component name; OrderComponents and ComputeLocation look up componentNodes
	/// and componentEdges by that name.
	/// </summary>
	private tN componentNames;

	/// <summary>
	/// Name to the list of outside nodes seen next to that component. OrderComponents appends to
	/// it, and ComputePriority subtracts its size.
	/// </summary>
	private to componentNodes;

	/// <summary>
	/// Name to the edges that link a component to components placed earlier; ComputeLocation hands
	/// them to K for non-group components.
	/// </summary>
	private to componentEdges;

	/// <summary>
	/// Group to a list of components. UpdateGroupSize packs them, and CreateConstraintGraph walks
	/// them when locking groups.
	/// </summary>
	private tN subgraphs;

	/// <summary>
	/// Head node to its component, used when OrderComponents turns a dequeued head back into a
	/// component.
	/// </summary>
	private to nodeComponents;

	/// <summary>
	/// Component to the result of the position search or incremental placer; RouteComponents
	/// replaces the map on each call.
	/// </summary>
	private to componentResults;

	private to componentObstacles;

	/// <summary>
	/// Component to the edges whose bend and end points Mirror flips with the component.
	/// </summary>
	private to componentEdgeSets;

	public static readonly String RouteEdgeKey = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";

	/// <summary>
	/// Partial nodes for which hierarchy.CT holds, mapped to true. Only these groups are refitted
	/// or resized, and CollectNodes rebuilds the map on every layout.
	/// </summary>
	private tN partialGroups = ER.m();

	private Kx hierarchy;

	private tK referenceNode;

	public static readonly Object ComponentAssignmentKey = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";

	/// <summary>
	/// OrderComponents never updates priorities through a neighbour whose component name equals
	/// RemainMarker.
	/// </summary>
	internal static readonly String RemainMarker = "remain";

	internal static readonly String ComponentMarker = "component";

	/// <summary>
	/// Rewritten by ConfigureSettings at the start of every RouteComponents call; settings.i() also
	/// feeds the locking tests in CreateConstraints and CreateConstraintGraph.
	/// </summary>
	private YPq settings = new YPq();

	/// <summary>
	/// True unless Alignment was set to YLz.w. It selects the position search in ComputeLocation,
	/// limits OptimizeOrientation to horizontal flips, and picks the routing mode in
	/// ConfigureStyle.
	/// </summary>
	private bool searchPositions = false;

	private bool incremental;

	/// <summary>
	/// Kept at spacing + 5 by the constructor and the Spacing setter, for example 20 with the
	/// default spacing of 15. ComputeLocation passes it to the position search.
	/// </summary>
	private double minDistance;

	private int spacing = 15;

	/// <summary>
	/// Router used for non-automatic styles. The EdgeRouter setter installs a custom one and sets
	/// customEdgeRouter; the EdgeStyle setter rebuilds it and clears the flag, so whichever setter
	/// ran last decides how RouteEdges routes.
	/// </summary>
	private Ez edgeRouter;

	private bool customEdgeRouter;

	/// <summary>
	/// CollectNodes fills this from the first fixed node only while it is null, so a value from an
	/// earlier run is kept. ComputeLocation overwrites it after every placement and falls back to
	/// it when a component has neither neighbours nor marked nodes.
	/// </summary>
	private YN lastLocation;

	private bool finished = false;

	private bool useOptimization = false;

	/// <summary>
	/// Shared all-zero insets that GetInsets returns when a node has none.
	/// </summary>
	private static readonly tC EmptyInsets = new tC(0.0D, 0.0D, 0.0D, 0.0D);

	private long timeLimit = int.MaxValue;

	private bool enabled = true;

	private bool keepRoutes;

	private YPU placementHelper;

	/// <summary>
	/// minDistance is derived from the default spacing here. EdgeStyle is assigned through the
	/// property, not the field, so edgeRouter is built and customEdgeRouter cleared as part of
	/// construction.
	/// </summary>
	public PartialLayouter() : base() {

		this.context = null;

		strategy = DefaultStrategy;

		placement = DefaultPlacement;

		alignment = NoAlignment;

		minDistance = spacing + 5;

		EdgeStyle = YLo.V;
	}

	/// <summary>
	/// Runs the default constructor first, so style, strategy and router defaults are in place
	/// before the context is stored.
	/// </summary>
	public PartialLayouter(Ez context) : this() {

		this.context = context;
	}

	public override Ez Context {
		get {
			return context;
		}
		set {
			context = value;
		}
	}

	public virtual long TimeLimit {
		get {
			return timeLimit;
		}
		set {
			this.timeLimit = value;
		}
	}

	public virtual bool KeepRoutes {
		get {
			return keepRoutes;
		}
		set {
			keepRoutes = value;
		}
	}

	public virtual bool Enabled {
		get {
			return enabled;
		}
		set {
			enabled = value;
		}
	}

	public virtual bool IsLocked {
		get {
			return locked;
		}
		set {
			locked = value;
		}
	}

	public virtual YVP Strategy {
		get {
			return (YVP) strategy;
		}
		set {
			strategy = (sbyte) value;
		}
	}

	public virtual int Spacing {
		get {
			return spacing;
		}
		set {
			spacing = value;
			// Keeps minDistance five above the spacing; for example, spacing 10 gives a minimum
			// distance of 15.
			minDistance = value + 5;
		}
	}

	public virtual bool Incremental {
		get {
			return incremental;
		}
		set {
			incremental = value;
		}
	}

	/// <summary>
	/// A null context accepts every graph; otherwise the answer is whatever context.kh returns for
	/// it.
	/// </summary>
	public override bool Accepts(tx graph) {
		return context == null || context.kh(graph);
	}

	public virtual YLx Placement {
		get {
			return (YLx) placement;
		}
		set {
			placement = (sbyte) value;
		}
	}

	public virtual bool Finished {
		get {
			return finished;
		}
		set {
			finished = value;
		}
	}

	public virtual Ez EdgeRouter {
		get {
			return edgeRouter;
		}
		set {
			// Marking the router as custom makes RouteEdges call it directly and makes
			// ConfigureStyle leave its settings untouched.
			edgeRouter = value;
			customEdgeRouter = true;
		}
	}

	public virtual YLo EdgeStyle {
		get {
			return (YLo) edgeStyle;
		}
		set {
			edgeStyle = (sbyte) value;
			// Clears any custom router, so a later EdgeStyle assignment replaces a router set
			// through EdgeRouter.
			customEdgeRouter = false;
			CreateEdgeRouter(edgeStyle);
		}
	}

	public virtual YLz Alignment {
		get {
			return (YLz) alignment;
		}
		set {
			alignment = (sbyte) value;
			// Every alignment except YLz.w turns on the position search.
			searchPositions = !(value == YLz.w);
		}
	}

	public virtual bool UseOptimization {
		get {
			return useOptimization;
		}
		set {
			useOptimization = value;
		}
	}

	/// <summary>
	/// Orthogonal and octilinear share one router type bound to RouteEdgeKey; ConfigureStyle later
	/// sets its u flag from edgeStyle. Automatic leaves edgeRouter null because RouteAutomatic
	/// builds a router on each call. A code outside 0 to 4 leaves edgeRouter as it was.
	/// </summary>
	private void CreateEdgeRouter(sbyte style) {

		switch (style) {

				case OrthogonalStyle:
				case OctilinearStyle: {

						so router = new so();

						router.x = RouteEdgeKey;

						edgeRouter = router;

						break;
					}

				case AutomaticStyle: {

						edgeRouter = null;

						break;
					}

				case PolylineStyle: {

						edgeRouter = new dE();

						break;
					}

				case StraightLineStyle: {

						PartialLayouter.DefaultStyle defaultStyle = new PartialLayouter.DefaultStyle();

						defaultStyle.StyleKey = RouteEdgeKey;

						edgeRouter = defaultStyle;

						break;
					}

				}

	}

	/// <summary>
	/// Copies the public options into settings before placement. The fast and default strategies
	/// differ only in the value passed to settings.d: 200 for fast, 500 otherwise.
	/// </summary>
	private void ConfigureSettings(bool fast) {

		settings.a(spacing);

		settings.f(incremental);

		settings.c(true);

		settings.e(enabled);

		settings.b(true);

		settings.c(int.MaxValue);

		if (fast) {

			settings.d(200);

		} else {

			settings.d(500);
		}

	}

	/// <summary>
	/// Picks the first node that is not partial, falls back to the graph's J node when every node
	/// is partial, and returns graph.z for it, or null for an empty graph. The node is kept in
	/// referenceNode for RestoreReferenceLocation.
	/// </summary>
	private YN GetReferenceLocation(tx graph) {

		referenceNode = null;
		Yo partialNodes = graph.QA(PartialNodesKey);

		tE cursor = graph.xh();

		while (cursor.I) {

			tK node = cursor.J;

			if (partialNodes == null || !partialNodes.w(node)) {

				referenceNode = node;

				break;
			}

			cursor.X();
		}

		if (referenceNode == null && ((zaldaNia.jalsaTro.Algorithms.Graph)graph).J != null) {

			referenceNode = ((zaldaNia.jalsaTro.Algorithms.Graph)graph).J;
		}

		if (referenceNode == null) {

			return null;
		}

		return graph.z(referenceNode);
	}

	/// <summary>
	/// Order matters. Initialize must run first because it builds hierarchy and the node lists that
	/// every later step reads. Edges under M are routed inside an EV scope opened over C and closed
	/// with edges.e() before BP and placement. hierarchy.Ca() is called last, after all routing.
	/// </summary>
	public virtual void DoLayout(tx graph) {

		this.Initialize(graph);

		if (!M.W) {

			EV edges = new EV(graph);

			edges.kn(C);

			this.ApplyEdgeRoutes(graph, M);

			edges.e();
		}

		this.BP(graph);

		RouteComponents(graph, bqe);

		if (!keepRoutes) {

			ApplyNodeEdges(graph, D);
		}

		hierarchy.Ca();

	}

	/// <summary>
	/// The helper exists only when an alignment is set and placement is the default; otherwise the
	/// field keeps its previous value. CreateConstraints and ComputePriority fall back to plain
	/// behaviour while it is null.
	/// </summary>
	private void CreatePlacementHelper(tx graph) {

		if (alignment != NoAlignment && placement == DefaultPlacement) {

			placementHelper = new YPU(spacing);

			placementHelper.U(graph, hierarchy);
		}

	}

	private void Initialize(tx graph) {

		// The hierarchy has to exist before CollectNodes, which uses it to find partial groups.
		hierarchy = new Kx(graph);

		CollectNodes(graph);

		CreatePlacementHelper(graph);

		this.Bj(graph);

		this.BE(graph);

		Bv(graph);

		// For each edge in D, Ns.U runs first. Then, wherever Nj.m or Nj.p rejects the edge, the
		// source or target point is reset to YN.bi.
		tY cursor = D.GetCursor();

		while (cursor.I) {

			Yz edge = cursor.C;

			Ns.U(graph, edge, false);

			if (!Nj.m(graph, edge)) {

				graph.u(edge, YN.bi);
			}

			if (!Nj.p(graph, edge)) {

				graph.s(edge, YN.bi);
			}

			cursor.X();
		}
	}

	/// <summary>
	/// Splits the graph's nodes into C, the partial ones, and bqd, the fixed ones. Partial nodes
	/// for which hierarchy.CT holds are also recorded in partialGroups.
	/// </summary>
	private void CollectNodes(tx graph) {

		C = new tt();

		bqd = new tt();

		partialGroups = ER.m();

		Yo partialNodes = graph.QA(PartialNodesKey);

		tE cursor = graph.xh();

		while (cursor.I) {

			tK node = cursor.J;

			if (partialNodes != null && partialNodes.w(node)) {

				C.Add(node);

				if (hierarchy.CT(node)) {

					partialGroups.w(node, true);
				}

			} else {

				bqd.Add(node);

				if (lastLocation == null) {

					lastLocation = graph.CT(node);
				}
			}

			cursor.X();
		}
	}

	/// <summary>
	/// Hook for subclasses; the default runs a Vx built from the current context over the graph.
	/// </summary>
	protected virtual void PostProcess(tx graph) {

		Vx processor = new Vx(context);

		processor.kL(graph);

	}

	/// <summary>
	/// Averages graph.l and graph.q over the nodes. For two nodes at (0,0) and (10,4) the result is
	/// (5,2).
	/// </summary>
	private YN GetCenter(tx graph, tt nodes) {

		double x = 0.0D;

		double y = 0.0D;

		tE cursor = nodes.GetCursor();

		while (cursor.I) {

			tK node = cursor.J;

			x += graph.l(node);

			y += graph.q(node);

			cursor.X();
		}

		return new YN(x / nodes.y, y / nodes.y);
	}

	/// <summary>
	/// The default strategy places components with p, then refits partial groups around their new
	/// children. With useOptimization it flips components by cost and runs p and the refit again,
	/// so orientation changes get a fresh placement. The fast strategy runs p once with its flag
	/// set and does not refit groups.
	/// </summary>
	protected virtual void RouteComponents(tx graph, tt[] components) {

		componentResults = new EL();

		this.ConfigureSettings(strategy == FastStrategy);

		if (strategy == DefaultStrategy) {

			this.p(graph, components, false);

			this.FitGroupNodes(graph);

			if (useOptimization) {

				OptimizeOrientation(graph);

				p(graph, components, false);

				FitGroupNodes(graph);
			}

		} else if (strategy == FastStrategy) {

			this.p(graph, components, true);
		}
	}

	/// <summary>
	/// Starts from 1.5 times the packed width and height, raises each to the collected bounds, adds
	/// insets, then raises to any minimum size. Example: 100 x 40 packed gives 150 x 60; bounds 170
	/// wide raise the width to 170; left and right insets of 5 make 180; a minimum width of 200
	/// gives 200.
	/// </summary>
	private Ya ComputeGroupSize(tK group, Yq bounds, double width, double height, tx graph) {

		double newWidth = width * 1.5;

		double newHeight = height * 1.5;

		if (bounds != null) {

			newWidth = System.Math.Max(newWidth, ((Ya) bounds).v);

			newHeight = System.Math.Max(newHeight, ((Ya) bounds).t);
		}

		tC insets = GetInsets(group, graph);

		newWidth += insets.F + insets.B;

		newHeight += insets.I + insets.W;

		Yo minimumSizes = graph.QA(NB.I);

		if (minimumSizes != null) {

			Ya minimumSize = (Ya) minimumSizes.g(group);

			if (minimumSize != null) {

				newWidth = System.Math.Max(newWidth, minimumSize.v);

				newHeight = System.Math.Max(newHeight, minimumSize.t);
			}
		}

		return new Ya(newWidth, newHeight);
	}

	/// <summary>
	/// Returns the smallest box covering every rectangle in the list, or null when the list is null
	/// or rectangles.W holds.
	/// </summary>
	private Yq GetBoundingBox(YR rectangles) {

		if (rectangles != null && !rectangles.W) {

			double minX = double.MaxValue;

			double maxX = double.MinValue;

			double minY = double.MaxValue;

			double maxY = double.MinValue;

			YG cursor = rectangles.K();

			while (cursor.I) {

				Yq rectangle = (Yq) cursor.D;

				minX = System.Math.Min(minX, rectangle.M);

				maxX = System.Math.Max(maxX, rectangle.M + rectangle.k);

				minY = System.Math.Min(minY, rectangle.W);

				maxY = System.Math.Max(maxY, rectangle.W + ((Ya) rectangle).B);

				cursor.X();
			}

			return new Yq(minX, minY, maxX - minX, maxY - minY);
		}

		return null;
	}

	/// <summary>
	/// A null argument means no limit, so the other box is returned as is. Example: (0,0,100,100)
	/// and (50,20,100,100) overlap in (50,20,50,80). Boxes that do not overlap give zero or
	/// negative extents, and CreateConstraints checks the helper result for positive size before
	/// using it.
	/// </summary>
	private static Yq Intersect(Yq first, Yq second) {

		if (first == null) {

			return second;
		}

		if (second == null) {

			return first;
		}

		double minX = System.Math.Max(first.M, second.M);

		double minY = System.Math.Max(first.W, second.W);

		double maxX = System.Math.Min(first.M + first.k, second.M + second.k);

		double maxY = System.Math.Min(first.W + ((Ya) first).B, second.W + ((Ya) second).B);

		return new Yq(minX, minY, maxX - minX, maxY - minY);
	}

	/// <summary>
	/// Only groups in partialGroups are refitted; groups that are not partial keep their
	/// rectangles.
	/// </summary>
	private void FitGroupNodes(tx graph) {

		tt groups = hierarchy.CC(hierarchy.C);

		groups.y();

		tE cursor = groups.GetCursor();

		while (cursor.I) {

			tK group = cursor.J;

			if (partialGroups.w(group)) {

				FitGroupNode(group, graph);
			}

			cursor.X();
		}
	}

	/// <summary>
	/// Fits the group to the box around its children, grown by insets, and centres any extra room
	/// needed for a minimum size. Example: children spanning x 0 to 80 with a minimum width of 100
	/// leave 20 missing, so the group runs from -10 to 90. A group with no children is left
	/// unchanged.
	/// </summary>
	private void FitGroupNode(tK group, tx graph) {

		double minX = double.MaxValue;

		double maxX = double.MinValue;

		double minY = double.MaxValue;

		double maxY = double.MinValue;

		tt children = hierarchy.Ca(group);

		if (children.y > 0) {

			tE cursor = children.GetCursor();

			while (cursor.I) {

				Yq bounds = graph.Ch(cursor.J);

				minX = System.Math.Min(minX, bounds.M);

				maxX = System.Math.Max(maxX, bounds.M + bounds.k);

				minY = System.Math.Min(minY, bounds.W);

				maxY = System.Math.Max(maxY, bounds.W + ((Ya) bounds).B);

				cursor.X();
			}

			Yo insetsProvider = graph.QA(NB.h);

			if (insetsProvider != null) {

				tC insets = tP.MN(insetsProvider.g(group));

				if (insets != null) {

					minX -= insets.F;

					maxX += insets.B;

					minY -= insets.I;

					maxY += insets.W;
				}
			}

			Yo minimumSizes = graph.QA(NB.I);

			if (minimumSizes != null) {

				Ya minimumSize = (Ya) minimumSizes.g(group);

				if (minimumSize != null) {

					double missingWidth = minimumSize.v - maxX + minX;

					double missingHeight = minimumSize.t - maxY + minY;

					if (missingWidth > 0.0D) {

						minX -= missingWidth * 0.5D;

						maxX += missingWidth * 0.5D;
					}

					if (missingHeight > 0.0D) {

						minY -= missingHeight * 0.5D;

						maxY += missingHeight * 0.5D;
					}
				}
			}

			graph.t(group, maxX - minX, maxY - minY);

			graph.o(group, minX, minY);
		}

	}

	/// <summary>
	/// Grows a group around its marked children and around child groups that are not partial, then
	/// unites the result with the old rectangle, so a group never shrinks. If no child qualifies,
	/// the sentinel extremes lose to the old rectangle and false is returned. Any real growth
	/// returns true.
	/// </summary>
	private bool ExpandGroupNode(tK group, tx graph, tN marked) {

		double minX = double.MaxValue;

		double maxX = double.MinValue;

		double minY = double.MaxValue;

		double maxY = double.MinValue;

		tE cursor = hierarchy.Ca(group).GetCursor();

		while (cursor.I) {

			tK child = cursor.J;

			if (marked.w(child) || hierarchy.CT(child) && !partialGroups.w(child)) {

				Yq bounds = graph.Ch(cursor.J);

				minX = System.Math.Min(minX, bounds.M);

				maxX = System.Math.Max(maxX, bounds.M + bounds.k);

				minY = System.Math.Min(minY, bounds.W);

				maxY = System.Math.Max(maxY, bounds.W + ((Ya) bounds).B);
			}

			cursor.X();
		}

		Yo insetsProvider = graph.QA(NB.h);

		if (insetsProvider != null) {

			tC insets = tP.MN(insetsProvider.g(group));

			if (insets != null) {

				minX -= insets.F;

				maxX += insets.B;

				minY -= insets.I;

				maxY += insets.W;
			}
		}

		Yq oldBounds = graph.Ch(group);

		minX = System.Math.Min(minX, oldBounds.v);

		minY = System.Math.Min(minY, oldBounds.y);

		maxX = System.Math.Max(maxX, oldBounds.v + ((Ya) oldBounds).v);

		maxY = System.Math.Max(maxY, oldBounds.y + ((Ya) oldBounds).t);

		graph.t(group, maxX - minX, maxY - minY);

		graph.o(group, minX, minY);

		return !graph.Ch(group).Equals(oldBounds);
	}

	private tC GetInsets(tK node, zaldaNia.jalsaTro.Algorithms.Graph graph) {

		Yo insetsProvider = graph.QA(NB.h);

		if (insetsProvider != null) {

			tC insets = tP.MN(insetsProvider.g(node));

			if (insets != null) {

				return insets;
			}
		}

		return EmptyInsets;
	}

	/// <summary>
	/// Builds placement limits for a component. The area is the parent's rectangle minus its
	/// insets. The cej flag parses as (parent not partial AND locked) OR settings.i(). With cej
	/// set, every non-partial group held in S becomes an obstacle unless it or the head contains
	/// the other, so CreateConstraintGraph must have filled S first.
	/// </summary>
	private YPh CreateConstraints(tt component, tx graph, tN marked, Yq bounds) {

		YPh constraints = new YPh();

		tK head = component.HeadNode();

		tK parent = hierarchy.z(head);

		if (parent != null) {

			Yq parentBounds = graph.Ch(parent);

			tC insets = GetInsets(parent, graph);

			constraints.B = new Yq(parentBounds.v + insets.F, parentBounds.y + insets.I, ((Ya) parentBounds).v - insets.F - insets.B, ((Ya) parentBounds).t - insets.I - insets.W);

			constraints.cej = !partialGroups.w(parent) && locked || settings.i();
		}

		if (bounds != null) {

			constraints.B = Intersect(constraints.B, bounds);
		}

		if (constraints.cej) {

			Yq headBounds = graph.Ch(head);

			tE groups = S.GetCursor();

			while (groups.I) {

				tK group = groups.J;

				Yq groupBounds = graph.Ch(group);

				if (group != parent && !groupBounds.QE(headBounds) && !headBounds.QE(groupBounds)) {

					// Obstacles are the group rectangle grown by spacing on every side. Example:
					// (100,100,50,40) with spacing 15 becomes (85,85,80,70).
					Yq obstacle = new Yq(groupBounds.v - spacing, groupBounds.y - spacing, groupBounds.k + 2 * spacing, ((Ya) groupBounds).B + 2 * spacing);

					constraints.C.Add(obstacle);
				}

				groups.X();
			}
		}

		// Sibling groups that are already marked, or that are not partial, are also obstacles,
		// even when cej is false.
		tE children = hierarchy.Ca(parent).GetCursor();

		while (children.I) {

			tK child = children.J;

			if (hierarchy.CT(child) && (marked.w(child) || !partialGroups.w(child))) {

				Yq childBounds = graph.Ch(child);

				Yq obstacle = new Yq(childBounds.v - spacing, childBounds.y - spacing, childBounds.k + 2 * spacing, ((Ya) childBounds).B + 2 * spacing);

				constraints.C.Add(obstacle);
			}

			children.X();
		}

		// The area from q is intersected with any parent area. The placement helper's area is
		// considered only when no area exists yet, and only if its intersection has positive size.
		Yq area = q(graph, head);

		if (area != null) {

			constraints.B = Intersect(constraints.B, area);
		}

		if (placementHelper != null && constraints.B == null) {

			Yq helperArea = placementHelper.B(head, graph, marked);

			if (helperArea != null) {

				Yq intersection = Intersect(constraints.B, helperArea);

				if (((Ya) intersection).v > 0.0D && ((Ya) intersection).t > 0.0D) {

					constraints.B = intersection;

				}
			}
		}

		return constraints;
	}

	/// <summary>
	/// Skips partial ancestors, because their sizes are still being recomputed, and returns the
	/// rectangle of the nearest ancestor that is not partial. With none, the result is an empty 0 x
	/// 0 size, which UpdateGroupSize uses as its limit.
	/// </summary>
	private Ya GetParentGroupSize(tx graph, tK node) {

		tK parent = hierarchy.z(node);

		while (parent != null && partialGroups.w(parent)) {

			parent = hierarchy.z(parent);
		}

		if (parent != null) {

			return graph.Ch(parent);
		}

		return new Ya(0.0D, 0.0D);
	}

	/// <summary>
	/// The second and third alignments both subtract value.y from value.g; the first alignment and
	/// the no-alignment case return value.g.
	/// </summary>
	private double GetAlignedValue(dU value) {

		switch (alignment) {

				case SecondAlignment: {

						return value.g - value.y;
					}

				case FirstAlignment: {

						return value.g;
					}

				case ThirdAlignment: {

						return value.g - value.y;
					}
				}

		return value.g;
	}

	/// <summary>
	/// Only the first and second alignments subtract value.D.
	/// </summary>
	private double GetAlignedOffset(sL value) {

		switch (alignment) {

				case SecondAlignment:
				case FirstAlignment: {

						return value.w - value.D;
					}
				}

		return value.w;
	}

	/// <summary>
	/// Estimates a partial group's size by packing its marked children and its components, one at a
	/// time. Each item widens the row or deepens the column, whichever leaves less room against the
	/// limit, with gap = spacing + 5 between items. Example: limit 300 x 200, empty so far, child
	/// 50 x 40: 160 is not more than 250, so width becomes 70 and height 40.
	/// </summary>
	private bool UpdateGroupSize(tx graph, tK group, bool keepSize, tN marked) {

		double gap = 5 + spacing;

		YR rectangles = new YR();

		Ya parentSize = GetParentGroupSize(graph, group);

		Ya area = q(graph, group);

		Ya limit;

		if (area != null) {

			limit = new Ya(System.Math.Min(parentSize.v, area.v), System.Math.Min(parentSize.t, area.t));

		} else {

			limit = parentSize;
		}

		double width = 0.0D;

		double height = 0.0D;

		tE children = hierarchy.Ca(group).GetCursor();

		while (children.I) {

			tK child = children.J;

			if (marked.w(child)) {

				rectangles.Add(graph.Ch(child));

				if (limit.B - (height + graph.Cw(child)) > limit.k - (width + graph.CJ(child))) {

					height += graph.Cw(child) + gap;

					width = System.Math.Max(width, graph.CJ(child));

				} else {

					width += graph.CJ(child) + gap;

					height = System.Math.Max(height, graph.Cw(child));

				}
			}

			children.X();
		}

		YR components = (YR) subgraphs.g(group);

		if (components != null) {

			YG cursor = components.K();

			while (cursor.I) {

				tt component = (tt) cursor.D;

				tK head = component.HeadNode();

				if (hierarchy.CT(head)) {

					Ya size = (Ya) groupSizes.g(head);

					if (limit.B - (height + size.B) > limit.k - (width + size.k)) {

						height += size.B + gap;

						width = System.Math.Max(width, size.k);

					} else {

						width += size.k + gap;

						height = System.Math.Max(height, size.B);

					}

					Yq headBounds = (Yq) groupBounds.g(head);

					if (headBounds != null) {

						tC insets = GetInsets(head, graph);

						rectangles.Add(new Yq(headBounds.v - insets.F, headBounds.y - insets.I, ((Ya) headBounds).v + insets.F + insets.B, ((Ya) headBounds).t + insets.I + insets.W));
					}

				} else {

					YC bounds = GetBounds(graph, component);

					if (limit.B - (height + bounds.B) > limit.k - (width + bounds.i)) {

						height += bounds.B + gap;

						width = System.Math.Max(width, bounds.i);

					} else {

						width += bounds.i + gap;

						height = System.Math.Max(height, bounds.B);

					}
				}

				cursor.X();
			}
		}

		// The enclosing box is recorded even when the packed size is discarded below.
		Yq boundingBox = GetBoundingBox(rectangles);

		groupBounds.g(group, boundingBox);

		// With keepSize, or when the group has no children, the group's current rectangle is
		// stored as its size and false is returned.
		if (keepSize) {

			groupSizes.g(group, graph.Ch(group));

			return false;
		}

		if (hierarchy.Ca(group).y <= 0) {

			groupSizes.g(group, graph.Ch(group));

			return false;
		}

		Ya oldSize = (Ya) groupSizes.g(group);

		Ya newSize = ComputeGroupSize(group, boundingBox, width, height, graph);

		groupSizes.g(group, newSize);

		// Returns true only when an earlier size existed and the new one differs from it; the
		// first computation for a group always returns false.
		if (oldSize == null) {

			return false;
		}

		return !oldSize.Equals(newSize);
	}

	/// <summary>
	/// Both maps are rebuilt from scratch, so sizes from an earlier call never survive.
	/// </summary>
	private void UpdateGroupSizes(tx graph, bool keepSize, tN marked) {

		groupSizes = ER.m();

		groupBounds = ER.m();

		tt groups = hierarchy.CC(hierarchy.C);

		groups.y();

		tE cursor = groups.GetCursor();

		while (cursor.I) {

			tK group = cursor.J;

			if (partialGroups.w(group)) {

				this.UpdateGroupSize(graph, group, keepSize, marked);
			}

			cursor.X();
		}
	}

	/// <summary>
	/// For each component, compares the cost Y of the current layout with flipped versions and
	/// keeps the cheapest; ties keep the earlier option. Without searchPositions the trial flips
	/// are H, then V, then H, then V again, which ends at the start. That gives code 1 = H, 2 = H+V
	/// and 3 = V only. Case 3 is H, V, H, which nets to V. With searchPositions only the H flip is
	/// tried and then undone.
	/// </summary>
	private void OptimizeOrientation(tx graph) {

		int i = 0;

		while (i < bqe.Length) {

			tt component = bqe[i];

			double best = Y(graph, component);

			sbyte orientation = 0;

			this.Mirror(graph, component, true);

			double cost = Y(graph, component);

			if (cost < best) {

				best = cost;

				orientation = 1;
			}

			if (searchPositions) {

				this.Mirror(graph, component, true);

			} else {

				this.Mirror(graph, component, false);

				cost = Y(graph, component);

				if (cost < best) {

					best = cost;

					orientation = 2;
				}

				this.Mirror(graph, component, true);

				cost = Y(graph, component);

				if (cost < best) {

					best = cost;

					orientation = 3;
				}

				this.Mirror(graph, component, false);
			}

			switch (orientation) {

					case 1: {

							this.Mirror(graph, component, true);

							break;
						}

					case 2: {

							this.Mirror(graph, component, true);

							this.Mirror(graph, component, false);

							break;
						}

					case 3: {

							this.Mirror(graph, component, true);

							this.Mirror(graph, component, false);

							this.Mirror(graph, component, true);

							break;
						}
					}

			i++;
		}
	}

	/// <summary>
	/// Moves the component so that bounds point (d,r) sits at the origin, negates one coordinate of
	/// every node, bend, source point and target point, then moves it back by the same offset. The
	/// edges flipped are the component's set in componentEdgeSets.
	/// </summary>
	private void Mirror(tx graph, tt component, bool horizontal) {

		td edges = (td) componentEdgeSets.kP(component);

		YC bounds = Ns.z(graph, component.GetCursor());

		double dx = 0.0D - bounds.d;

		double dy = 0.0D - bounds.r;

		Ns.l(graph, component.GetCursor(), dx, dy);

		if (horizontal) {

			tE nodes = component.GetCursor();

			while (nodes.I) {

				tK node = nodes.J;

				graph.v(node, -graph.l(node), graph.q(node));

				nodes.X();
			}

			tY edgeCursor = edges.GetCursor();

			while (edgeCursor.I) {

				Yz edge = edgeCursor.C;

				tw path = graph.CR(edge);

				tB points = new tB();

				YU pointCursor = path.e();

				while (pointCursor.I) {

					YN point = pointCursor.l;

					points.Add(new YN(-point.V, point.S));

					pointCursor.X();
				}

				tw mirroredPath = new tw((tV) points);

				graph.W(edge, mirroredPath);

				YN sourcePoint = graph.Cx(edge);

				YN mirroredSource = new YN(-sourcePoint.V, sourcePoint.S);

				graph.u(edge, mirroredSource);

				YN targetPoint = graph.Cp(edge);

				YN mirroredTarget = new YN(-targetPoint.V, targetPoint.S);

				graph.s(edge, mirroredTarget);

				edgeCursor.X();
			}

		} else {

			tE nodes = component.GetCursor();

			while (nodes.I) {

				tK node = nodes.J;

				graph.v(node, graph.l(node), -graph.q(node));

				nodes.X();
			}

			tY edgeCursor = edges.GetCursor();

			while (edgeCursor.I) {

				Yz edge = edgeCursor.C;

				tw path = graph.CR(edge);

				tB points = new tB();

				YU pointCursor = path.e();

				while (pointCursor.I) {

					YN point = pointCursor.l;

					points.Add(new YN(point.V, -point.S));

					pointCursor.X();
				}

				tw mirroredPath = new tw((tV) points);

				graph.W(edge, mirroredPath);

				YN sourcePoint = graph.Cx(edge);

				YN mirroredSource = new YN(sourcePoint.V, -sourcePoint.S);

				graph.u(edge, mirroredSource);

				YN targetPoint = graph.Cp(edge);

				YN mirroredTarget = new YN(targetPoint.V, -targetPoint.S);

				graph.s(edge, mirroredTarget);

				edgeCursor.X();
			}
		}

		dx = bounds.d;

		dy = bounds.r;

		Ns.l(graph, component.GetCursor(), dx, dy);
	}

	/// <summary>
	/// Marks every group for which hierarchy.CT holds and that has a fixed child or an
	/// already-marked child. Groups are visited in the list order, so a group marked here counts
	/// for any later group that contains it.
	/// </summary>
	private void MarkConnectedGroups(tN marked) {

		tN fixedNodes = ER.m();

		tE fixedCursor = bqd.GetCursor();

		while (fixedCursor.I) {

			fixedNodes.w(fixedCursor.J, true);

			fixedCursor.X();
		}

		tt groups = hierarchy.CC(hierarchy.C);

		groups.y();

		tE groupCursor = groups.GetCursor();

		while (groupCursor.I) {

			tK group = groupCursor.J;

			if (hierarchy.CT(group)) {

				tE children = hierarchy.Ca(group).GetCursor();

				while (children.I) {

					tK child = children.J;

					if (fixedNodes.w(child) || marked.w(child)) {

						marked.w(group, true);

						break;
					}

					children.X();
				}
			}

			groupCursor.X();
		}
	}

	/// <summary>
	/// Builds the ordering graph. Each group gets a start node, kept in nodeMap, and an end node,
	/// kept in groupEnds. Only start nodes of groups that are not partial enter constraintNodes,
	/// while end nodes always do. Each component head is linked from its parent's start, or from
	/// source. Heads that are not groups get fresh nodes that never enter constraintNodes.
	/// </summary>
	private zaldaNia.jalsaTro.Algorithms.Graph CreateConstraintGraph(tx graph, tN nodeMap, tt constraintNodes) {

		zaldaNia.jalsaTro.Algorithms.Graph constraintGraph = new zaldaNia.jalsaTro.Algorithms.Graph();

		tN groupEnds = ER.m();

		S = new tt();

		tE nodes = graph.xh();

		while (nodes.I) {

			tK node = nodes.J;

			if (hierarchy.CT(node)) {

				tK start = constraintGraph.s();

				nodeMap.g(node, start);

				if (!partialGroups.w(node)) {

					constraintNodes.Add(start);

					S.Add(node);
				}

				tK end = constraintGraph.s();

				constraintNodes.Add(end);

				groupEnds.g(node, end);
			}

			nodes.X();
		}

		tK source = constraintGraph.s();

		constraintNodes.Add(source);

		tK sink = constraintGraph.s();

		constraintNodes.Add(sink);

		int i = 0;

		while (i < bqe.Length) {

			tK head = bqe[i].HeadNode();

			tK parent = hierarchy.z(head);

			tK parentNode;

			if (parent != null) {

				parentNode = (tK) nodeMap.g(parent);

			} else {

				parentNode = source;
			}

			tK headNode;

			if (hierarchy.CT(head)) {

				headNode = (tK) nodeMap.g(head);

			} else {

				headNode = constraintGraph.s();

				nodeMap.g(head, headNode);
			}

			constraintGraph.H(parentNode, headNode);

			i++;
		}

		// When locking applies, every fixed group and each head in its component lists is linked
		// to the start of its nearest ancestor that is not partial. Nested partial groups are
		// followed by appending their lists to the queue.
		if (locked || settings.i()) {

			tE fixedGroups = S.GetCursor();

			while (fixedGroups.I) {

				tK group = fixedGroups.J;

				tK groupNode = (tK) nodeMap.g(group);

				tK parent = hierarchy.z(group);

				while (parent != null && partialGroups.w(parent)) {

					parent = hierarchy.z(parent);
				}

				tK parentNode;

				if (parent != null) {

					parentNode = (tK) nodeMap.g(parent);

				} else {

					parentNode = source;
				}

				constraintGraph.H(groupNode, parentNode);

				YR queue = (YR) subgraphs.g(group);

				if (queue != null) {

					while (!queue.W) {

						tt component = (tt) queue.C();

						tK head = component.HeadNode();

						constraintGraph.H((tK) nodeMap.g(head), parentNode);

						if (partialGroups.w(head) && subgraphs.g(head) != null) {

							queue.P((tf) (YR) subgraphs.g(head));
						}
					}
				}

				fixedGroups.X();
			}
		}

		tN connectedGroups = ER.m();

		this.MarkConnectedGroups(connectedGroups);

		// Heads of groups connected to fixed nodes point to their parent's end (or sink); all
		// others are pointed to from it. This fixes which heads come before or after the closing
		// node.
		int j = 0;

		while (j < bqe.Length) {

			tK head = bqe[j].HeadNode();

			tK headNode = (tK) nodeMap.g(head);

			tK parent = hierarchy.z(head);

			tK parentEnd;

			if (parent != null) {

				parentEnd = (tK) groupEnds.g(parent);

			} else {

				parentEnd = sink;
			}

			if (connectedGroups.w(head)) {

				constraintGraph.H(headNode, parentEnd);

			} else {

				constraintGraph.H(parentEnd, headNode);
			}

			j++;
		}

		// A cycle means no valid order exists, so construction stops with an exception.
		if (ws.q(constraintGraph)) {

			throw new Exception("constraint graph is cyclic!");
		}

		return constraintGraph;
	}

	/// <summary>
	/// Puts every component head in the priority queue, then repeatedly takes the lowest-priority
	/// head the constraints allow. After each pick, other queued components that touch it gain
	/// neighbours and edges and get a lower priority, so components attached to already placed ones
	/// tend to come next. bqe is replaced by the new order.
	/// </summary>
	private void OrderComponents(tx graph) {

		tN nodeMap = ER.m();

		tt constraintNodes = new tt();

		zaldaNia.jalsaTro.Algorithms.Graph constraintGraph = this.CreateConstraintGraph(graph, nodeMap, constraintNodes);

		PartialLayouter.NodePriorityQueue queue = new PartialLayouter.NodePriorityQueue(graph, constraintGraph, nodeMap, constraintNodes);

		int count = bqe.Length;

		int i = 0;

		while (i < count) {

			tt component = bqe[i];

			String name = (String) componentNames.g(component.HeadNode());

			tt neighbours = (tt) componentNodes.kP(name);

			int priority = ComputePriority(component.HeadNode(), graph, neighbours);

			queue.Enqueue(component.HeadNode(), priority);

			i++;
		}

		tB visited = new tB();

		tt[] ordered = new tt[count];

		int index = 0;

		while (!queue.Empty) {

			tK head = queue.Dequeue();

			tt component = (tt) nodeComponents.kP(head);

			ordered[index] = component;

			index++;

			String name = (String) componentNames.g(head);

			visited.Add(name);

			tE nodes = component.GetCursor();

			while (nodes.I) {

				tK node = nodes.J;

				tY edges = node.SB();

				while (edges.I) {

					Yz edge = edges.C;

					tK opposite = edge.t(node);

					String oppositeName = (String) componentNames.g(opposite);

					tt oppositeComponent = (tt) nodeComponents.kP(opposite);

					// String inequality here compares by value. Components already visited, or
					// already dequeued, are not updated.
					if (oppositeName != RemainMarker && !visited.Contains(oppositeName) && queue.Contains(oppositeComponent.HeadNode())) {

						tt neighbours = (tt) componentNodes.kP(oppositeName);

						neighbours.Add(node);

						td connections = (td) componentEdges.kP(oppositeName);

						connections.Add(edge);

						int priority = ComputePriority(oppositeComponent.HeadNode(), graph, neighbours);

						queue.SetPriority(oppositeComponent.HeadNode(), priority);
					}

					edges.X();
				}

				nodes.X();
			}
		}

		bqe = ordered;
	}

	/// <summary>
	/// Returns level times graph.x minus the neighbour count; a smaller value is dequeued sooner.
	/// Example: without a helper and graph.x = 10, three neighbours give 7. With a helper reporting
	/// 0, the level is 2, giving 17.
	/// </summary>
	private int ComputePriority(tK head, tx graph, tt neighbours) {

		int level;

		if (placementHelper == null) {

			level = 1;

		} else {

			level = placementHelper.z(head) + 2;
		}

		int factor = level;

		return factor * graph.x - neighbours.y;
	}

	/// <summary>
	/// Shrinks the area by half the component size on each side, so that a centre inside it keeps
	/// the whole box inside. A point outside is moved to the nearest edge or corner. Example: area
	/// (0,0,100,100), size 20 x 10 gives inner (10,5,80,90), so (-5,50) becomes (10,50).
	/// </summary>
	private YN ClampToArea(double x, double y, YC size, Yq area) {

		Yq inner = new Yq(area.M + size.i / 2.0D, area.W + size.B / 2.0D, area.k - size.i, ((Ya) area).B - size.B);

		double left = inner.M;

		double top = inner.W;

		double width = inner.k;

		double height = ((Ya) inner).B;

		if (!inner.C(x, y)) {

			if (x <= left) {

				if (y <= top) {

					x = left;
					y = top;

				} else if (y <= top + height) {

					x = left;

				} else {

					x = left;
					y = top + height;
				}

			} else if (x <= left + width) {

				if (y <= top) {

					y = top;

				} else if (y > top + height) {

					y = top + height;
				}

			} else {

				if (y <= top) {

					x = left + width;
					y = top;

				} else if (y <= top + height) {

					x = left + width;

				} else {

					x = left + width;
					y = top + height;
				}
			}
		}

		return new YN(x, y);
	}

	/// <summary>
	/// Splits the nodes with CV.t and scans the lists after the first for marked nodes.
	/// ComputeLocation averages whatever this returns and falls back to lastLocation when result.W
	/// holds.
	/// </summary>
	private static tt CollectMarkedNodes(tx graph, tt nodes, tN marked) {

		tt result = new tt();

		tt[] components = CV.t(graph, nodes);

		int i = 1;

		while (i < components.Length) {

			if (!result.W) {

				break;
			}

			tE cursor = components[i].GetCursor();

			while (cursor.I) {

				tK node = cursor.J;

				if (marked.w(node)) {

					result.Add(node);
				}

				cursor.X();
			}

			i++;
		}

		return result;
	}

	/// <summary>
	/// Chooses the candidate with the lowest R. On ties it prefers a candidate whose C is false
	/// over a best whose C is true, and otherwise one that passes t(Eh.D) over one that does not. A
	/// winner that passes t(Eh.D) while C is false yields null, as do a missing provider and a
	/// missing or empty list.
	/// </summary>
	private static Eq GetBestCandidate(Yz edge, bool atSource, tx graph) {

		Yo candidates;

		if (atSource) {

			candidates = graph.QA(Eq.I);

		} else {

			candidates = graph.QA(Eq.ks);
		}

		if (candidates == null) {

			return null;
		}

		tf list = (tf) candidates.g(edge);

		if (list == null) {

			return null;
		}

		if (list.W) {

			return null;
		}

		tG cursor = list.O();

		Eq best = (Eq) cursor.d();

		double bestCost = best.R;

		while (cursor.C) {

			Eq candidate = (Eq) cursor.d();

			double cost = candidate.R;

			bool better = cost < bestCost;

			if (!better && cost == bestCost) {

				if (best.C && !candidate.C) {

					better = true;

				} else {

					better = !best.t(Eh.D) && candidate.t(Eh.D);
				}
			}

			if (better) {

				best = candidate;

				bestCost = cost;
			}
		}

		if (best.t(Eh.D) && !best.C) {

			return null;
		}

		return best;
	}

	/// <summary>
	/// Chooses a start point. With useNeighbours and known neighbours, partial groups take the
	/// average neighbour position and other components ask K using their recorded edges. Without
	/// neighbours the marked nodes are averaged, and failing that lastLocation (or the origin) is
	/// used. Without useNeighbours the current bounds point is kept. The point is then clamped into
	/// the constraint area.
	/// </summary>
	private YN ComputeLocation(tx graph, tt nodes, tN marked, tt component, YPh constraints, bool useNeighbours, tN fixedNodes) {

		String name = (String) componentNames.g(component.HeadNode());

		tt neighbours = (tt) componentNodes.kP(name);

		YC bounds = GetBounds(graph, component);

		YN center = new YN(bounds.d, bounds.r);

		double x = 0.0D;

		double y = 0.0D;

		if (useNeighbours) {

			if (neighbours.y > 0) {

				bool isGroup = partialGroups.w(component.HeadNode());

				if (isGroup) {

					tE cursor = neighbours.GetCursor();

					while (cursor.I) {

						tK neighbour = cursor.J;

						x += graph.l(neighbour);

						y += graph.q(neighbour);

						cursor.X();
					}

					x /= neighbours.y;

					y /= neighbours.y;

				} else {

					td edges = (td) componentEdges.kP(name);

					YN location = this.K(component, edges, center, graph);

					x = location.V;

					y = location.S;
				}

			} else {

				tt markedNodes = CollectMarkedNodes(graph, component, marked);

				if (!markedNodes.W) {

					tE cursor = markedNodes.GetCursor();

					while (cursor.I) {

						tK node = cursor.J;

						x += graph.l(node);

						y += graph.q(node);

						cursor.X();
					}

					x /= markedNodes.y;

					y /= markedNodes.y;

				} else {

					double lastX;

					if (lastLocation != null) {

						lastX = lastLocation.be;

					} else {

						lastX = 0.0D;
					}

					x = lastX;

					double lastY;

					if (lastLocation != null) {

						lastY = lastLocation.T;

					} else {

						lastY = 0.0D;
					}

					y = lastY;
				}
			}

		} else {

			x = bounds.d;

			y = bounds.r;
		}

		if (constraints != null && constraints.B != null) {

			YN clamped = ClampToArea(x, y, bounds, constraints.B);

			x = clamped.V;

			y = clamped.S;
		}

		// The search keeps x and takes only y from its best hit, then clamps y so the component
		// stays inside the area. Example: area top 0, height 100, component height 20 gives the
		// range 10 to 90, so 95 becomes 90.
		if (searchPositions) {

			YPa search = new YPa();

			search.a(minDistance);

			YPj result = search.V(graph, component, nodes, marked, componentObstacles, new YN(x, y), Incremental, constraints, partialGroups, fixedNodes);

			componentResults.A(component, result);

			if (result.y > 0) {

				Yf best = (Yf) ((tf) result).O().d();

				if (best != null) {

					y = best.g.S;

					if (constraints != null && constraints.B != null) {

						double top = constraints.B.y + bounds.B / 2.0D;

						double bottom = constraints.B.y + ((Ya) constraints.B).t - bounds.B / 2.0D;

						if (top > y) {

							y = top;

						} else if (bottom < y) {

							y = bottom;
						}
					}
				}
			}

		} else if (Incremental) {

			YPM placer = new YPM();

			YN location = new YN(x, y);

			YPa.qJI area = null;

			if (constraints != null && constraints.B != null) {

				area = new YPa.qJI(constraints.B.M, constraints.B.W, constraints.B.k, ((Ya) constraints.B).B, location);

			} else {

				area = new YPa.qJI(-10000.0D, -10000.0D, 30000.0D, 30000.0D, location);
			}

			YPj result = placer.j(graph, nodes, component, area, location, false);

			componentResults.A(component, result);
		}

		// Stored before returning, so the next component without neighbours starts where this one
		// was put.
		lastLocation = new YN(x, y);

		return lastLocation;
	}

	/// <summary>
	/// Both hooks route through RouteEdges; subclasses can override the node-edge pass and the
	/// edge-route pass separately.
	/// </summary>
	protected virtual void ApplyNodeEdges(tx graph, td edges) {

		RouteEdges(graph, edges.GetCursor());

	}

	protected virtual void ApplyEdgeRoutes(tx graph, td edges) {

		RouteEdges(graph, edges.GetCursor());

	}

	/// <summary>
	/// Marks the given edges in a fresh edge map and registers it under RouteEdgeKey while routing,
	/// saving any provider already there. The routers built in CreateEdgeRouter and RouteAutomatic
	/// read this key, so they see only these edges. Afterwards the key goes to graph.Pg, the saved
	/// provider is put back, and the map is passed to graph.PE.
	/// </summary>
	private void RouteEdges(tx graph, tY edges) {

		tL selected = graph.xY();

		while (edges.I) {

			selected.w(edges.C, true);

			edges.X();
		}

		object key = RouteEdgeKey;

		Yo previous = graph.QA(key);

		((zaldaNia.jalsaTro.Algorithms.Graph)graph).r(key, (Yo) selected);

		// A custom router takes precedence over every style; after that, the style code chooses
		// the routing path.
		if (customEdgeRouter) {

			RouteWithCustomRouter(graph);

		} else if (edgeStyle == OrthogonalStyle || edgeStyle == OctilinearStyle) {

			Ib(graph, selected);

		} else if (edgeStyle == StraightLineStyle) {

			RouteWithDefaultRouter(graph);

		} else if (edgeStyle == AutomaticStyle) {

			RouteAutomatic(graph, selected);

		} else if (edgeStyle == PolylineStyle) {

			RouteMarkedEdges(graph, selected);
		}

		graph.Pg(key);

		if (previous != null) {

			((zaldaNia.jalsaTro.Algorithms.Graph)graph).r(key, previous);
		}

		graph.PE(selected);
	}

	/// <summary>
	/// Counts the filtered edges, those whose path.GG() is 2, and those whose every segment is
	/// horizontal, vertical or at 45 degrees, within 0.001. Returns true when all qualify,
	/// including when no edge passes the filter. Otherwise it returns false if octilinear edges do
	/// not outnumber the GG() == 2 edges, else whether they exceed half. Example: 10 edges, 6
	/// octilinear, 2 with GG() == 2 gives true.
	/// </summary>
	private static bool IsMostlyOctilinear(tx graph, Yo filter) {

		int edgeCount = 0;

		int octilinearCount = 0;

		int straightCount = 0;

		tY edges = graph.xP();

		while (edges.I) {

			Yz edge = edges.C;

			if (filter == null || filter.w(edge)) {

				edgeCount++;

				tw path = graph.CF(edge);

				if (path.GG() == 2) {

					straightCount++;
				}

				bool octilinear = true;

				YV segments = path.GW();

				while (segments.I) {

					Yf segment = segments.V;

					double dx = Math.Abs(segment.W);

					double dy = Math.Abs(segment.R);

					if (dx > 0.001 && dy > 0.001 && Math.Abs(dx - dy) > 0.001) {

						octilinear = false;

						break;
					}

					segments.X();
				}

				if (octilinear) {

					octilinearCount++;
				}
			}

			edges.X();
		}

		if (octilinearCount == edgeCount) {

			return true;
		}

		if (octilinearCount <= straightCount) {

			return false;
		}

		return octilinearCount > 0.5 * edgeCount;
	}

	/// <summary>
	/// Chooses a router from the current partial edges. If Ns.r reports orthogonal, or most edges
	/// are octilinear, it uses the orthogonal router with u set when the edges are not orthogonal;
	/// otherwise it uses straight DefaultStyle routing. The previous edgeRouter, null under the
	/// automatic style, is restored afterwards.
	/// </summary>
	private void RouteAutomatic(tx graph, tL selected) {

		Ez previousRouter = edgeRouter;

		Yo partialNodes = graph.QA(PartialNodesKey);

		Yo partialEdges = graph.QA(PartialEdgesKey);

		Yo filter = new PartialLayouter.PairFilter(partialNodes, partialEdges);

		bool orthogonal = Ns.r(graph, filter);

		if (orthogonal || IsMostlyOctilinear(graph, filter)) {

			so router = new so();

			router.x = RouteEdgeKey;

			router.u = !orthogonal;

			edgeRouter = router;

			Ib(graph, selected);

		} else {

			PartialLayouter.DefaultStyle defaultStyle = new PartialLayouter.DefaultStyle();

			defaultStyle.StyleKey = RouteEdgeKey;

			edgeRouter = defaultStyle;

			RouteWithDefaultRouter(graph);
		}

		edgeRouter = previousRouter;
	}

	/// <summary>
	/// Custom and straight routing share this sequence. ConfigureStyle returns at once for a custom
	/// router, so a custom router runs with its own settings.
	/// </summary>
	private void RouteWithCustomRouter(tx graph) {

		ConfigureStyle(edgeRouter);

		edgeRouter.kL(graph);
	}

	private void RouteWithDefaultRouter(tx graph) {

		ConfigureStyle(edgeRouter);

		edgeRouter.kL(graph);
	}

	/// <summary>
	/// Same save, register and restore sequence as RouteEdges, but for dE.ack, which the polyline
	/// router reads.
	/// </summary>
	private void RouteMarkedEdges(tx graph, Yo selected) {

		Yo previous = graph.QA(dE.ack);

		((zaldaNia.jalsaTro.Algorithms.Graph)graph).r(dE.ack, selected);

		ConfigureStyle(edgeRouter);

		edgeRouter.kL(graph);

		graph.Pg(dE.ack);

		if (previous != null) {

			((zaldaNia.jalsaTro.Algorithms.Graph)graph).r(dE.ack, previous);
		}
	}

	/// <summary>
	/// Tunes only routers of type so that this class built itself. u is on for the octilinear
	/// style, and under the automatic style it stays on only if RouteAutomatic already set it. The
	/// routing mode depends on searchPositions.
	/// </summary>
	protected virtual void ConfigureStyle(Ez router) {

		if (customEdgeRouter) {

			return;
		}

		if (router is so) {

			so orthogonalRouter = (so) router;

			orthogonalRouter.Y = 4.0D;

			orthogonalRouter.u = edgeStyle == OctilinearStyle || (edgeStyle == AutomaticStyle && orthogonalRouter.u);

			sx routingSettings = orthogonalRouter.l;

			routingSettings.H = 5.0D;

			Nz mode;

			if (searchPositions) {

				mode = Nz.J;

			} else {

				mode = Nz.U;
			}

			routingSettings.i = mode;
		}
	}

	private YC GetBounds(tx graph, tt nodes) {

		return Ns.z(graph, nodes.GetCursor());
	}

	/// <summary>
	/// For each node where hierarchy.CT holds, adds edges from hierarchy.Cy, hierarchy.Ch and the
	/// node's own adjacency, keeping only edges whose L is set.
	/// </summary>
	private void CollectGroupEdges(tx graph, EV edges) {

		tE nodes = graph.xh();

		while (nodes.I) {

			tK node = nodes.J;

			if (hierarchy.CT(node)) {

				tY ownEdges = hierarchy.Cy(node).GetCursor();

				while (ownEdges.I) {

					Yz edge = ownEdges.C;

					if (edge.L != null) {

						edges.kn(edge);
					}

					ownEdges.X();
				}

				tY innerEdges = hierarchy.Ch(node).GetCursor();

				while (innerEdges.I) {

					Yz edge = innerEdges.C;

					if (edge.L != null) {

						edges.kn(edge);
					}

					innerEdges.X();
				}

				tY adjacentEdges = node.SB();

				while (adjacentEdges.I) {

					Yz edge = adjacentEdges.C;

					if (edge.L != null) {

						edges.kn(edge);
					}

					adjacentEdges.X();
				}
			}

			nodes.X();
		}
	}

	/// <summary>
	/// Shifts the whole graph so that referenceNode returns to the recorded location. Example:
	/// recorded (10,20), now at (40,25) gives a shift of (-30,-5). Nothing moves when either value
	/// is null.
	/// </summary>
	private void RestoreReferenceLocation(tx graph, YN location) {

		if (referenceNode != null && location != null) {

			YN current = graph.z(referenceNode);

			if (current.V != location.V || current.S != location.S) {

				double dx = -(current.V - location.V);

				double dy = -(current.S - location.S);

				Ns.l(graph, graph.xh(), dx, dy);
			}
		}
	}

	/// <summary>
	/// Straight-line router. It applies Ns.t to every edge accepted by the provider under StyleKey,
	/// or to every edge when no provider is registered. StyleKey rejects null with an
	/// ArgumentException.
	/// </summary>
	public class DefaultStyle : Ez {

		internal Object key = KL.d;

		public virtual Object StyleKey {
			get {
				return key;
			}
			set {
				if (value == null) {
					throw new System.ArgumentException("null");
				}

				key = value;
			}
		}

		public virtual bool IsApplicable(tx graph) {
			return true;
		}

		public virtual void Apply(tx graph) {

			Yo selected = graph.QA(StyleKey);

			tY cursor = graph.xP();

			while (cursor.I) {

				Yz edge = cursor.C;

				if (selected == null || selected.w(edge)) {

					Ns.t(graph, edge);
				}

				cursor.X();
			}
		}
	}

	/// <summary>
	/// Holds two data providers side by side.
	/// </summary>
	private sealed class NodeDataPair : Et {

		private readonly Yo first;

		private readonly Yo second;

		public NodeDataPair(Yo first, Yo second) {

			this.first = first;

			this.second = second;
		}
	}

	/// <summary>
	/// Wraps core in the base class and forwards kv to the layouter passed first, not to core.
	/// </summary>
	private sealed class LayoutDelegate : Kq {

		private readonly PartialLayouter layouter;

		public LayoutDelegate(PartialLayouter layouter, PartialLayouter core) : base((Ez) core) {

			this.layouter = layouter;
		}

		protected internal override void kv(tx graph) {

			layouter.DoLayout(graph);
		}

	}

	/// <summary>
	/// Value key of two objects; owner takes no part in equality or hashing. Nulls compare equal
	/// only to nulls. The hash is 31 times the first hash plus the second, so hashes 2 and 3 give
	/// 65, and equal keys always hash alike.
	/// </summary>
	private sealed class PairKey {

		private readonly Object first;

		private readonly Object second;

		private readonly PartialLayouter owner;

		internal PairKey(PartialLayouter owner, Object first, Object second) {

			this.owner = owner;
			this.first = first;
			this.second = second;
		}

		public override bool Equals(Object other) {

			if (this == other) {

				return true;
			}

			if (other == null || GetType() != other.GetType()) {

				return false;
			}

			PartialLayouter.PairKey key = (PartialLayouter.PairKey) other;

			bool secondDiffers = second != null ? !second.Equals(key.second) : key.second != null;
			if (secondDiffers) {
				return false;
			}

			bool firstDiffers = first != null ? !first.Equals(key.first) : key.first != null;
			if (firstDiffers) {
				return false;
			}

			return true;
		}

		public override int GetHashCode() {

			int hash = first != null ? first.GetHashCode()
					: 0;

			hash = 31 * hash + (second != null ? second.GetHashCode() : 0);

			return hash;
		}
	}

/// <summary>
/// Accepts what the wrapped filter accepts, except the nodes listed by hierarchy.CC for the given
/// group, which are collected once at construction.
/// </summary>
internal sealed class ComponentFilter : Et {

		private tN excluded = ER.m();

		private Yo filter;

		private readonly PartialLayouter owner;

		internal ComponentFilter(PartialLayouter owner, tK group, Yo filter) {

			this.owner = owner;
			this.filter = filter;

			tE cursor = owner.hierarchy.CC(group).GetCursor();

			while (cursor.I) {

				tK node = cursor.J;

				excluded.w(node, true);

				cursor.X();
			}
		}

		public override bool w(Object item) {

			return filter.w(item) && !excluded.w(item);
		}
	}

	/// <summary>
	/// Accepts marked nodes for which hierarchy.CT does not hold.
	/// </summary>
	private sealed class NonConstrainedFilter : Et {

		private readonly tN marked;

		private readonly PartialLayouter owner;

		public NonConstrainedFilter(PartialLayouter owner, tN marked) {

			this.owner = owner;
			this.marked = marked;
		}

		public override bool w(Object item) {

			return marked.w(item) && !owner.hierarchy.CT((tK) item);
		}
	}

/// <summary>
/// Sorts constraint nodes by a topological numbering that dG.Y fills, indexed by node.P. The
/// constructor rejects cyclic graphs before numbering.
/// </summary>
internal sealed class TopologicalComparer : System.Collections.IComparer {

		internal int[] Order;

		internal TopologicalComparer(zaldaNia.jalsaTro.Algorithms.Graph graph) {

			if (ws.q(graph)) {

				throw new System.Exception("Found cycle in constraint graph!");
			}

			Order = new int[graph.l];

			dG.Y(graph, Order);
		}

		public int Compare(System.Object first, System.Object second) {

			tK firstNode = (tK) first;

			tK secondNode = (tK) second;

			return YM.v(Order[firstNode.P], Order[secondNode.P]);

		}
	}

/// <summary>
/// Priority queue over component heads, gated by the constraint graph. Q holds the waiting heads,
/// priorities their values, and F the constraint nodes in topological order, sorted once at
/// construction. Only heads whose constraint node has k equal to 0 may be chosen.
/// </summary>
internal sealed class NodePriorityQueue : dV {

		private tx graph;

		private zaldaNia.jalsaTro.Algorithms.Graph constraintGraph;

		private tN priorities;

		private tN nodeMap;

		internal NodePriorityQueue(tx graph, zaldaNia.jalsaTro.Algorithms.Graph constraintGraph, tN nodeMap, tt constraintNodes) {

			this.graph = graph;
			this.constraintGraph = constraintGraph;
			this.nodeMap = nodeMap;
			Q = new tt();

			priorities = ER.m();

			F = constraintNodes;

			constraintNodes.Gv(new PartialLayouter.TopologicalComparer(constraintGraph));
		}

		public bool Empty {
			get {
				return Q.W;
			}
		}

		public bool Contains(tK node) {

			return Q.Contains(node);
		}

		public void Enqueue(tK node, int priority) {

			Q.Add(node);

			priorities.K(node, priority);
		}

		/// <summary>
		/// First hands every sorted constraint node whose k is 0 to constraintGraph.l and drops it
		/// from F. Then, among eligible heads, it returns the lowest priority, breaking ties by the
		/// larger CJ times Cw product. An empty queue returns null; a non-empty queue with no
		/// eligible head throws.
		/// </summary>
		public tK Min {
			get {

				if (Empty) {

					return null;
				}

				tE constraintCursor = F.GetCursor();

				while (constraintCursor.I) {

					tK constraintNode = constraintCursor.J;

					if (constraintNode.k == 0) {

						F.RemoveAt(constraintCursor);

						constraintGraph.l(constraintNode);
					}

					constraintCursor.X();
				}

				int bestPriority = int.MaxValue;

				tK best = null;

				double bestArea = 0.0D;

				tE cursor = Q.GetCursor();

				while (cursor.I) {

					tK node = cursor.J;

					double area = graph.CJ(node) * graph.Cw(node);

					int priority = GetPriority(node);

					tK constraintNode = (tK) nodeMap.g(node);

					if (constraintNode == null || constraintNode.k == 0) {

						if (bestPriority > priority || bestPriority == priority && area > bestArea) {

							best = node;

							bestPriority = priority;

							bestArea = area;
						}
					}

					cursor.X();
				}

				if (best == null) {

					throw new System.Exception(
							"Found no valid element!");
				}

				return best;
			}
		}

		/// <summary>
		/// Passes the chosen head's constraint node to constraintGraph.l as well, so the k values
		/// that Min tests can change between calls.
		/// </summary>
		public tK Dequeue() {

			tK node = Min;

			Q.Remove(node);

			tK constraintNode = (tK) nodeMap.g(node);

			constraintGraph.l(constraintNode);

			return node;
		}

		public void SetPriority(tK node, int priority) {

			priorities.K(node, priority);
		}

		public void Clear() {

			Q.Clear();

			priorities = ER.m();
		}

		public int GetPriority(tK node) {

			return priorities.K(node);
		}

		public void Reset() {

			Clear();
		}
	}

	/// <summary>
	/// Holds the partial-node and partial-edge providers that RouteAutomatic passes as the filter
	/// for Ns.r and IsMostlyOctilinear.
	/// </summary>
	private sealed class PairFilter : Et {

		private readonly Yo first;

		private readonly Yo second;

		public PairFilter(Yo first, Yo second) {

			this.first = first;

			this.second = second;
		}
	}
}
}
