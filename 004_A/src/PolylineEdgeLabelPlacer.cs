/*
 * Places the labels of flagged edges by grouping them into bundles at a source, center and target
 * part of each edge's cell path, letting a partial layout push those bundles away from blockers,
 * and then turning each bundle into a routing obstacle that the edge has to pass through.
 * PlaceEdgeLabels first turns each path request into straight PathSegment stubs, splits the labels
 * with SplitLabels and stacks each group with ScheduleLabels into a LabelBundle. It then adds
 * temporary virtual nodes for routing points, other labels, halos and group borders, runs
 * ComponentRoutingLayout over the bundle nodes, and removes the temporary nodes again. Finally
 * each bundle is inserted into the obstacle grid, and its path request is split at it with port
 * candidates on the bundle's entry and exit sides. PostProcessEdgeLabels undoes the descriptor
 * replacement made at the start of PlaceEdgeLabels.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Partial;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Places labels of routed edges along their paths while avoiding obstacles.
/// </summary>
/// <remarks>
/// This class is solely used by the <see cref="T:zaldaNia.Layout.Router.Polyline.EdgeRouter" />.
/// </remarks>
internal class PolylineEdgeLabelPlacer
{
	/// <summary>
	/// Placement codes compared against Normalize results in the passes of ScheduleLabels; a label
	/// whose normalized code matches no entry of the pass order is not positioned by any pass.
	/// </summary>
	private const int ANYWHERE = 0;
	private const int TARGET = 2;
	private const int SOURCE = 1;
	private const int CENTER = 4;
	/// <summary>
	/// Diagonal factor: a label's larger side times √2 is the diagonal of a square with that side,
	/// so a 30×10 label reserves about 42.4 units.
	/// </summary>
	private static readonly double PROPORTION = Math.Sqrt(2d);

	/// <summary>
	/// All members are static; the private constructor keeps instances from being created.
	/// </summary>
	private PolylineEdgeLabelPlacer()
	{
	}

	/// <summary>
	/// Places the labels of the flagged edges along their paths while avoiding obstacles.
	/// </summary>
	/// <seealso cref="T:zaldaNia.Layout.Router.Polyline.EdgeRouter" />
	internal static void PlaceEdgeLabels(PathSearchConfiguration ctx, EdgeLabelOrientationSupport hlp)
	{
		LayoutGraph graph = ctx.Graph;
		EdgeRouter router = ctx.EdgeRouter;

		PathSearch pathSearch = router.GetPathSearch();
		GraphPartition partition = router.Partition;
		// The partition's decomposition is cast so label obstacles can later be inserted into it
		// with InsertObstacle; the cast throws if it is another type.
		DynamicObstacleDecomposition grid = (DynamicObstacleDecomposition) partition.Partition;
		PolylineRoutingContext layoutDataProvider = ctx.GetLayoutDataProvider();
		// Maps an edge to its LabelLayoutData array; it is dereferenced for each flagged edge.
		IDataProvider labelLayoutDp = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
		YList labelingPlaceholders = new YList();
		// One search context is reused for every fallback search; CurrentEdge and CurrentRequest
		// are set on it right before use.
		PathSearchContext psc = new PathSearchContext(pathSearch, pathSearch.Configuration);

		// Derive label descriptors.
		hlp.ReplaceAmbiguousLabelDescriptors(graph);

		// Phase one: for each flagged edge with labels, build segment stubs for every request,
		// split the labels into three groups and schedule one bundle per nonempty group.
		IEdgeCursor edges = graph.GetEdgeCursor();
		while (edges.Ok)
		{
			Edge e = edges.Edge;
			if (layoutDataProvider.IsEdgeFlagged(e))
			{
				// gather path and schedule label placeholder relative to that path
				LabelLayoutData[] labelDataArray = (LabelLayoutData[]) labelLayoutDp.Get(e);
				// Edges without label data produce no bundle and are later only hidden and blocked
				// at their routing points.
				if (labelDataArray != null && labelDataArray.Length > 0)
				{
					psc.CurrentEdge = e;
					// The edge's route is a sequence of segment requests; stubs, lengths and the
					// bundle positions below are all indexed by request.
					SegmentedPathRequest requests = layoutDataProvider.GetEdgeInfo(e, partition);
					int requestCount = requests.GetSegmentRequests().Count;
					IList<object>[] requestPaths = new IList<object>[requestCount];
					double[] requestPathLengths = new double[requestCount];

					// determine if direction should be mirrored
					bool mirrored = layoutDataProvider.IsReversed(e);
					double totalLength = 0;
					int totalEntranceCount = 0;
					// Null for the first request; afterwards it holds the mirror of the enter
					// direction of the previous path's last entrance, handed to the fallback
					// search of the next request.
					Direction prevEdgeExitDirection = null;
					for (int i = 0; i < requestCount; i++)
					{
						PathRequest request = (PathRequest) requests.GetSegmentRequests()[i];
						Path path;
						if (request.FoundPath != null)
						{
							path = request.FoundPath;
						}
						else
						{
							psc.CurrentRequest = request;
							// A request without a found path gets one from the fallback search,
							// constrained by the previous request's exit direction.
							path = pathSearch.GetFallbackPathSearch().FindPathInDirection(psc, prevEdgeExitDirection);
						}
						prevEdgeExitDirection =
							path.GetEntrance(((path.Length()) - 1)).EnterDirection.Mirror;

						// get path segments from path
						IList<object> pathStubs = GetPathStubs(path);
						requestPaths[i] = pathStubs;

						// determine total segment length for balancing
						if (i == 0)
						{
							totalEntranceCount += pathStubs.Count;
						}
						else
						{
							totalEntranceCount += pathStubs.Count - 1;
						}
						double pathLength = 0;
						// A request's path length is the sum of its stub lengths; totalLength adds
						// these up over the requests.
						for (int j = 0; j < pathStubs.Count; j++)
						{
							pathLength += ((PathSegment) pathStubs[j]).Length;
						}
						requestPathLengths[i] = pathLength;
						totalLength += pathLength;
					}

					// Split up labels of the same edge to be placed at its source, center and target parts.
					IList<object>[] labelingLists = SplitLabels(labelDataArray, totalLength, totalEntranceCount, mirrored);

					// Index 0 holds the source-side group, 1 the free or center group and 2 the
					// target-side group, each already sorted by PlacementComparer.
					for (int l = 0; l < labelingLists.Length; l++)
					{
						if (!CollectionExtensions.IsEmptyCollection(labelingLists[l]))
						{
							PathSegment placer = null;
							int entranceIndex;
							double offset;
							double offsetQuota;

							// Source group: the bundle sits on the first stub of the chosen
							// request; offset 0 with quota 0.5 makes ScheduleLabels put the bundle
							// center at half its length plus 0.5, so the bundle begins 0.5 after
							// the stub's start.
							if (l == 0)
							{
								entranceIndex = DetermineSourceEntranceIndex(requests, labelingLists[l]);
								placer = (PathSegment) requestPaths[entranceIndex][0];
								offset = 0;
								offsetQuota = 0.5;
							}
							else if (l == 2)
							{
								// Target group: offset starts at the stub's end and quota -0.5
								// pulls the center back by half the bundle length plus 0.5, so the
								// bundle ends 0.5 before the end of the last stub.
								entranceIndex = DetermineTargetEntranceIndex(requests, labelingLists[l]);
								placer = (PathSegment) requestPaths[entranceIndex][requestPaths[entranceIndex].Count - 1
								];
								offset = placer.Length;
								offsetQuota = -0.5;
							}
							else
							{
								// no preference
								double balanceLength = totalLength / 2;
								// Center group: requests are walked, subtracting their lengths,
								// until one is at least as long as the remaining half; lengths 60
								// and 100 give half 80, remainder 20 and request index 1.
								entranceIndex = 0;
								for (; entranceIndex < requestCount; entranceIndex++)
								{
									double len = requestPathLengths[entranceIndex];
									if (len >= balanceLength)
									{
										break;
									}
									balanceLength -= len;
								}

								// The request's stubs are walked the same way: stub lengths 15 and
								// 50 turn the remainder 20 into 5 on the second stub, which
								// becomes the placer with offset 5; if no stub reaches the
								// remainder, the last stub keeps it.
								IList<object> pathStubs = requestPaths[entranceIndex];
								placer = (PathSegment) pathStubs[pathStubs.Count - 1];
								for (int j = 0; j < pathStubs.Count; j++)
								{
									PathSegment ps = (PathSegment) pathStubs[j];
									if (!(ps.length < balanceLength))
									{
										placer = ps;
										break;
									}
									balanceLength -= ps.length;
								}
								offset = balanceLength;
								// Quota 0 centers the bundle exactly at the balance point.
								offsetQuota = 0;
							}

							// The bundle keeps the request it sits on, so phase four splits
							// exactly that request at the bundle's obstacle.
							PathRequest request = (PathRequest) requests.GetSegmentRequests()[entranceIndex];

							LabelBundle bundle = ScheduleLabels(
								graph,
								labelingLists[l],
								placer,
								hlp,
								offset,
								offsetQuota,
								router.Grid,
								mirrored);
							bundle.request = request;
							bundle.routeInfo = requests;
							// The cage is built from the bundle's bounds after ScheduleLabels has
							// moved the bundle to its scheduled place.
							bundle.cage = CalculateCage(request, requestPaths[entranceIndex], new YRectangle(bundle.Origin, bundle.Size));
							labelingPlaceholders.Add(bundle);
						}
					}
				}
			}
			edges.Next();
		}

		// Phase two: blockers for the partial layout are added as temporary virtual nodes
		// collected in labelNodes, and flagged edges stay hidden until UnhideAll after the layout.
		LayoutGraphHider graphHider = new LayoutGraphHider(graph);
		NodeList labelNodes = new NodeList();
		Node[] nodeArray = graph.GetNodeArray();
		// Lets each edge adjacent to a group node add its segment blockers once, even when both of
		// its ends are group nodes.
		HashSet visitedEdges = new HashSet();

		// hide the processed edges and block their intermediate points as well as the labels of the other edges
		IEdgeCursor allEdges = graph.GetEdgeCursor();
		while (allEdges.Ok)
		{
			Edge edge = allEdges.Edge;
			if (layoutDataProvider.IsEdgeFlagged(edge))
			{
				graphHider.Hide(edge);
				IList<object> routingPoints = layoutDataProvider.GetEdgeLayoutDescriptor(edge).IntermediateRoutingPoints;
				if (routingPoints != null && !CollectionExtensions.IsEmptyCollection(routingPoints))
				{
					IToggleable pointIterator = CollectionExtensions.AsIterator(routingPoints);
					while (pointIterator.IsEnabled())
					{
						YPoint point = (YPoint) pointIterator.GetValue();
						// A 1×1 node centered on a routing point blocks that point; point (50, 80)
						// gives bounds (49.5, 79.5, 1, 1).
						labelNodes.Add(CreateNode(graph, layoutDataProvider, point.X - 0.5, point.Y - 0.5, 1, 1));
					}
				}
			}
			else if (router.ConsiderEdgeLabels || router.IntegratedEdgeLabeling)
			{
				// For unflagged edges, the current bounds of each existing label become a blocker
				// when the router considers edge labels or uses integrated labeling.
				IEdgeLabelLayout[] edgeLabelLayouts = graph.GetEdgeLabelLayout(edge);
				if (edgeLabelLayouts != null)
				{
					IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
					INodeLayout sourceLayout = graph.GetNodeLayout(edge.Source);
					INodeLayout targetLayout = graph.GetNodeLayout(edge.Target);
					for (int j = 0; j < edgeLabelLayouts.Length; j++)
					{
						YRectangle labelBounds = EdgeLabelBounds.CalculateLabelBounds(edgeLabelLayouts[j], edgeLayout, sourceLayout, targetLayout, 0);
						Node labelNode = layoutDataProvider.CreateVirtualNode(YPoint.Origin);
						labelNodes.Add(labelNode);
						graph.SetSize(labelNode, labelBounds);
						graph.SetLocation(labelNode, labelBounds.Location);
					}
				}
			}
			allEdges.Next();
		}

		IDataProvider groupDp = graph.GetDataProvider(GroupingKeys.GroupDpKey);
		IDataProvider ignoredDp = graph.GetDataProvider(LabelLayoutKeys.IgnoredLabelsDpKey);
		IDataProvider haloDp = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
		for (int ni = 0;ni < nodeArray.Length;++ni)
		{
			Node node = nodeArray[ni];
			INodeLayout nodeLayout = graph.GetNodeLayout(node);
			// Halos add a node enlarged by the halo on each side, only for non-group nodes with a
			// non-zero halo; node (10, 10, 30, 20) with halo 5 on every side gives (5, 5, 40, 30).
			if (haloDp != null && (groupDp == null || !groupDp.GetBool(node)))
			{
				NodeHalo halo = ((NodeHalo)haloDp.Get(node));
				if (halo != null && !NodeHalo.ZeroHalo.Equals(halo))
				{
					labelNodes.Add(
						CreateNode(
							graph,
						layoutDataProvider,
						nodeLayout.X - halo.left,
						nodeLayout.Y - halo.Top,
						nodeLayout.Width + halo.left + halo.right,
						nodeLayout.Height + halo.Top + halo.bottom
						)
					);
				}
			}
			if (router.ConsiderNodeLabels)
			{
				INodeLabelLayout[] nodeLabelLayouts = graph.GetNodeLabelLayout(node);
				if (nodeLabelLayouts != null)
				{
					for (int j = 0; j < nodeLabelLayouts.Length; j++)
					{
						INodeLabelLayout label = nodeLabelLayouts[j];
						// Node labels flagged in the ignored-labels provider are not blocked.
						if (ignoredDp == null || !ignoredDp.GetBool(label))
						{
							YRectangle bounds = LabelHolder.CalculateNodeLabelBounds(label, nodeLayout);
							labelNodes.Add(CreateNode(graph, layoutDataProvider, bounds));
						}
					}
				}
			}
			// For group nodes, four 2-wide strips straddling the border lines block them, such as
			// the top strip from y - 1 to y + 1, while the group's interior stays free.
			if (groupDp != null && groupDp.GetBool(node))
			{
				// as labels cannot be positioned inside the group node's bounds
				// block its "top", "right", "bottom" and "left" borders
				labelNodes.Add(CreateNode(graph, layoutDataProvider, nodeLayout.X, nodeLayout.Y - 1, nodeLayout.Width, 2));
				labelNodes.Add(CreateNode(
					graph,
					layoutDataProvider,
					nodeLayout.X + nodeLayout.Width - 1,
					nodeLayout.Y,
					2,
					nodeLayout.Height));
				labelNodes.Add(CreateNode(
					graph,
					layoutDataProvider,
					nodeLayout.X,
					nodeLayout.Y + nodeLayout.Height - 1,
					nodeLayout.Width,
					2));
				labelNodes.Add(CreateNode(graph, layoutDataProvider, nodeLayout.X - 1, nodeLayout.Y, 2, nodeLayout.Height));
				// Every edge touching a group node also blocks the bounding box of each of its
				// line segments.
				IEdgeCursor adjacentEdges = node.GetEdgeCursor();
				while (adjacentEdges.Ok)
				{
					Edge edge = adjacentEdges.Edge;
					if (visitedEdges.TryAdd(edge))
					{
						ILineSegmentCursor lineSegments = graph.GetPath(edge).LineSegments();
						while (lineSegments.Ok)
						{
							labelNodes.Add(CreateNode(graph, layoutDataProvider, lineSegments.LineSegment.BoundingBox));
							lineSegments.Next();
						}
					}
					adjacentEdges.Next();
				}
			}
		}

		// Represent each label bundle by a node and let a partial layout move it out of the way of the obstacles.
		INodeMap nodeMap = Maps.CreateHashedNodeMap();
		// nodeMap maps bundle node to bundle and also marks the affected nodes, nodeMap2 holds
		// each bundle node's blocked regions, and nodeNodeMap maps a bundle back to its node.
		INodeMap nodeMap2 = Maps.CreateHashedNodeMap();
		HashMap nodeNodeMap = new HashMap();
		ICursor bundleCursor = labelingPlaceholders.Cursor();
		while (bundleCursor.Ok)
		{
			LabelBundle slp = ((LabelBundle) bundleCursor.Current);
			Node slpLabelNode = layoutDataProvider.CreateVirtualNode(YPoint.Origin);
			graph.SetSize(slpLabelNode, slp.Size);
			graph.SetLocation(slpLabelNode, slp.Origin);
			nodeNodeMap[slp] = slpLabelNode;
			nodeMap.Set(slpLabelNode, slp);
			YList labelNodeBounds = new YList();
			// The edge's source and target bounds become blocked regions for its bundle, except a
			// box that contains the other: for an edge from a group to its own child only the
			// child's box is added, and two identical boxes add neither.
			YRectangle sourceBounds = slp.routeInfo.Source.Bounds;
			YRectangle targetBounds = slp.routeInfo.Target.Bounds;
			if (!sourceBounds.Contains(targetBounds))
			{
				labelNodeBounds.Add(sourceBounds);
			}
			if (!targetBounds.Contains(sourceBounds))
			{
				labelNodeBounds.Add(targetBounds);
			}
			nodeMap2.Set(slpLabelNode, labelNodeBounds);
			bundleCursor.Next();
		}

		Grid obstaclePartition = router.Grid;
		// The partial layout moves only nodes flagged by NodeFlagDataProvider, the bundle nodes,
		// within their cages and around their blocked regions.
		ComponentRoutingLayout layouter = new ComponentRoutingLayout(nodeMap2, obstaclePartition, nodeMap);
		// The existing affected-nodes provider is saved and put back after the layout, or the key
		// is removed if there was none, so the graph's providers end as they started.
		IDataProvider previousAffectedDp = graph.GetDataProvider(PartialLayout.AffectedNodesDpKey);
		graph.AddDataProvider(PartialLayout.AffectedNodesDpKey, new NodeFlagDataProvider(nodeMap));
		layouter.ComponentAssignmentStrategy = ComponentAssignmentStrategy.Single;
		layouter.SubgraphPlacement = SubgraphPlacement.FromSketch;
		// If the abort handler reports an abort, the layout gets a zero time budget; otherwise it
		// gets the router's remaining time.
		long duration = AbortHandler.GetFromGraph(graph).Check() ? 0 : router.GetTimeLeft();
		layouter.MaximumDuration = duration;
		layouter.MinimumNodeDistance = 3;
		layouter.ApplyLayout(graph);
		if (previousAffectedDp != null)
		{
			graph.AddDataProvider(PartialLayout.AffectedNodesDpKey, previousAffectedDp);
		}
		else
		{
			graph.RemoveDataProvider(PartialLayout.AffectedNodesDpKey);
		}
		// The hidden flagged edges are restored and every temporary blocker node is removed,
		// leaving only the bundle nodes.
		graphHider.UnhideAll();
		INodeCursor labelNodeCursor = labelNodes.Nodes();
		while (labelNodeCursor.Ok)
		{
			graph.RemoveNode(labelNodeCursor.Node);
			labelNodeCursor.Next();
		}

		// Crossing-penalty factors for labels, attached to each label obstacle through
		// CreateLabelData.
		IDataProvider lcp = graph.GetDataProvider(EdgeRouter.LabelCrossingPenaltyFactorDpKey);
		double spacing = partition.GetPadding();
		// Phase four visits the bundles from last to first.
		ICursor reverseCursor = labelingPlaceholders.Cursor();
		reverseCursor.ToLast();
		while (reverseCursor.Ok)
		{
			LabelBundle slb = ((LabelBundle) reverseCursor.Current);
			Node node = ((Node) nodeNodeMap[slb]);
			// The bundle and its labels take the position the layout gave its node, before that
			// node is removed.
			slb.MoveTo(graph.GetLocation(node));
			graph.RemoveNode(node);

			EdgeLabelBounds.EdgeLabelData lp = EdgeLabelBounds.CreateLabelData(slb, lcp);
			YRectangle rect = new YRectangle(slb.Origin, slb.Size);
			// The obstacle is one unit larger than the bundle on each side, so 40×20 at (100, 50)
			// becomes 42×22 at (99, 49).
			YRectangle inflatedRect = new YRectangle(
				rect.X - 1,
				rect.Y - 1,
				rect.Width + 2,
				rect.Height + 2
				);
			Obstacle o = partition.CreateObstacle(inflatedRect, lp);
			grid.InsertObstacle(o, spacing);

			PathRequest e = slb.request;
			// SplitRequest turns the bundle's request into two: e keeps the part before the
			// obstacle and p is the part after it.
			PathRequest p = slb.routeInfo.SplitRequest(e, o);
			// the first part ends at the label obstacle...
			e.SetTargetPortCandidates(GetPortCandidates(slb, true));
			// and the second part starts there
			p.SetSourcePortCandidates(GetPortCandidates(slb, false));

			// Minimum first and last segment lengths are zeroed at the split, so neither part
			// needs a straight stretch at the bundle's anchors.
			p.Descriptor.MinimumFirstSegmentLength = 0;
			e.Descriptor.MinimumLastSegmentLength = 0;

			reverseCursor.Prev();
		}
	}


	/// <summary>
	/// The result is the request index on which the source bundle is placed; an intermediate point
	/// raises it when the distance from the source bounds to the point's 1×1 box is below the
	/// group's label space plus 10.
	/// </summary>
	private static int DetermineSourceEntranceIndex(SegmentedPathRequest entranceRequests, IList<object> labelingList)
	{
		int sourceIndex = 0;
		IList<object> intermediatePoints = entranceRequests.GetIntermediatePoints();
		if (intermediatePoints != null && !CollectionExtensions.IsEmptyCollection(intermediatePoints))
		{
			YRectangle sourceRect = entranceRequests.Source.Bounds;

			IToggleable it = CollectionExtensions.AsIterator(intermediatePoints);
			while (it.IsEnabled())
			{
				YPoint p = (YPoint) it.GetValue();
				if (sourceRect.GetEuclideanDistance(new YRectangle(p.X, p.Y, 1, 1))
					< GetTotalLabelSpace(labelingList) + 10)
				{
					sourceIndex++;
				}
			}
		}
		return sourceIndex;
	}


	private static int DetermineTargetEntranceIndex(SegmentedPathRequest entranceRequests, IList<object> labelingList)
	{
		// Starts at the last request and steps back once for every intermediate point within label
		// space plus 10 of the target; with 3 requests and label space 42.4 the limit is 52.4, a
		// last point at distance 30 lowers the index to 1, and a first point at 200 leaves it
		// there.
		int targetIndex = ((entranceRequests.GetSegmentRequests().Count) - 1);
		IList<object> intermediatePoints = entranceRequests.GetIntermediatePoints();
		if (intermediatePoints != null && !CollectionExtensions.IsEmptyCollection(intermediatePoints))
		{
			YRectangle targetRect = entranceRequests.Target.Bounds;

			for (int i = ((intermediatePoints.Count) - 1);i >= 0;i--)
			{
				YPoint p = (YPoint) intermediatePoints[i];
				if (targetRect.GetEuclideanDistance(new YRectangle(p.X, p.Y, 1, 1))
					< GetTotalLabelSpace(labelingList) + 10)
				{
					targetIndex--;
				}
			}
		}
		return targetIndex;
	}


	/// <summary>
	/// The target side of the first part uses the mirrored bundle direction: for a bundle moving
	/// right, the first part ends on the west side at StartAnchor and the second part leaves the
	/// east side from EndAnchor, both offsets from the bundle center.
	/// </summary>
	private static IList<object> GetPortCandidates(LabelBundle labelBundle, bool isTarget)
	{
		Direction loopingDirection = labelBundle.Direction;
		if (isTarget)
		{
			loopingDirection = loopingDirection.Mirror;
		}
		PortDirections directions;
		// Any direction other than up, right or down maps to West.
		if (loopingDirection == Direction.Up)
		{
			directions = PortDirections.North;
		}
		else if (loopingDirection == Direction.Right)
		{
			directions = PortDirections.East;
		}
		else if (loopingDirection == Direction.Down)
		{
			directions = PortDirections.South;
		}
		else
		{
			directions = PortDirections.West;
		}

		ObjectArrayList list = new ObjectArrayList(1);
		YPoint p = isTarget ? labelBundle.StartAnchor : labelBundle.EndAnchor;
		list.Add(
			PortCandidate.CreateCandidate(
				p.X,
				p.Y,
				directions,
				0));
		return list;
	}


	/// <summary>
	/// Restores the label descriptors after the labels of the flagged edges have been placed.
	/// </summary>
	internal static void PostProcessEdgeLabels(PathSearchConfiguration ctx, EdgeLabelOrientationSupport hlp)
	{
		LayoutGraph graph = ctx.Graph;
		IDataProvider labelLayoutDp = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
		PolylineRoutingContext layoutDataProvider = ctx.GetLayoutDataProvider();
		IEdgeCursor edges = graph.GetEdgeCursor();
		while (edges.Ok)
		{
			Edge e = edges.Edge;
			if (layoutDataProvider.IsEdgeFlagged(e))
			{
				LabelLayoutData[] labelDataArray = (LabelLayoutData[]) labelLayoutDp.Get(e);
				if (labelDataArray != null)
				{
					for (int i = 0; i < labelDataArray.Length; i++)
					{
						hlp.PostProcessLabel(graph, labelDataArray[i]);
					}
				}
			}
			edges.Next();
		}
		// Undoes ReplaceAmbiguousLabelDescriptors from PlaceEdgeLabels once every label of a
		// flagged edge has been post-processed.
		hlp.ResetAmbiguousLabelDescriptors(graph);
	}


	/// <summary>
	/// Stacks a label group in a local frame where the edge line runs through 0 along the placer's
	/// direction, builds a LabelBundle sized to the stacks, and moves it to the point at offset on
	/// the placer, snapping the edge line to the grid when one is given.
	/// </summary>
	private static LabelBundle ScheduleLabels(
		LayoutGraph layoutGraph,
		IList<object> labels,
		PathSegment placer,
		EdgeLabelOrientationSupport lhelp,
		double offset, double offsetQuota, Grid grid, bool mirrored)
	{
		Direction movingDirection = placer.Direction;
		IList<object> llleft = new ObjectArrayList(10);
		IList<object> llright = new ObjectArrayList(10);
		IList<object> llspec = new ObjectArrayList(10);
		double maxLeftLabelSize = 0;
		double maxRightLabelSize = 0;
		double maxSpecLabelSize = 0;

		// determine the space needed left, right and on the edge
		IToggleable it = CollectionExtensions.AsIterator(labels);
		while (it.IsEnabled())
		{
			LabelLayoutData data = (LabelLayoutData) it.GetValue();
			// Reversed edges are preprocessed with the mirrored direction, in line with the
			// left/right swap below.
			lhelp.PreProcessLabel(layoutGraph, data, mirrored ? movingDirection.Mirror : movingDirection);
			PreferredPlacementDescriptor lpd = data.PreferredPlacementDescriptor;
			// A label's space beside the edge is its extent across the direction plus its
			// preferred distance; a 40×12 label moving right with distance 5 needs 17.
			double specialSize = GetLabelWidthOrientedHeight(data, movingDirection) + GetPreferredOffset(data);
			if (lpd.IsOnEdge)
			{
				maxSpecLabelSize = Math.Max(maxSpecLabelSize, specialSize);
			}
			else
			{
				// XOR with mirrored swaps sides, so a left label of a reversed edge is stacked on
				// the right.
				if (lpd.IsLeftOfEdge ^ mirrored)
				{
					maxLeftLabelSize = Math.Max(maxLeftLabelSize, specialSize);
				}
				else
				{
					maxRightLabelSize = Math.Max(maxRightLabelSize, specialSize);
				}
			}
		}

		// labels on the edge much bigger than the others? - then extend both sides
		if (maxSpecLabelSize > maxLeftLabelSize * 2)
		{
			// An on-edge extent of 20 with left side 8 raises the left side to 10, so the on-edge
			// label fits half on each side.
			maxLeftLabelSize = maxSpecLabelSize / 2;
		}
		if (maxSpecLabelSize > maxRightLabelSize * 2)
		{
			maxRightLabelSize = maxSpecLabelSize / 2;
		}

		// Pass order, with target codes first on mirrored edges; the running offsets are not reset
		// between passes, so later groups stack behind earlier ones along the direction.
		sbyte[] dirAssign = mirrored ? new sbyte[] { TARGET, ANYWHERE, CENTER, SOURCE } : new sbyte[] { SOURCE, CENTER, ANYWHERE, TARGET };
		const double LABEL_SPACE = 5;
		double leftoffset1 = 0;
		double rightoffset1 = 0;

		for (int dirAssnCnt = 0;dirAssnCnt < dirAssign.Length;++dirAssnCnt)
		{
			sbyte preferredDirection = dirAssign[dirAssnCnt];
			llleft.Clear();
			llright.Clear();
			llspec.Clear();
			it = CollectionExtensions.AsIterator(labels);
			while (it.IsEnabled())
			{
				LabelLayoutData data = (LabelLayoutData) it.GetValue();
				PreferredPlacementDescriptor lpd = data.PreferredPlacementDescriptor;
				if (Normalize(lpd) == preferredDirection)
				{
					if (lpd.IsOnEdge)
					{
						llspec.Add(data);
					}
					else if (lpd.IsLeftOfEdge ^ mirrored)
					{
						llleft.Add(data);
					}
					else
					{
						llright.Add(data);
					}
				}
			}


			// Left stack: the running offset grows (right, down) or shrinks (up, left) by each
			// label's extent plus LABEL_SPACE, and across the line the label sits on the left at
			// its preferred distance; moving right with widths 40 and 30, the labels start at x 0
			// and 45 and the offset ends at 80.
			for (int i = 0;i < llleft.Count;++i)
			{
				LabelLayoutData data = (LabelLayoutData) llleft[i];
				if (Direction.Down.Equals(movingDirection))
				{
					data.SetLocation(GetPreferredOffset(data), leftoffset1);
					leftoffset1 += data.Height + LABEL_SPACE;
				}
				else
					if (Direction.Up.Equals(movingDirection))
				{
					leftoffset1 -= data.Height;
					data.SetLocation(
						(-GetLabelWidthOrientedHeight(data, movingDirection)) - GetPreferredOffset(data),
						leftoffset1);
					leftoffset1 -= LABEL_SPACE;
				}
				else
					if (Direction.Right.Equals(movingDirection))
				{
					data.SetLocation(
						leftoffset1,
						(-GetLabelWidthOrientedHeight(data, movingDirection)) - GetPreferredOffset(data)
						);
					leftoffset1 += data.Width + LABEL_SPACE;
				}
				else
					if (Direction.Left.Equals(movingDirection))
				{
					leftoffset1 -= data.Width;
					data.SetLocation(leftoffset1, GetPreferredOffset(data));
					leftoffset1 -= LABEL_SPACE;
				}
			}

			// The right stack mirrors the left one across the edge line, with its own running
			// offset.
			for (int i = 0;i < llright.Count;++i)
			{
				LabelLayoutData data = ((LabelLayoutData) llright[i]);
				if (Direction.Down.Equals(movingDirection))
				{
					data.SetLocation(
						(-GetLabelWidthOrientedHeight(data, movingDirection)) - GetPreferredOffset(data),
						rightoffset1);
					rightoffset1 += data.Height + LABEL_SPACE;
				}
				else
					if (Direction.Up.Equals(movingDirection))
				{
					rightoffset1 -= data.Height;
					data.SetLocation(GetPreferredOffset(data), rightoffset1);
					rightoffset1 -= LABEL_SPACE;
				}
				else
					if (Direction.Right.Equals(movingDirection))
				{
					data.SetLocation(rightoffset1, GetPreferredOffset(data));
					rightoffset1 += data.Width + LABEL_SPACE;
				}
				else
					if (Direction.Left.Equals(movingDirection))
				{
					rightoffset1 -= data.Width;
					data.SetLocation(
						rightoffset1,
						(-GetLabelWidthOrientedHeight(data, movingDirection)) - GetPreferredOffset(data));
					rightoffset1 -= LABEL_SPACE;
				}
			}

			// On-edge labels start after the further of both stacks and are centered on the line,
			// and both offsets continue behind them; moving right with left 80 and right 35, such
			// a label starts at x 80.
			for (int i = 0;i < llspec.Count;++i)
			{
				LabelLayoutData data = (LabelLayoutData) llspec[i];
				if (Direction.Down.Equals(movingDirection))
				{
					double offset1 = Math.Max(leftoffset1, rightoffset1);
					data.SetLocation(-GetLabelWidthOrientedHeight(data, movingDirection) * 0.5, offset1);
					rightoffset1 = offset1 + data.Height + LABEL_SPACE;
					leftoffset1 = rightoffset1;
				}
				else
					if (Direction.Up.Equals(movingDirection))
				{
					double offset2 = Math.Min(leftoffset1, rightoffset1);
					data.SetLocation(-GetLabelWidthOrientedHeight(data, movingDirection) * 0.5, offset2 - data.Height);
					rightoffset1 = offset2 - data.Height - LABEL_SPACE;
					leftoffset1 = rightoffset1;
				}
				else
					if (Direction.Right.Equals(movingDirection))
				{
					double offset3 = Math.Max(leftoffset1, rightoffset1);
					data.SetLocation(offset3, -GetLabelWidthOrientedHeight(data, movingDirection) * 0.5);
					rightoffset1 = offset3 + data.Width + LABEL_SPACE;
					leftoffset1 = rightoffset1;
				}
				else
					if (Direction.Left.Equals(movingDirection))
				{
					double offset4 = Math.Min(leftoffset1, rightoffset1);
					data.SetLocation(offset4 - data.Width, -GetLabelWidthOrientedHeight(data, movingDirection) * 0.5);
					rightoffset1 = offset4 - data.Width - LABEL_SPACE;
					leftoffset1 = rightoffset1;
				}
			}
		}


		// The bundle's length is the larger absolute running offset and its breadth is the left
		// plus the right extent; moving right with offsets 80 and 35, maxLeft 17 and maxRight 12
		// gives 80×29.
		double leftRightSize = System.Math.Max(System.Math.Abs(leftoffset1), System.Math.Abs(rightoffset1));
		double width = movingDirection.Horizontal ? leftRightSize : maxLeftLabelSize + maxRightLabelSize;
		double height = movingDirection.Horizontal ? maxLeftLabelSize + maxRightLabelSize : leftRightSize;
		double offsetX = width / 2;
		double offsetY = height / 2;
		// For a source bundle 80 long, offset becomes 0 + 0.5 × 81 = 40.5, so its center lands
		// 40.5 along the placer.
		offset += offsetQuota * (1 + (movingDirection.Horizontal ? width : height));
		YPoint targetLocation = placer.PointAt(offset);
		YPoint nodeInnerLocation;
		YPoint nodeOuterLocation;
		YPoint relativeOrigin;
		YPoint bundleLocation;
		// The origin is given in the labels' local frame, so the MoveTo below shifts the labels by
		// one vector; the anchors are where the edge line meets the bundle's ends, relative to its
		// center, e.g. moving right at 80×29 with maxLeft 17 they are (-40, 2.5) and (40, 2.5).
		if (movingDirection.Horizontal)
		{
			if (Direction.Left.Equals(movingDirection))
			{
				double yoff = maxRightLabelSize - offsetY;
				nodeInnerLocation = new YPoint(offsetX, yoff);
				nodeOuterLocation = new YPoint(-offsetX, yoff);
				relativeOrigin = new YPoint(-leftRightSize, -maxRightLabelSize);
				bundleLocation = targetLocation.MoveBy(-offsetX, -maxRightLabelSize);
			}
			else
			{
				double yoff = maxLeftLabelSize - offsetY;
				nodeInnerLocation = new YPoint(-offsetX, yoff);
				nodeOuterLocation = new YPoint(offsetX, yoff);
				relativeOrigin = new YPoint(0, -maxLeftLabelSize);
				bundleLocation = targetLocation.MoveBy(-offsetX, -maxLeftLabelSize);
			}
		}
		else
		{
			if (Direction.Up.Equals(movingDirection))
			{
				double xoff = maxLeftLabelSize - offsetX;
				nodeInnerLocation = new YPoint(xoff, offsetY);
				nodeOuterLocation = new YPoint(xoff, -offsetY);
				relativeOrigin = new YPoint(-maxLeftLabelSize, -leftRightSize);
				bundleLocation = targetLocation.MoveBy(-maxLeftLabelSize, -offsetY);
			}
			else
			{
				double xoff = maxRightLabelSize - offsetX;
				nodeInnerLocation = new YPoint(xoff, -offsetY);
				nodeOuterLocation = new YPoint(xoff, offsetY);
				relativeOrigin = new YPoint(-maxRightLabelSize, 0);
				bundleLocation = targetLocation.MoveBy(-maxRightLabelSize, -offsetY);
			}
		}
		YDimension labelLayoutSize = new YDimension(width, height);
		LabelBundle labeling = new LabelBundle(
			relativeOrigin,
			labelLayoutSize,
			labels,
			placer.Direction,
			nodeInnerLocation,
			nodeOuterLocation);
		// The edge line (center plus inner anchor across the direction) moves to whichever of the
		// SnapDown and SnapUp results is nearer, ties going to SnapUp; with results 100 and 110, a
		// line at 103 moves by -3.
		if (grid != null)
		{
			// align label positions (center) to grid
			double gridX = bundleLocation.X;
			double gridY = bundleLocation.Y;
			if (movingDirection.Horizontal)
			{
				double tmpY = bundleLocation.Y + height * 0.5 + nodeInnerLocation.Y;
				double upperGridLine = CellSegmentManager.SnapUp(tmpY, false, grid);
				double lowerGridLine = CellSegmentManager.SnapDown(tmpY, false, grid);
				if (System.Math.Abs(lowerGridLine - tmpY) < System.Math.Abs(upperGridLine - tmpY))
				{
					gridY += lowerGridLine - tmpY;
				}
				else
				{
					gridY += upperGridLine - tmpY;
				}
			}
			else
			{
				double tmpX = bundleLocation.X + width * 0.5 + nodeInnerLocation.X;
				double upperGridLine = CellSegmentManager.SnapUp(tmpX, true, grid);
				double lowerGridLine = CellSegmentManager.SnapDown(tmpX, true, grid);
				if (System.Math.Abs(lowerGridLine - tmpX) < System.Math.Abs(upperGridLine - tmpX))
				{
					gridX += lowerGridLine - tmpX;
				}
				else
				{
					gridX += upperGridLine - tmpX;
				}
			}
			labeling.MoveTo(new YPoint ( gridX, gridY ));
		}
		else
		{
			labeling.MoveTo(bundleLocation);
		}
		return labeling;
	}

	/// <summary>
	/// Maps the three along-edge placements to the class codes; any other value is returned as its
	/// raw sbyte and compared as is against the pass order.
	/// </summary>
	private static sbyte Normalize(PreferredPlacementDescriptor lpd)
	{
		sbyte placeAlongEdge = (sbyte)lpd.PlaceAlongEdge;
		if (placeAlongEdge == ((sbyte) LabelPlacements.Anywhere))
		{
			return ANYWHERE;
		}
		if (placeAlongEdge == ((sbyte)LabelPlacements.AtSourcePort))
		{
			return SOURCE;
		}
		if (placeAlongEdge == ((sbyte)LabelPlacements.AtTargetPort))
		{
			return TARGET;
		}
		return placeAlongEdge;
	}


	/// <summary>
	/// Extent across the moving direction: height when moving horizontally, width otherwise.
	/// </summary>
	private static double GetLabelWidthOrientedHeight(LabelLayoutData data, Direction dir)
	{
		if (dir.Horizontal)
		{
			return data.Height;
		}
		return data.Width;
	}


	/// <summary>
	/// Only labels left or right of the edge keep a distance, and negative distances clamp to 0, so
	/// -4 becomes 0.
	/// </summary>
	private static double GetPreferredOffset(LabelLayoutData data)
	{
		PreferredPlacementDescriptor lpd = data.PreferredPlacementDescriptor;
		if (!lpd.IsLeftOfEdge && !lpd.IsRightOfEdge)
		{
			return 0;
		}

		return Math.Max(0, lpd.DistanceToEdge);
	}


	/// <summary>
	/// Used by SplitLabels on the full label array; labels 30×10 and 20×20 need 42.4 + 28.3 = 70.7.
	/// </summary>
	private static double GetTotalLabelSpace(LabelLayoutData[] nodeLayouts)
	{
		double result = 0;
		for (int i = 0; i < nodeLayouts.Length; ++i)
		{
			LabelLayoutData data = nodeLayouts[i];
			result += Math.Max(data.Width, data.Height) * PROPORTION;
		}
		return result;
	}


	/// <summary>
	/// List overload used for the entrance index limits, with the same √2-scaled larger side per
	/// label.
	/// </summary>
	private static double GetTotalLabelSpace(IList<object> labels)
	{
		double result = 0;
		IToggleable it = CollectionExtensions.AsIterator(labels);
		while (it.IsEnabled())
		{
			LabelLayoutData data = (LabelLayoutData) it.GetValue();
			result += Math.Max(data.Width, data.Height) * PROPORTION;
		}
		return result;
	}


	/// <summary>
	/// The path counts as too short when its length is below the label space times max(1.5, 4 -
	/// segmentCount), which is 3 for one stub, 2 for two and 1.5 from three on; a single stub of
	/// 100 with labels needing 42.4 gives 127.3, so every label goes to the center list.
	/// </summary>
	private static IList<object>[] SplitLabels(LabelLayoutData[] labels, double overallLength, int segmentCount, bool mirrored)
	{
		IList<object>[] result = new IList<object>[3];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = new ObjectArrayList();
		}

		bool totalEdgeLabelSpaceTooBig = overallLength < GetTotalLabelSpace(labels) * Math.Max(1.5, 4 - segmentCount);
		for (int j = 0; j < labels.Length; j++)
		{
			LabelLayoutData data = labels[j];
			PreferredPlacementDescriptor pld = data.PreferredPlacementDescriptor;
			if (totalEdgeLabelSpaceTooBig)
			{
				// try to allow placement freely
				result[1].Add(data);
			}
			else
			{
				// Otherwise source-side labels go to index 0 and target-side labels to index 2,
				// swapped for mirrored edges; port placements and plain source or target
				// placements are treated alike here.
				if ((pld.IsAtSourcePort || pld.IsAtSource) && !mirrored)
				{
					result[0].Add(data);
				}
				else if ((pld.IsAtTargetPort || pld.IsAtTarget) && !mirrored)
				{
					result[2].Add(data);
				}
				else if ((pld.IsAtTargetPort || pld.IsAtTarget) && mirrored)
				{
					result[0].Add(data);
				}
				else if ((pld.IsAtSourcePort || pld.IsAtSource) && mirrored)
				{
					result[2].Add(data);
				}
				else
				{
					result[1].Add(data);
				}
			}
		}

		// Each group is then sorted by PlacementComparer, which puts port labels at the outer ends
		// of the order.
		PlacementComparer modeBasedOrderComparer = new PlacementComparer(mirrored);
		for (int i = 0; i < result.Length; i++)
		{
			IList<object> constraintBasedLists = result[i];
			ListUtilities.SortWithComparer(constraintBasedLists, modeBasedOrderComparer);
		}
		return result;
	}


	/// <summary>
	/// Returns the area in which a label bundle may be moved: the bounds of the request's source and target,
	/// the bundle and the path segments, enlarged by the bundle's size on each side.
	/// </summary>
	private static YRectangle CalculateCage(PathRequest request, IList<object> pathSegments, YRectangle bundleBounds)
	{
		YRectangle sourceBounds = request.Source.Bounds;
		YRectangle targetBounds = request.Target.Bounds;
		YRectangle cage = UnionRectangles(sourceBounds, targetBounds);
		cage = UnionRectangles(cage, bundleBounds);
		IToggleable it = CollectionExtensions.AsIterator(pathSegments);
		while (it.IsEnabled())
		{
			PathSegment segment = (PathSegment) it.GetValue();
			cage = UnionRectangles(cage, segment.Bounds);
		}
		cage = new YRectangle(
			cage.X - bundleBounds.Width,
			cage.Y - bundleBounds.Height,
			cage.Width + 2 * bundleBounds.Width,
			cage.Height + 2 * bundleBounds.Height);
		return cage;
	}


	/// <summary>
	/// Smallest axis-aligned rectangle covering both; (0, 0, 10, 10) and (5, 5, 10, 10) give (0, 0,
	/// 15, 15).
	/// </summary>
	internal static YRectangle UnionRectangles(YRectangle first, YRectangle second)
	{
		double minX = Math.Min(first.X, second.X);
		double maxX = Math.Max(first.X + first.Width, second.X + second.Width);
		double minY = Math.Min(first.Y, second.Y);
		double maxY = Math.Max(first.Y + first.Height, second.Y + second.Height);
		return new YRectangle(minX, minY, maxX - minX, maxY - minY);
	}


	/// <summary>
	/// Generates the path segments along which labels are placed.
	/// </summary>
	/// <param name="path">The search <c>Path</c> that provides the cell entrances.</param>
	/// <returns>A list of <see cref="T:PolylineEdgeLabelPlacer.PathSegment" /> instances that represent the parts of the <c>path</c>.</returns>
	private static IList<object> GetPathStubs(Path path)
	{
		// generate path segments from path entrances
		YList placers = new YList();
		// A null path yields an empty list.
		if (path == null)
		{
			return placers;
		}

		// set up clipping for orthogonal intervals at corners
		ObjectArrayList entrances = path.GetEntrances();
		Direction prevEnt = null;
		OrthogonalInterval prevInt = null;
		// Walking backwards, an entrance whose direction equals the next one's and whose interval
		// overlaps it is narrowed to the overlap; prevInt takes the narrowed interval, so
		// narrowing carries back through a straight run.
		for (int i = ((entrances.Count) - 1); i >= 0; --i)
		{
			CellEntrance e = (CellEntrance) entrances[i];
			Direction enterDir = e.EnterDirection;
			OrthogonalInterval interval = e.EnterInterval;
			if (enterDir != null && enterDir.Equals(prevEnt) && interval.Intersects(prevInt, 0))
			{
				OrthogonalInterval ni = OrthogonalInterval.CalculateIntersection(prevInt, interval);
				e.EnterInterval = ni;
			}
			prevEnt = enterDir;
			prevInt = e.EnterInterval;
		}

		// Each consecutive pair whose first entrance has an enter interval yields one to three
		// segments; the last entrance only serves as the second of a pair.
		for (int i = 0; i < entrances.Count; ++i)
		{
			CellEntrance e = (CellEntrance) entrances[i];
			if (e.EnterInterval != null && i < ((entrances.Count) - 1))
			{
				CellEntrance e2 = (CellEntrance) entrances[i + 1];
				GeneratePathStubEntriesFromPair(e, e2, placers);
			}
		}
		return placers;
	}


	/// <summary>
	/// Turns the move between two cell entrances into straight segments: side 1 runs in the first
	/// direction, side 2 adds a sideways jog for U-turns or straight moves without overlap, and
	/// side 3 runs in the second direction unless the move is a straight overlap.
	/// </summary>
	private static void GeneratePathStubEntriesFromPair(
		CellEntrance firstEntrance,
		CellEntrance secondEntrance,
		YList segments)
	{
		OrthogonalInterval oe1 = firstEntrance.EnterInterval;
		OrthogonalInterval oe2 = secondEntrance.EnterInterval;
		Direction od1 = firstEntrance.EnterDirection;
		Direction od2 = secondEntrance.EnterDirection;
		PathSegment prevPS = !segments.IsEmpty()
			? (PathSegment) segments.Last
			: null;

		// A previous segment in another direction cannot be extended, so side 1 starts a new
		// segment.
		if (prevPS != null && prevPS.Direction != od1)
		{
			prevPS = null;
		}
		// leadsAroundTurn means the two intervals differ in orientation; parallel and antiParallel
		// both need the same direction and differ only in whether the intervals overlap.
		bool leadsAroundTurn = oe2.Vertical != oe1.Vertical;
		bool doesUTurn = od1.Mirror == od2;
		bool parallel = od1 == od2 && oe1.Intersects(oe2, 0);
		bool antiParallel = od1 == od2 && !oe1.Intersects(oe2, 0);

		// side 1
		PartitionCell.PartitionCellBorder prev1 =
			PartitionCell.PartitionCellBorder.ValueOfEnterDirection(od1.TurnCW);
		// side1 is the range of the cell border chosen by the clockwise-turned first direction.
		Interval side1 = firstEntrance.Cell.CreateBorderInterval(prev1).Range;
		Interval interval1 = oe1.Range;
		Interval uni = leadsAroundTurn ? Interval.CalculateUnion(oe2.Range, oe1.Location) : side1;
		// Side 1 length: at a turn it reaches the center of the next interval (union size minus
		// half its size), on a straight overlap it covers the whole extent, and otherwise half the
		// border; a turn with union 0..40 and next interval 20..40 gives 40 - 10 = 30.
		double s1 = leadsAroundTurn ? uni.Size - oe2.Size / 2 : parallel ? uni.Size : uni.Size / 2;
		YRectangle yr = od1.Vertical
			? Interval.CalculateSpanningRectangle(interval1, uni)
			: Interval.CalculateSpanningRectangle(uni, interval1);
		// Consecutive segments in the same direction merge into one through Extend.
		if (prevPS != null)
		{
			prevPS.Extend(yr, s1);
		}
		else
		{
			segments.Add(new PathSegment(od1, yr, s1));
		}

		// side 2
		if (doesUTurn || antiParallel)
		{
			interval1 = side1;
			uni = Interval.CalculateUnion(oe1.Range, oe2.Range);
			// The jog's length is the distance between the interval centers, so centers 10 and 35
			// give 25, in the direction chosen by ChooseTurnDirection.
			s1 = Math.Abs(oe1.Range.Center - oe2.Range.Center);
			Direction dir1 =
				EdgeCellInfo.ChooseTurnDirection(oe1, oe2, od1);
			YRectangle r = dir1.Vertical
				? Interval.CalculateSpanningRectangle(interval1, uni)
				: Interval.CalculateSpanningRectangle(uni, interval1);
			segments.Add(new PathSegment(dir1, r, s1));
		}

		// side 3
		if (!parallel)
		{
			// Side 3 runs from the current interval to the next entrance's location, with length
			// equal to the union minus half the interval; its cross extent is the next interval.
			uni = Interval.CalculateUnion(interval1, oe2.Location);
			s1 = uni.Size - interval1.Size / 2;
			interval1 = oe2.Range;
			YRectangle r = od2.Vertical
				? Interval.CalculateSpanningRectangle(interval1, uni)
				: Interval.CalculateSpanningRectangle(uni, interval1);
			segments.Add(new PathSegment(od2, r, s1));
		}
	}


	private static Node CreateNode(LayoutGraph layoutGraph, PolylineRoutingContext routingContext, YRectangle bounds)
	{
		return CreateNode(
			layoutGraph,
			routingContext,
			bounds.X,
			bounds.Y,
			bounds.Width,
			bounds.Height
			);
	}


	private static Node CreateNode(LayoutGraph layoutGraph, PolylineRoutingContext routingContext, double x,
		double y, double width, double height)
	{
		// Temporary nodes are virtual nodes created at the origin and then sized and placed;
		// PlaceEdgeLabels removes the ones it lists after the layout.
		Node node = routingContext.CreateVirtualNode(YPoint.Origin);
		layoutGraph.SetSize(node, width, height);
		layoutGraph.SetLocation(node, x, y);
		return node;
	}


	/// <summary>
	/// Moves the label bundle nodes within their cages while avoiding the blocked regions.
	/// </summary>
	private sealed class ComponentRoutingLayout : PartialLayout
	{
		/// <summary>
		/// Bundle node to its list of blocked rectangles, the source and target bounds kept in
		/// PlaceEdgeLabels.
		/// </summary>
		private readonly INodeMap blockedRegionsMap;
		private readonly Grid grid;
		/// <summary>
		/// Bundle node to its LabelBundle; the same map marks the affected nodes.
		/// </summary>
		private readonly INodeMap bundleMap;

		public ComponentRoutingLayout(INodeMap blockedRegionsMap, Grid grid, INodeMap bundleMap)
			: base(null)
		{
			this.blockedRegionsMap = blockedRegionsMap;
			this.grid = grid;
			this.bundleMap = bundleMap;
		}


		/// <summary>
		/// Returns the cage for the given component nodes.
		/// </summary>
		internal override YRectangle GetCage(NodeList componentNodes)
		{
			// The component's first node is used to look up the bundle; a node without a bundle
			// gives no cage.
			LabelBundle bundle = GetBundleForNode(componentNodes.FirstNode());
			if (bundle != null)
			{
				return bundle.cage;
			}
			return null;
		}


		/// <summary>
		/// Returns the blocked regions for the given component nodes.
		/// </summary>
		internal override IList<object> GetBlockedRegions(NodeList componentNodes)
		{
			return (IList<object>) blockedRegionsMap.Get(componentNodes.FirstNode());
		}


		/// <summary>
		/// Returns the spacing value of the grid or 0.
		/// </summary>
		internal override double GetSpacing(NodeList componentNodes)
		{
			if (grid != null)
			{
				return grid.Spacing;
			}
			return 0;
		}


		/// <summary>
		/// Orientation follows the bundle's moving direction; nodes without a bundle count as not
		/// horizontal.
		/// </summary>
		internal override bool HasHorizontalOrientation(NodeList componentNodes)
		{
			LabelBundle bundle = GetBundleForNode(componentNodes.FirstNode());
			return bundle != null && bundle.Direction.Horizontal;
		}


		internal LabelBundle GetBundleForNode(Node node)
		{
			return (LabelBundle) bundleMap.Get(node);
		}
	}


	/// <summary>
	/// Marks the nodes that are contained in the given map as affected.
	/// </summary>
	private sealed class NodeFlagDataProvider : DataProviderAdapter
	{
		private readonly INodeMap nodeMap;

		public NodeFlagDataProvider(INodeMap nodeMap)
		{
			this.nodeMap = nodeMap;
		}


		/// <summary>
		/// A holder counts as affected exactly when the map holds a non-null value for it.
		/// </summary>
		public override bool GetBool(object dataHolder)
		{
			return nodeMap.Get(dataHolder) != null;
		}
	}


	/// <summary>
	/// A group of labels that are placed together at one part of an edge path.
	/// </summary>
	internal class LabelBundle
	{
		private readonly IList<object> labels;
		private readonly Direction direction;
		/// <summary>
		/// Set by PlaceEdgeLabels after construction: the request the bundle sits on, the route it
		/// belongs to (used to split the request and for source and target bounds), and the cage
		/// used by the layout.
		/// </summary>
		internal PathRequest request;
		internal SegmentedPathRequest routeInfo;
		internal YRectangle cage;
		private YDimension size;
		/// <summary>
		/// Starts in the labels' local frame and changes only through MoveTo.
		/// </summary>
		private YPoint origin;
		/// <summary>
		/// Offsets from the bundle center where the edge line enters (start) and leaves (end) the
		/// bundle, used as port candidate positions.
		/// </summary>
		private readonly YPoint startAnchor;
		private readonly YPoint endAnchor;

		internal LabelBundle(YPoint origin, YDimension size, IList<object> labels, Direction direction, YPoint startAnchor, YPoint endAnchor)
		{
			this.size = size;
			this.origin = origin;
			this.labels = labels;
			this.direction = direction;
			this.startAnchor = startAnchor;
			this.endAnchor = endAnchor;
		}

		internal virtual IList<object> Labels
		{
			get { return labels; }
		}

		public virtual YDimension Size
		{
			get { return size; }
		}

		public virtual YPoint Origin
		{
			get { return origin; }
		}

		public virtual Direction Direction
		{
			get { return direction; }
		}

		public virtual YPoint StartAnchor
		{
			get { return startAnchor; }
		}

		public virtual YPoint EndAnchor
		{
			get { return endAnchor; }
		}

		/// <summary>
		/// Moves the bundle and all of its labels to the given location.
		/// </summary>
		internal virtual void MoveTo(YPoint location)
		{
			// The shift from the current origin is added to each label's bounding-box location
			// before origin becomes location; moving origin (0, -17) to (200, 83) shifts the
			// labels by (200, 100).
			double dx = location.X - origin.X;
			double dy = location.Y - origin.Y;
			IToggleable it = CollectionExtensions.AsIterator(labels);
			while (it.IsEnabled())
			{
				LabelLayoutData label = (LabelLayoutData) it.GetValue();
				YPoint labelLocation = label.Bounds.BoundingBox.Location;
				label.SetLocation(labelLocation.X + dx, labelLocation.Y + dy);
			}
			origin = location;
		}
	}


	/// <summary>
	/// A straight part of an edge path with its moving direction and the area it covers.
	/// </summary>
	private class PathSegment
	{
		private readonly Direction direction;
		private YRectangle bounds;
		/// <summary>
		/// length is the usable stretch ending at the segment's far end; startOffset is the rest of
		/// the extent before it and is fixed at construction.
		/// </summary>
		internal double length;
		private double startOffset;

		internal PathSegment(Direction direction, YRectangle bounds, double length)
		{
			this.direction = direction;
			this.bounds = bounds;
			this.length = length;
			// A right-moving segment 40 wide with length 30 gets startOffset 10.
			this.startOffset = (direction.Horizontal ? bounds.Width : bounds.Height) - length;
		}

		public virtual Direction Direction
		{
			get { return direction; }
		}

		public virtual YRectangle Bounds
		{
			get { return bounds; }
		}

		public virtual double Length
		{
			get { return length; }
		}

		/// <summary>
		/// Extend widens the bounds and adds to the length but leaves startOffset unchanged.
		/// </summary>
		public virtual void Extend(YRectangle rectangle, double additionalLength)
		{
			bounds = UnionRectangles(bounds, rectangle);
			length += additionalLength;
		}

		/// <summary>
		/// Offsets count from startOffset in the moving direction on the centerline; with X 100,
		/// width 40 and startOffset 10, PointAt(5) gives x 115 moving right and 125 moving left.
		/// </summary>
		internal virtual YPoint PointAt(double offset)
		{
			if (direction.Horizontal)
			{
				return new YPoint(
					direction == Direction.Right
						? bounds.X + startOffset + offset
						: bounds.X + bounds.Width - startOffset - offset,
					bounds.Y + bounds.Height / 2);
			}
			double y = direction == Direction.Down
				? bounds.Y + startOffset + offset
				: bounds.Y + bounds.Height - startOffset - offset;
			return new YPoint(bounds.X + bounds.Width / 2, y);
		}
	}


	/// <summary>
	/// Compares labels based on their preferred placement:
	/// source port labels come first, source labels second,
	/// other labels third, target labels fourth and target port labels fifth.
	/// The order is reversed for mirrored edges.
	/// </summary>
	private class PlacementComparer : System.Collections.Generic.IComparer<object>
	{
		private readonly bool mirrored;

		internal PlacementComparer(bool mirrored)
		{
			this.mirrored = mirrored;
		}

		/// <summary>
		/// Only placement ranks are compared, so labels with the same rank compare equal.
		/// </summary>
		public virtual int Compare(object edge1, object edge2)
		{
			LabelLayoutData data1 = (LabelLayoutData) edge1;
			int modeData1 = GetModeFromDescriptor(data1.PreferredPlacementDescriptor);

			LabelLayoutData data2 = (LabelLayoutData) edge2;
			int modeData2 = GetModeFromDescriptor(data2.PreferredPlacementDescriptor);

			return Comparers.CompareInts(modeData1, modeData2);
		}


		private int GetModeFromDescriptor(PreferredPlacementDescriptor descriptor)
		{
			// Checks run source port, source, target, target port, so a descriptor matching
			// several gets the first rank; mirroring maps rank r to 4 - r.
			if (descriptor.IsAtSourcePort)
			{
				if (!mirrored)
				{
					return 0;
				}
				return 4;
			}
			if (descriptor.IsAtSource)
			{
				if (!mirrored)
				{
					return 1;
				}
				return 3;
			}
			if (descriptor.IsAtTarget)
			{
				if (!mirrored)
				{
					return 3;
				}
				return 1;
			}
			if (descriptor.IsAtTargetPort)
			{
				if (!mirrored)
				{
					return 4;
				}
				return 0;
			}
			return 2;
		}
	}
}
