/*
 * Reworks the edge routes and edge labels of a graph after an EdgeRouter run, keeping most
 * existing routes. A GenericLabeling pass first places the labels of edges that are not kept on
 * their current routes. Nodes, node labels, edge segments and edge label boxes then go into one
 * obstacle list, and pairwise intersections sort the edges into ones that must be rerouted and
 * label conflicts between edges. A greedy independent set on a conflict graph picks more edges to
 * keep. An inner router copy reroutes the rest, and a second routing and labeling pass follows
 * only if some labeled edge's route cost rose too much. One shared keptEdges set drives both data
 * providers the passes read, so its contents at each ApplyLayout call decide what gets touched.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Labeling;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Holds only static members; the private constructor prevents instances.
/// </summary>
internal class EdgeLabelSync
{
	/// <summary>
	/// Key of an optional data provider; MarkRemainingEdges writes true for each edge not left in
	/// the bad set, but only if the registered provider is also an IDataAcceptor.
	/// </summary>
	private static readonly object ILS_TEST_DP_KEY = "IntegratedLabelingPostprocessing.YTF_TEST_DPKEY";
	/// <summary>
	/// Key under which AffectedLabelProvider is registered for the whole run, so GenericLabeling
	/// only places labels of edges outside keptEdges.
	/// </summary>
	private static readonly object CALLS_LABELING_KEY = "IntegratedLabelingPostprocessing.LABELING_KEY";
	private EdgeLabelSync()
	{
	}

	/// <summary>
	/// A post-processor that improves the edge label placement of the layout
	/// result provided by the <see cref="EdgeRouter" />, while
	/// retaining most edge routes.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The post-processor will change some of the routes provided by the
	/// <see cref="EdgeRouter" /> to improve the placement of the edge
	/// labels. The post-processor will check if the competing routes
	/// are colliding with the edge labels and will re-route the edges with
	/// penalty settings that take these labels into account.
	/// </para>
	/// </remarks>
	/// <seealso cref="EdgeRouter" />
	/// <seealso cref="EdgeRouter.BusDescriptorDpKey" />
	/// <seealso cref="EdgeRouter.IntegratedEdgeLabeling" />
	internal static void RouteEdgesWithLabels(LayoutGraph graph, EdgeRouter router)
	{
		// Checked after the first labeling pass and after the inner routing; a positive result
		// skips the remaining stages or the quality check.
		var abortHandler = AbortHandler.GetFromGraph(graph);

		//
		//create a router instance and clone settings of passed router
		//
		var innerRouter = CreateRouterCopy(router);
		// The copy only reroutes edges that the provider registered later under its
		// AffectedEdgesDpKey marks true, which are the edges outside keptEdges.
		innerRouter.Scope = Scope.RouteAffectedEdges;

		//
		//find edges that we cannot touch
		//
		HashSet fixedEdges = CollectFixedEdges(graph, router);

		//
		// the edges whose routes are kept
		//
		var keptEdges = new HashSet(fixedEdges);

		// The provider reads keptEdges live rather than a snapshot, so edges added to or removed
		// from the set later change which labels both GenericLabeling passes may move.
		graph.AddDataProvider(CALLS_LABELING_KEY, new AffectedLabelProvider(graph, keptEdges));

		//first use abstract labeling on existing routes to find placement if possible
		var genericLabeling = new GenericLabeling();
		// Configured to place only edge labels in preferred positions, without moving anything to
		// reduce overlaps. Its time budget is the router's remaining time, clamped to at least 0.
		genericLabeling.AffectedLabelsDpKey = CALLS_LABELING_KEY;
		genericLabeling.OptimizationStrategy = OptimizationStrategy.PreferredPlacement;
		genericLabeling.ReduceLabelOverlaps = false;
		genericLabeling.RemoveEdgeOverlaps = false;
		genericLabeling.RemoveNodeOverlaps = false;
		genericLabeling.PlaceNodeLabels = false;
		genericLabeling.PlaceEdgeLabels = true;
		genericLabeling.MaximumDuration =
			Math.Max(0, router.GetTimeLeft());
		genericLabeling.Deterministic = true;
		genericLabeling.ApplyLayout(graph);


		// The collision analysis runs only if time remains and no abort was requested; otherwise
		// only the provider cleanup at the end happens.
		if (!(router.GetTimeLeft() <= 0 || abortHandler.Check()))
		{
			/*
            * Now get a list of nodes and edges we wish to examine for collisions 
            */
			var obstacles = new YList();

			//add the nodes to the list
			var groupingSupport =
				new GroupingSupport(graph);
			// Group nodes are left out as obstacles, but their labels are still added when the
			// inner router considers node labels.
			INodeCursor nc = graph.GetNodeCursor();
			while (nc.Ok)
			{
				Node node = nc.Node;

				//if group node ignore it as is part of routing friendly bb so not harmfull
				//but preventing penalty for label placement annoying anyway
				if (!groupingSupport.IsGroupNode(node))
					obstacles.Add(
						new RoutingObstacle(graph.GetBoundingBox(node), node,
							null));
				// Each node label becomes an obstacle that keeps its oriented box, taken from the
				// label model placement, so later overlap tests can use the rotated shape and not
				// just its bounding box.
				if (innerRouter.ConsiderNodeLabels)
				{
					INodeLabelLayout[] nodeLabelLayout = graph.GetNodeLabelLayout
						(node);
					if (nodeLabelLayout != null)
					{
						var nodeLayout = graph.GetNodeLayout(node);
						for (var i = 0; i < nodeLabelLayout.Length; i++)
						{
							var orientedRect =
								GetNodeLabelBox(nodeLabelLayout[i], nodeLayout);
							obstacles.Add(
								new RoutingObstacle(orientedRect.BoundingBox, node,
									orientedRect));
						}
					}
				}
				nc.Next();
			}

			// Must run before the edge obstacles are built, so that bus edges, direct group
			// content edges and edges with cheap label crossings are flagged fixed in their
			// obstacles.
			keptEdges.AddAll(CollectExcludedEdges(graph, groupingSupport, innerRouter));

			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				var edge = ec.Edge;
				// The same fixed flag is given to each segment and label box of the edge; fixed
				// label boxes never cause rerouting, and fixed obstacles get conflict priority 0.
				var flag = keptEdges.Contains(edge);

				//add the edges to the list
				ILineSegmentCursor pc =
					graph.GetPath(edge).LineSegments();
				while (pc.Ok)
				{
					var segment = pc.LineSegment;
					// A segment obstacle has no oriented box, which is what makes RoutingObstacle
					// classify it as an edge segment.
					obstacles.Add(new RoutingObstacle(segment, edge, flag, null));
					pc.Next();
				}

				IEdgeLabelLayout[] edgeLabelLayout = graph.GetEdgeLabelLayout
					(edge);
				if (edgeLabelLayout != null)
				{
					var edgeLayout = graph.GetEdgeLayout(edge);
					var sourceLayout = graph.GetNodeLayout(edge.Source);
					var targetLayout = graph.GetNodeLayout(edge.Target);
					for (var i = 0; i < edgeLabelLayout.Length; i++)
					{
						// The label box is computed from the edge and both end node layouts, not
						// from the stored label position alone.
						var element =
							EdgeLabelBounds.CalculateLabelBox(edgeLabelLayout[i], edgeLayout, sourceLayout,
								targetLayout);
						obstacles.Add(
							new RoutingObstacle(element.BoundingBox, edge, flag, element));
					}
				}

				ec.Next();
			}

			// Disposed only after CollectExcludedEdges, its last user, has finished.
			groupingSupport.Dispose();

			//
			// now go ahead and find possible conflicting edges
			//
			var collector = new IntersectionCollector(graph);
			// The collector fills two outputs: edges whose labels hit their own labels, nodes or
			// node labels, and conflicts between label boxes of different edges.
			IntersectionAlgorithm.Intersect(obstacles, collector);

			//
			// now search all non-marked edges for edge label crossings
			//
			EdgeList conflictedEdges = collector.GetEdgesToRoute();

			// Also queues each non-kept labeled edge whose label crossing penalty is more than ten
			// times its bend penalty. With bend penalty 1, a crossing penalty of 15 queues the
			// edge, while 10 does not. Such edges may then appear twice in the list.
			IEdgeCursor ec2 = graph.GetEdgeCursor();
			while (ec2.Ok)
			{
				var edge = ec2.Edge;
				if (!keptEdges.Contains(edge))
				{
					//test whether it has an edge label layout - otherwise no need to
					//penalize it from moving
					if (HasEdgeLabels(edge, graph))
					{
						PenaltySettings penaltySettings =
							innerRouter.GetEdgeLayoutDescriptor(
								edge).PenaltySettings;
						// Edges excluded earlier already have crossing penalty at most the bend
						// penalty, so only edges still outside keptEdges can reach this test.
						if (penaltySettings.EdgeLabelCrossingPenalty >
							10 * penaltySettings.BendPenalty)
						{
							conflictedEdges.Add(edge);
						}
					}
				}
				ec2.Next();
			}

			// nodeMap links conflict graph nodes back to layout edges, and nodeMap2 receives the
			// highest conflict priority per node; both are filled inside BuildConflictGraph.
			var conflicts = collector.GetConflicts();

			//
			// get the set of edges that can keep their routes
			//
			INodeMap nodeMap = Maps.CreateHashedNodeMap();
			INodeMap nodeMap2 = Maps.CreateHashedNodeMap();
			IObjectSet independentEdges =
				SelectIndependentEdges(
					BuildConflictGraph(
						conflicts,
						conflictedEdges,
						nodeMap,
						graph,
						nodeMap2), nodeMap, nodeMap2);

			// Edges without any conflict are isolated nodes in the conflict graph and are always
			// selected, so every edge that is not queued for rerouting and has no conflict is kept
			// here.
			keptEdges.AddAll(independentEdges);

			//now try to recover as many edges as there are conflicts by checking
			//each edge whether it has a little more than normal crossing price
			//coming from edge label or real edge crossings
			if (keptEdges.Count < graph.EdgeCount)
			{
				//
				//collecting the costs of the current routes
				//
				var regularLayoutEdges = Maps.CreateHashedEdgeMap();

				//collecting bbox information for the cost normalization
				var bbox = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor());
				// The width plus height of the node bounding box scales edge length in
				// CalculateRouteCost, so the length term does not depend on the drawing's size.
				double saveWidth = bbox.Width + bbox.Height;

				var justRegularEdges = new EdgeList();

				// Holds the endpoints of every edge that will be rerouted; unlabeled edges at
				// these nodes are released too, as the following loop describes.
				var liveNodes = new HashSet();

				IEdgeCursor ec3 = graph.GetEdgeCursor();
				while (ec3.Ok)
				{
					var edge3 = ec3.Edge;
					if (!keptEdges.Contains(edge3))
					{
						justRegularEdges.Add(edge3);
						regularLayoutEdges.SetDouble(
							edge3, CalculateRouteCost(edge3, graph, innerRouter, saveWidth));
						liveNodes.TryAdd(edge3.Source);
						liveNodes.TryAdd(edge3.Target);
					}
					ec3.Next();
				}

				//now try to include regular edges by penalizing crossings as above
				//by looking at nodes (it is NOT enough to look at edges incident
				//to conflict edges!!!) from previous loop
				INodeCursor nc2 = graph.GetNodeCursor();
				while (nc2.Ok)
				{
					Node node = nc2.Node;
					// Unlabeled kept edges that are not fixed and touch a live node are removed
					// from keptEdges, so the inner router may move them to make room; their
					// current cost is recorded as a baseline too.
					if (liveNodes.Contains(node))
					{
						IEdgeCursor ec4 = node.GetEdgeCursor();
						while (ec4.Ok)
						{
							Edge edge4 = ec4.Edge;
							if (!HasEdgeLabels(edge4, graph) &&
							    keptEdges.Contains(edge4) &&
							    !fixedEdges.Contains(edge4))
							{
								keptEdges.Remove(edge4);
								justRegularEdges.Add(edge4);
								regularLayoutEdges.SetDouble(
									edge4,
									CalculateRouteCost(edge4, graph, innerRouter,
										saveWidth));
							}
							ec4.Next();
						}
					}
					nc2.Next();
				}

				// UnselectedEdgeProvider returns true for every edge outside keptEdges, so with
				// the RouteAffectedEdges scope the inner router routes exactly justRegularEdges.
				object tempKey = "internalRouter#selectedEdges";
				graph.AddDataProvider(tempKey,
					new UnselectedEdgeProvider(keptEdges));

				innerRouter.applyLabelStage = true;
				innerRouter.AffectedEdgesDpKey = tempKey;
				innerRouter.ApplyLayout(graph);

				// If time is up or an abort was requested, badEdges is the keptEdges instance
				// itself; otherwise it is a separate copy that can collect worse edges without
				// keeping them.
				var tleft = router.GetTimeLeft();

				//collecting bad edges...
				IObjectSet badEdges = tleft <= 0 || abortHandler.Check()
					? keptEdges
					: new HashSet(keptEdges);

				// Without time left, no edge is checked and justRegularEdges stay outside
				// keptEdges.
				if (tleft > 0)
				{
					var gotWorse = false;

					IEdgeCursor ec5 = justRegularEdges.Edges();
					while (ec5.Ok)
					{
						Edge edge5 = ec5.Edge;
						IEdgeLabelLayout[] edgeLabelLayout =
							graph.GetEdgeLabelLayout(edge5);
						if (edgeLabelLayout != null && edgeLabelLayout.Length != 0)
						{
							var penaltySettings =
								innerRouter.GetEdgeLayoutDescriptor(edge5).
									PenaltySettings;
							// An edge counts as worse if its new cost exceeds the baseline by more
							// than its label crossing penalty. With baseline 3, new cost 9 and
							// penalty 5, the rise of 6 marks it bad. Unlabeled edges are always
							// accepted.
							if (CalculateRouteCost(edge5, graph, innerRouter, saveWidth) -
							    regularLayoutEdges.GetDouble(edge5) >
							    penaltySettings.EdgeLabelCrossingPenalty)
							{
								gotWorse = true;
								badEdges.TryAdd(edge5);
							}
							else
							{
								keptEdges.TryAdd(edge5);
							}
						}
						else
						{
							keptEdges.TryAdd(edge5);
						}
						ec5.Next();
					}

					//only if worse edges
					if (gotWorse)
					{
						// After the loop, only the worse edges are still outside keptEdges, so
						// this second routing and the balanced labeling pass both touch only those
						// edges, now routed around labels without integrated labeling.
						innerRouter.IntegratedEdgeLabeling = false;
						innerRouter.ConsiderEdgeLabels = true;
						innerRouter.MaximumDuration = tleft;

						innerRouter.ApplyLayout(graph);
						genericLabeling.OptimizationStrategy =
							OptimizationStrategy.Balanced;
						genericLabeling.MaximumDuration =
							Math.Max(0, router.GetTimeLeft());
						genericLabeling.ApplyLayout(graph);
					}
				}
				// The temporary provider is removed before the marking step.
				graph.RemoveDataProvider(tempKey);

				//mark all other edges
				MarkRemainingEdges(graph, badEdges);
			}
		}
		// The labeling provider is removed on every path, including early termination.
		graph.RemoveDataProvider(CALLS_LABELING_KEY);
	}

	/*
     * whether edge needs to consider its label layout placement
     */
	private static bool HasEdgeLabels(Edge edge, LayoutGraph graph)
	{
		// Null and an empty array both mean the edge has no labels to consider.
		var labelLayouts = graph.GetEdgeLabelLayout(edge);
		return labelLayouts != null && labelLayouts.Length != 0;
	}

	/*
     * calculates the cost of the route of edge
     */
	private static double CalculateRouteCost(Edge edge, LayoutGraph graph,
		EdgeRouter router, double normalization)
	{
		// Cost is bend penalty times estimated bends plus edge length penalty times length over
		// the normalization. With bend penalty 1, length penalty 2, two estimated bends, length
		// 200 and normalization 400, the cost is 2 + 1 = 3.
		var penalties = router.GetEdgeLayoutDescriptor(edge).PenaltySettings;
		YPointPath path = graph.GetPath(edge);
		var length = path.CalculateLength();
		return (penalties.BendPenalty * EstimateBendCount(path)) +
		       (penalties.EdgeLengthPenalty * length / normalization);
	}

	/// <summary>
	/// Counts axis-parallel segments and subtracts one, so a path of three horizontal or vertical
	/// segments gives 2. Other segments add nothing, and a path with none gives -1.
	/// </summary>
	private static int EstimateBendCount(YPointPath path)
	{
		int count = 0;
		ILineSegmentCursor cursor = path.LineSegments();
		while (cursor.Ok)
		{
			LineSegment lineSegment = cursor.LineSegment;
			if (lineSegment.IsVertical || lineSegment.IsHorizontal)
				count++;
			cursor.Next();
		}
		return count - 1;
	}

	/// <summary>
	/// Under RouteAffectedEdges, an edge is fixed unless the affected-edges provider marks it true;
	/// a missing provider fixes every edge. Under RouteEdgesAtAffectedNodes, it is fixed unless an
	/// endpoint is marked. Any other scope fixes nothing.
	/// </summary>
	private static HashSet CollectFixedEdges(LayoutGraph graph,
		EdgeRouter router)
	{
		var fixedEdges = new HashSet();
		var dataProvider = graph.GetDataProvider(router.AffectedEdgesDpKey);
		if (router.Scope == Scope.RouteAffectedEdges)
		{
			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge edge = ec.Edge;
				if (dataProvider == null || !dataProvider.GetBool(edge))
					fixedEdges.TryAdd(edge);
				ec.Next();
			}
		}
		else if (router.Scope == Scope.RouteEdgesAtAffectedNodes)
		{
			var dataProvider2 =
				graph.GetDataProvider(router.AffectedNodesDpKey);
			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				var edge = ec.Edge;
				if (dataProvider2 == null ||
				    (!dataProvider2.GetBool(edge.Source) && !dataProvider2.GetBool(edge.Target)))
					fixedEdges.TryAdd(edge);
				ec.Next();
			}
		}
		return fixedEdges;
	}

	private static bool HasBusDescriptor(Edge edge, IDataProvider busDescriptors)
	{
		// An edge belongs to a bus only if the bus descriptor provider exists and returns a
		// non-null value for it.
		return busDescriptors != null && busDescriptors.Get(edge) != null;
	}

	private static IObjectSet CollectExcludedEdges(
		LayoutGraph graph, GroupingSupport groupingSupport, EdgeRouter router)
	{
		// An edge is excluded if it has a bus descriptor, if it is a direct group content edge
		// routed that way by its descriptor, or if its label crossing penalty does not exceed its
		// bend penalty, since rerouting it around labels would gain little.
		var busDescriptors = graph.GetDataProvider(EdgeRouter.BusDescriptorDpKey);
		IObjectSet excludedEdges = new HashSet();
		IEdgeCursor ec = graph.GetEdgeCursor();
		while (ec.Ok)
		{
			var edge = ec.Edge;
			var edgeLayoutDescriptor =
				router.GetEdgeLayoutDescriptor(edge);

			if (HasBusDescriptor(edge, busDescriptors) ||
			    (edgeLayoutDescriptor.DirectGroupContentEdgeRouting &&
			     IsDirectGroupContentEdge(edge, groupingSupport)))
			{
				excludedEdges.TryAdd(edge);
			}
			else
			{
				var penaltySettings = edgeLayoutDescriptor.PenaltySettings;
				if (penaltySettings.EdgeLabelCrossingPenalty <=
				    penaltySettings.BendPenalty)
				{
					excludedEdges.TryAdd(edge);
				}
			}
			ec.Next();
		}
		return excludedEdges;
	}

	private static EdgeRouter CreateRouterCopy(EdgeRouter router)
	{
		// The copy takes the source router's settings and affected keys, plus a time limit equal
		// to the source's remaining time, clamped to at least 0.
		var routerCopy = new EdgeRouter(null)
		{
			ConsiderEdgeLabels = router.ConsiderEdgeLabels,
			IntegratedEdgeLabeling = router.IntegratedEdgeLabeling,
			PolylineRouting = router.PolylineRouting,
			ConsiderNodeLabels = router.ConsiderNodeLabels,
			EdgeComparer = router.EdgeComparer,
			Grid = router.Grid,
			IgnoreInnerNodeLabels = router.IgnoreInnerNodeLabels,
			Rerouting = router.Rerouting,
			MaximumPolylineSegmentRatio = router.MaximumPolylineSegmentRatio,
			PreferredPolylineSegmentLength = router.PreferredPolylineSegmentLength,
			MinimumNodeToEdgeDistance = router.MinimumNodeToEdgeDistance,
			AffectedEdgesDpKey = router.AffectedEdgesDpKey,
			AffectedNodesDpKey = router.AffectedNodesDpKey,
			MaximumDuration = Math.Max(0, router.GetTimeLeft())
		};

		// Only the default descriptor is carried over; per-edge descriptors are not copied here.
		CopyEdgeLayoutDescriptor(routerCopy, router.DefaultEdgeLayoutDescriptor);

		return routerCopy;
	}

	private static void CopyEdgeLayoutDescriptor(EdgeRouter router,
		EdgeLayoutDescriptor source)
	{
		// Writes into the copy's default descriptor field by field; the penalty settings come from
		// CreateCopy on the source's settings.
		var defaultEdgeLayoutDescriptor = router.DefaultEdgeLayoutDescriptor;
		defaultEdgeLayoutDescriptor.MinimumFirstSegmentLength =
			source.MinimumFirstSegmentLength;
		defaultEdgeLayoutDescriptor.MinimumLastSegmentLength =
			source.MinimumLastSegmentLength;
		defaultEdgeLayoutDescriptor.MinimumEdgeToEdgeDistance =
			source.MinimumEdgeToEdgeDistance;
		defaultEdgeLayoutDescriptor.MinimumNodeCornerDistance =
			source.MinimumNodeCornerDistance;
		defaultEdgeLayoutDescriptor.MonotonicPathRestriction =
			source.MonotonicPathRestriction;
		defaultEdgeLayoutDescriptor.PenaltySettings =
			source.PenaltySettings.CreateCopy();
		defaultEdgeLayoutDescriptor.DirectGroupContentEdgeRouting =
			source.DirectGroupContentEdgeRouting;
		// A new list is built from the intermediate routing points, and null stays null.
		var routingPoints = source.IntermediateRoutingPoints;
		defaultEdgeLayoutDescriptor.IntermediateRoutingPoints =
			routingPoints != null ? new ObjectArrayList(routingPoints) : null;
	}

	private static YOrientedRectangle GetNodeLabelBox(INodeLabelLayout labelLayout,
		INodeLayout nodeLayout)
	{
		// Places a box of the label's current size using the label model and model parameter
		// relative to the node layout.
		var size = labelLayout.OrientedBox.Size;
		return labelLayout.LabelModel.GetLabelPlacement(size,
			nodeLayout, labelLayout.ModelParameter);
	}

	/*
     * Returns the original edges of the nodes of the conflict graph that were
     * selected as independent set.
     */
	private static IObjectSet SelectIndependentEdges(Graph conflictGraph,
		IDataProvider originalEdges, IDataProvider priorities)
	{
		// Maps each node chosen by FindIndependentNodes back to its layout edge through
		// originalEdges.
		IObjectSet selected = new HashSet();
		INodeCursor nc = FindIndependentNodes(conflictGraph, priorities).Nodes();
		while (nc.Ok)
		{
			selected.TryAdd(originalEdges.Get(nc.Node));
			nc.Next();
		}
		return selected;
	}

	/*
     * Greedily selects nodes by their degree plus the data provider value;
     * the neighbors of a selected node are excluded from the selection.
     */
	private static NodeList FindIndependentNodes(Graph graph,
		IDataProvider priorities)
	{
		// Each node starts with key degree plus conflict priority. After a pop, every unhandled
		// node two steps away gets its key lowered by one, and the popped node's direct neighbors
		// are removed and marked handled. No neighbor of a selected node can be selected later, so
		// the result is an independent set.
		var nodeList = new NodeList();
		var queue = new NodeIndexedQueue(graph);
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			queue.Assign(node, node.Degree + priorities.GetInt(node));
			nc.Next();
		}
		// An index map is used because all nodes belong to this one freshly built graph.
		INodeMap handled = Maps.CreateIndexNodeMap(new bool[graph.NodeCount]);
		while (!queue.IsReady())
		{
			Node selected = queue.Pop();
			nodeList.Add(selected);
			handled.SetBool(selected, true);
			INodeCursor nc2 = selected.GetNeighborCursor();
			while (nc2.Ok)
			{
				Node node2 = nc2.Node;
				if (!handled.GetBool(node2))
				{
					//adapt the neighbors of neighbors
					INodeCursor nc3 = node2.GetNeighborCursor();
					while (nc3.Ok)
					{
						Node node3 = nc3.Node;
						if (!handled.GetBool(node3))
						{
							// IndexOf is read as the node's current key, and Push stores it
							// lowered by one.
							var oldDegree = queue.IndexOf(node3);
							queue.Push(node3, oldDegree - 1);
						}
						nc3.Next();
					}
				}
				nc2.Next();
			}
			// This runs after the key updates above, so neighbors are removed only once the
			// second-level nodes have been adjusted through them.
			INodeCursor nc4 = selected.GetNeighborCursor();
			while (nc4.Ok)
			{
				Node node4 = nc4.Node;
				if (!handled.GetBool(node4))
				{
					queue.Remove(node4);
					handled.SetBool(node4, true);
				}
				nc4.Next();
			}
		}
		return nodeList;
	}

	private static Graph BuildConflictGraph(IList<object> conflicts, EdgeList edgesToRoute,
		INodeMap originalEdges, LayoutGraph layoutGraph, INodeMap priorities)
	{
		// Creates one conflict node per layout edge, including kept ones, and records the edge for
		// each node in originalEdges.
		var edgeMap = Maps.CreateHashedEdgeMap();
		var graph = new Graph();
		IEdgeCursor ec = layoutGraph.GetEdgeCursor();
		while (ec.Ok)
		{
			var edge = ec.Edge;
			var node = graph.CreateNode();
			edgeMap.Set(edge, node);
			originalEdges.Set(node, edge);
			ec.Next();
		}

		IToggleable iterator = CollectionExtensions.AsIterator<object>(conflicts);
		while (iterator.IsEnabled())
		{
			var conflict = (EdgePairConflict)iterator.GetValue();
			var node2 = (Node)edgeMap.Get(conflict.FirstOwner());
			// Each node keeps the largest priority among its conflicts. A label conflict with a
			// segment gives the segment's side 10000, another label 100 and a fixed obstacle 0.
			var priority = conflict.FirstPriority();
			if (priority > priorities.GetInt(node2))
			{
				priorities.SetInt(node2, priority);
			}
			var node3 = (Node)edgeMap.Get(conflict.SecondOwner());
			var priority2 = conflict.SecondPriority();
			if (priority2 > priorities.GetInt(node3))
			{
				priorities.SetInt(node3, priority2);
			}
			// At most one conflict edge is created between two nodes, however many of their
			// obstacles intersect.
			if (node2.GetEdge(node3) == null)
			{
				graph.CreateEdge(node2, node3);
			}
		}
		// Edges already queued for rerouting are removed from the conflict graph, so they can
		// never be chosen as kept. Clearing their map entry makes a repeated entry in the list a
		// no-op.
		IEdgeCursor ec2 = edgesToRoute.Edges();
		while (ec2.Ok)
		{
			var edge2 = ec2.Edge;
			var node4 = (Node)edgeMap.Get(edge2);
			if (node4 != null)
			{
				graph.RemoveNode(node4);
				edgeMap.Set(edge2, null);
			}
			ec2.Next();
		}
		return graph;
	}

	/// <summary>
	/// Returns true, if one endpoint of the given edge is a groupnode and the other
	/// node is contained in the group of this node.
	/// </summary>
	private static bool IsDirectGroupContentEdge(Edge edge, GroupingSupport groupingSupport)
	{
		// Only the group side of the edge is tested as ancestor, once with the source as group and
		// once with the target.
		var source = edge.Source;
		var target = edge.Target;

		if (groupingSupport.IsGroupNode(source))
		{
			if (IsDescendantOf(target, source, groupingSupport)) return true;
		}
		return groupingSupport.IsGroupNode(target) &&
		       IsDescendantOf(source, target, groupingSupport);
	}

	private static bool IsDescendantOf(Node node, Node ancestor, GroupingSupport groupingSupport)
	{
		// The walk starts at the node itself, so a node counts as its own descendant.
		for (var current = node; current != null; current = groupingSupport.GetParent(current))
		{
			if (current == ancestor) return true;
		}
		return false;
	}

	private static void MarkRemainingEdges(LayoutGraph graph,
		IObjectSet excludedEdges)
	{
		// Without an IDataAcceptor under this key, the method writes nothing.
		var dataProvider = graph.GetDataProvider(ILS_TEST_DP_KEY);
		if (dataProvider is IDataAcceptor)
		{
			var acceptor = (IDataAcceptor)dataProvider;
			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge edge = ec.Edge;
				if (!excludedEdges.Contains(edge))
				{
					acceptor.SetBool(edge, true);
				}
				ec.Next();
			}
		}
	}

	internal static bool IntersectsRectangle(YOrientedRectangle orientedRectangle,
		YRectangle rectangle)
	{
		// Uses zero tolerance, so any touch counts as an intersection.
		return YOrientedRectangle.Intersects(orientedRectangle, rectangle, 0);
	}

	internal static bool OrientedRectanglesOverlap(YOrientedRectangle first,
		YOrientedRectangle second)
	{
		// Equal rectangles overlap trivially.
		if (first.Equals(second)) return true;

		//now check it the lines intersect which would not be found with intersect function 
		var scaled = new YOrientedRectangle(0, 0, first.Width - 0.000002,
			first.Height - 0.000002, first.UpX,
			first.UpY) {Center = first.Center};
		// The corner tests use a copy of first that is 0.000002 narrower and lower, with the same
		// center and orientation.
		var points = YOrientedRectangle.CalcPoints(scaled);
		var points2 = YOrientedRectangle.CalcPoints(second);
		//check lineIntersection in both orders, to avoid being not found, because yrect is bigger
		if (!ContainsAllPoints(scaled, points2) && !ContainsAllPoints(second, points))
		{
			// Neither box contains the other, so they overlap only if one of the four sides of
			// second meets the shrunk copy of first.
			return YOrientedRectangle.Intersects(scaled, new LineSegment(points2[0], points2[1]), 0) ||
			       YOrientedRectangle.Intersects(scaled, new LineSegment(points2[1], points2[2]), 0) ||
			       YOrientedRectangle.Intersects(scaled, new LineSegment(points2[2], points2[3]), 0) ||
			       YOrientedRectangle.Intersects(scaled, new LineSegment(points2[3], points2[0]), 0);
		}
		// One rectangle holds all corners of the other, so they overlap.
		return true;
	}

	private static bool ContainsAllPoints(YOrientedRectangle rectangle,
		YPoint[] points)
	{
		// All four corners must lie inside, with zero tolerance.
		return
			YOrientedRectangle.Contains(rectangle, points[0], 0) &&
			YOrientedRectangle.Contains(rectangle, points[1], 0) &&
			YOrientedRectangle.Contains(rectangle, points[2], 0) &&
			YOrientedRectangle.Contains(rectangle, points[3], 0);
	}

	/// <summary>
	/// A conflict between the owners of two intersecting obstacles.
	/// </summary>
	private class EdgePairConflict
	{
		/// <summary>
		/// Used for label obstacles; other edge segment obstacles get 10000 and fixed obstacles get
		/// 0. The values are added to node degree when picking edges to keep.
		/// </summary>
		private const int EdgeLabelPriority = 100;
		private readonly RoutingObstacle first;
		private readonly RoutingObstacle second;

		internal EdgePairConflict(RoutingObstacle first, RoutingObstacle second)
		{
			this.first = first;
			this.second = second;
		}

		/// <summary>
		/// Gets the priority of the first obstacle.
		/// </summary>
		internal virtual int FirstPriority()
		{
			return GetPriority(first);
		}

		/// <summary>
		/// Gets the priority of the second obstacle.
		/// </summary>
		internal virtual int SecondPriority()
		{
			return GetPriority(second);
		}

		private int GetPriority(RoutingObstacle obstacle)
		{
			// Node and node label obstacles never take part in conflicts, since the collector
			// creates conflicts only between edge obstacles.
			if (obstacle.IsFixed())
			{
				return 0;
			}
			if (!obstacle.IsEdgeBox())
			{
				return 10000;
			}
			return EdgeLabelPriority;
		}

		/// <summary>
		/// Returns the owner of the first obstacle.
		/// </summary>
		internal virtual object FirstOwner()
		{
			return first.GetOwner();
		}

		/// <summary>
		/// Returns the owner of the second obstacle.
		/// </summary>
		internal virtual object SecondOwner()
		{
			return second.GetOwner();
		}
	}

	private class IntersectionCollector : IntersectionAlgorithm.IIntersectionHandler
	{
		private readonly IDataProvider sourceGroupIds;
		private readonly IDataProvider targetGroupIds;
		private readonly IList<object> conflicts;
		private readonly EdgeList edgesToRoute;

		internal IntersectionCollector(LayoutGraph graph)
		{
			// Either port group provider may be missing; with both missing, every segment
			// intersection counts as a conflict.
			sourceGroupIds = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			targetGroupIds = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			conflicts = new ObjectArrayList();
			edgesToRoute = new EdgeList();
		}

		internal virtual EdgeList GetEdgesToRoute()
		{
			return edgesToRoute;
		}

		internal virtual IList<object> GetConflicts()
		{
			return conflicts;
		}

		public virtual void CheckIntersection(object object1, object object2)
		{
			var obstacle1 = (RoutingObstacle)object1;
			var obstacle2 = (RoutingObstacle)object2;
			// Pairs without an edge label box are ignored, so segment and node intersections never
			// matter on their own.
			if (obstacle1.IsEdgeBox() || obstacle2.IsEdgeBox())
			{
				var labelBox = obstacle1.IsEdgeBox() ? obstacle1 : obstacle2;
				var other = obstacle1.IsEdgeBox() ? obstacle2 : obstacle1;
				// Two label boxes of one edge overlapping, or a label hitting a node or node
				// label, queue the label's edge for rerouting unless that label is fixed. Such a
				// case cannot be solved by picking which edge to keep.
				if (other.IsEdgeBox() && labelBox.GetOwner() == other.GetOwner())
				{
					if (!labelBox.IsFixed() &&
					    OrientedRectanglesOverlap(labelBox.GetOrientedBox(), other.GetOrientedBox()))
					{
						edgesToRoute.Add(labelBox.GetOwner());
					}
				}
				else if (other.IsNode())
				{
					if (!labelBox.IsFixed() &&
					    IntersectsRectangle(labelBox.GetOrientedBox(), other.BoundingBox))
					{
						edgesToRoute.Add(labelBox.GetOwner());
					}
				}
				else if (other.IsNodeLabel())
				{
					if (!labelBox.IsFixed() &&
					    OrientedRectanglesOverlap(labelBox.GetOrientedBox(), other.GetOrientedBox()))
					{
						edgesToRoute.Add(labelBox.GetOwner());
					}
				}
				else if (labelBox.GetOwner() != other.GetOwner())
				{
					// Two labels of different edges conflict when their oriented boxes overlap. A
					// label and another edge's segment conflict when the segment's bounding box
					// meets the label and the edges can conflict. A label crossing its own edge's
					// segments is ignored.
					if (!other.IsEdgeSegment())
					{
						if (OrientedRectanglesOverlap(labelBox.GetOrientedBox(), other.GetOrientedBox()))
						{
							// The conflict keeps the original argument order, so its first and
							// second sides follow obstacle1 and obstacle2 rather than label and
							// other.
							conflicts.Add(new EdgePairConflict(obstacle1, obstacle2));
						}
					}
					else if (CanConflict((Edge)labelBox.GetOwner(), (Edge)other.GetOwner()) &&
					         IntersectsRectangle(labelBox.GetOrientedBox(), other.BoundingBox))
					{
						conflicts.Add(new EdgePairConflict(obstacle1, obstacle2));
					}
				}
			}
		}

		private bool CanConflict(Edge first, Edge second)
		{
			// Edges that share an endpoint do not conflict when both carry the same non-null port
			// group id at that node. In all other cases they do.
			if (sourceGroupIds == null && targetGroupIds == null)
			{
				return true;
			}
			var commonNode = FindCommonNode(first, second);
			if (commonNode == null)
			{
				return true;
			}
			// Only the first shared node that FindCommonNode finds is checked.
			return !IsSameGroup(GetGroupId(first, commonNode), GetGroupId(second, commonNode));
		}

		private object GetGroupId(Edge edge, Node node)
		{
			// The id comes from the source provider if the node is the edge's source, or from the
			// target provider if it is the target; otherwise it is null.
			if (edge.Source == node)
			{
				if (sourceGroupIds != null)
				{
					return sourceGroupIds.Get(edge);
				}
				return null;
			}
			if (edge.Target == node)
			{
				if (targetGroupIds != null)
				{
					return targetGroupIds.Get(edge);
				}
				return null;
			}
			return null;
		}

		private static bool IsSameGroup(object groupId1, object groupId2)
		{
			// A null id never matches, so ungrouped ports always count as different groups.
			return groupId1 != null && groupId1.Equals(groupId2);
		}

		private static Node FindCommonNode(Edge first, Edge second)
		{
			// Checks the first edge's source before its target.
			if (first.Source == second.Source || first.Source == second.Target)
			{
				return first.Source;
			}
			if (first.Target == second.Target || first.Target == second.Source)
			{
				return first.Target;
			}
			return null;
		}
	}

	/// <summary>
	/// Wraps one obstacle for the intersection algorithm; its kind comes from the constructor used
	/// and whether an oriented box was passed.
	/// </summary>
	private class RoutingObstacle : IPlaneObject
	{
		private const sbyte EdgeLabelType = 0;

		private const sbyte NodeType = 1;

		private const sbyte EdgeSegmentType = 2;

		private const sbyte NodeLabelType = 3;

		/// <summary>
		/// Always false for node and node label obstacles.
		/// </summary>
		private readonly bool isFixed;

		private readonly IPlaneObject planeObject;

		private readonly object owner;

		private readonly sbyte type;

		private YOrientedRectangle orientedBox;

		internal RoutingObstacle(IPlaneObject planeObject, Node node,
			YOrientedRectangle orientedBox)
		{
			this.planeObject = planeObject;
			owner = node;
			isFixed = false;
			// An oriented box marks a node label obstacle; without one, the obstacle stands for
			// the node itself.
			type = orientedBox != null ? NodeLabelType : NodeType;
			this.orientedBox = orientedBox;
		}

		internal RoutingObstacle(IPlaneObject planeObject, Edge edge,
			bool isFixed, YOrientedRectangle orientedBox)
		{
			this.planeObject = planeObject;
			owner = edge;
			this.isFixed = isFixed;
			// An oriented box marks an edge label obstacle; without one, the obstacle stands for a
			// path segment.
			type = orientedBox != null ? EdgeLabelType : EdgeSegmentType;
			this.orientedBox = orientedBox;
		}

		public virtual YRectangle BoundingBox
		{
			get { return planeObject.BoundingBox; }
		}

		public virtual YOrientedRectangle GetOrientedBox() { return orientedBox; }

		internal virtual bool IsNode()
		{
			return type == NodeType;
		}

		internal virtual bool IsNodeLabel()
		{
			return type == NodeLabelType;
		}

		internal virtual bool IsEdgeBox()
		{
			return type == EdgeLabelType;
		}

		internal virtual bool IsEdgeSegment()
		{
			return type == EdgeSegmentType;
		}

		internal virtual bool IsFixed()
		{
			return isFixed;
		}

		internal virtual object GetOwner()
		{
			return owner;
		}
	}

	/// <summary>
	/// Answers true only for edge label layouts whose owner edge is outside keptEdges, and false
	/// for anything else, including node labels.
	/// </summary>
	private sealed class AffectedLabelProvider : DataProviderAdapter
	{
		private readonly LayoutGraph graph;
		private readonly HashSet keptEdges;

		public AffectedLabelProvider(LayoutGraph graph, HashSet keptEdges)
		{
			this.graph = graph;
			this.keptEdges = keptEdges;
		}

		public override bool GetBool(object dataHolder)
		{
			if (dataHolder is IEdgeLabelLayout)
			{
				IEdgeLabelLayout edgeLabelLayout = (IEdgeLabelLayout) dataHolder;
				var owner = graph.GetOwner(edgeLabelLayout);
				// keptEdges is the same set the caller keeps changing, so the answer follows its
				// current contents.
				return !keptEdges.Contains(owner);
			}
			return false;
		}
	}

	/// <summary>
	/// Marks as affected every object not in keptEdges; the inner router reads it through its
	/// affected-edges key.
	/// </summary>
	private sealed class UnselectedEdgeProvider : DataProviderAdapter
	{
		private readonly HashSet keptEdges;

		public UnselectedEdgeProvider(HashSet keptEdges)
		{
			this.keptEdges = keptEdges;
		}

		public override bool GetBool(object dataHolder)
		{
			// Any data holder is accepted, so nodes or other objects also report true unless they
			// are in the set.
			return (!keptEdges.Contains(dataHolder));
		}
	}
}
