using System;
using System.Collections;
using System.Collections.Generic;
using Point = zaldaNia.Algorithms.Geometry.YPoint;
using Rectangle = zaldaNia.Algorithms.Geometry.YRectangle;
using Dimension = zaldaNia.Algorithms.Geometry.YDimension;
using YPointPath = zaldaNia.Algorithms.Geometry.YPointPath;
using YList = zaldaNia.Algorithms.YList;
using EdgeList = zaldaNia.Algorithms.EdgeList;
using NodeList = zaldaNia.Algorithms.NodeList;
using zaldaNia.Algorithms.Util;
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;
using zaldaNia.Algorithms;
using IDataProvider = zaldaNia.Algorithms.IDataProvider;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Determines the port candidates to be used for each edge incident to regular nodes.
	/// </summary>
	/// <remarks>
	/// <para>
	/// After the core layout has been applied, this stage chooses for each edge end a port candidate from
	/// the port candidate collections of the edge, the <see cref="PortCandidateSet"/> of the node or the
	/// <see cref="PortConstraint"/> of the edge, and moves the port accordingly. The candidates of a node
	/// are distributed among its edges with respect to their costs and their number of allowed connections.
	/// </para>
	/// <para>
	/// Edges that share a port group id at a node get a common candidate.
	/// </para>
	/// <para>
	/// If <see cref="PathCorrection"/> is enabled, the edge paths close to the nodes are rerouted with a
	/// <see cref="ChannelEdgeRouter"/> instead of only moving the ports.
	/// </para>
	/// </remarks>
	public class PortPlacementStage : LayoutStageBase
	{

		/// <summary>
		/// Divisor used twice on the way to the enlarged-node margin: once in GetNodeSpacing and
		/// again in CreateDummyNode.
		/// </summary>
		private static readonly double Sqrt2 = Math.Sqrt(2);

		/// <summary>
		/// Tolerance for "lies on the border" tests. It also pads node bounds in
		/// FindExtendedIntersection, so end points lying exactly on a border still intersect.
		/// </summary>
		private const double Epsilon = 0.001; // "delta" for geometric operations
		private const double DefaultMargin = 50; // default group node margin: This should be (almost) enough

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="coreLayouter">
		/// the layout algorithm that will be applied.
		/// </param>
		public PortPlacementStage(ILayoutAlgorithm coreLayouter = null) : base(coreLayouter)
		{
			// PathCorrection hands the rerouting to this router. Its affected-edges key is how
			// ApplyPathAwareLayout limits routing to the marked edges.
			pathRouter = new ChannelEdgeRouter();
			affectedEdgesKey = ChannelEdgeRouter.AffectedEdgesDpKey;
		}

		private ILayoutAlgorithm pathRouter;

		private object affectedEdgesKey;

		/// <summary>
		/// Applies the core layout and assigns the chosen port candidates to the edges.
		/// </summary>
		/// <param name="graph">the layout graph</param>
		public override void ApplyLayout(LayoutGraph graph)
		{
			// With no edges there is nothing to place, so only the core layout runs.
			if (graph.EdgeCount == 0)
			{
				ApplyLayoutCore(graph);
				return;
			}
			IDataProvider sourceCandidates = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
			IDataProvider spccs = graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
			IDataProvider tpccs = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
			IDataProvider spcs = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			IDataProvider tpcs = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			IDataProvider spgids = graph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
			IDataProvider tpgids = graph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);

			// Without candidate sets, candidate collections, constraints or port group ids this
			// stage has no input and only runs the core layout.
			if (sourceCandidates == null && spccs == null && tpccs == null && spcs == null && tpcs == null && spgids == null && tpgids == null)
			{
				ApplyLayoutCore(graph);
				return;
			}

			// The state must be built before the core layout runs. It records the current port
			// locations of strong constraints and installs its own grouping and
			// candidate-collection providers, which stay in place until RestoreDataProviders.
			PortPlacementState helper = new PortPlacementState(graph);

			ApplyLayoutCore(graph);

			HashMap nodeToDictionaryMap = null;
			// These read the same keys as spgids and tpgids. The map is only created when at least
			// one of them exists, and UpdatePortGroupMap only writes to it in that case.
			IDataProvider ssgids = graph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
			IDataProvider stgids = graph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);
			if (ssgids != null || stgids != null)
			{
				nodeToDictionaryMap = new HashMap();
			}

			// Nodes with degree zero are skipped because no chooser is needed for them.
			for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node n = nc.Node;
				if (n.Degree != 0)
				{
					// The chooser is created once per node, so the remaining connection counts are
					// shared by all edges of this node and used up in the sorted order below.
					PortCandidateChooser pcs = GetPortCandidateSet(graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey), n);
					// Edges are processed in border order, side by side and along each side, so
					// candidates with limited connections go to edges in a stable order around the
					// node.
					for (IEdgeCursor ec = GetEdgesSortedInSpecialOrder(n, graph).Edges(); ec.Ok; ec.Next())
					{
						Edge e = ec.Edge;
						bool isOutEdge = e.Source == n;
						// The result may be null. In that case the edge keeps its current port
						// unless a port group assigns one later.
						PortCandidate candidate = FindPortCandidate(e, graph, pcs, isOutEdge, helper);
						if (candidate != null)
						{
							if (isOutEdge)
							{
								helper.AddSourceCandidate(e, candidate);
							}
							else
							{
								helper.AddTargetCandidate(e, candidate);
							}
						}
						UpdatePortGroupMap(n, e, nodeToDictionaryMap, isOutEdge ? ssgids : stgids);

						// A self loop shows up once at this node but has two ends here. The target
						// end is chosen from the same chooser, so it uses up a second connection.
						if (e.SelfLoop) // add duplicate (and assign opposite candidate)
						{
							PortCandidate opCandidate = FindPortCandidate(e, graph, pcs, false, helper);
							if (opCandidate != null)
							{
								helper.AddTargetCandidate(e, opCandidate);
							}
						}
					}
				}
			}

			// Port groups are resolved after every edge has its own candidate, so a group can
			// override the individual choices.
			ApplyGroupedCandidates(graph, helper, nodeToDictionaryMap);

			// With path correction the ends are rerouted through enlarged copies of the nodes. The
			// order matters: split edges, route them, splice them back, then drop the bends the
			// splicing made collinear.
			if (PathCorrection)
			{
				CorrectPathsForNodeSize(graph, helper);
				ApplyPathAwareLayout(graph, helper);
				AssembleSplittedEdges(graph, helper);
				new RemoveCollinearBendsStage().ApplyLayout(graph);
			}
			else
			{
				for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					Edge e = ec.Edge;
					PortCandidate sourceCandidate = helper.GetSourceCandidate(e);
					if (sourceCandidate != null) 
					{
						ApplyPortCandidate(e, e.Source, sourceCandidate, graph, true);
					}
					PortCandidate targetCandidate = helper.GetTargetCandidate(e);
					if (targetCandidate != null) 
					{
						ApplyPortCandidate(e, e.Target, targetCandidate, graph, false);
					}
				}
			}
			// This must run on every path that created the helper, because it puts back the
			// providers the constructor replaced.
			helper.RestoreDataProviders();
		}

		/// <summary>
		/// Gives every port group with two or more edges at a node one shared candidate. A fixed
		/// candidate in the group is preferred, otherwise the first edge's candidate decides.
		/// </summary>
		private void ApplyGroupedCandidates(LayoutGraph graph, PortPlacementState helper, HashMap nodeToDictionaryMap)
		{
			if (nodeToDictionaryMap != null && !nodeToDictionaryMap.IsEmpty())
			{
				// iterate over all nodes
				for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;

					NodeEdgeGroups pgi = (NodeEdgeGroups) nodeToDictionaryMap[node];

					if (pgi != null) 
					{
						// iterate over all port group ids
						IToggleable iterator = CollectionExtensions.AsIterator<object>(pgi.entries.Keys);
						while (iterator.IsEnabled())
						{
							object portGroupId = iterator.GetValue();
							// get the edges which end at the node
							// and are associated with the key
							EdgeList edgesOfGroup =
									(EdgeList)pgi.entries[portGroupId];

							// for port groups with more than one edge we can 
							// apply "common side placement" rule
							if (edgesOfGroup.Count > 1) 
							{
								Edge e = edgesOfGroup.FirstEdge();
								PortCandidate candidate = null;

								// find a fixed constraint if there is one
								for (IEdgeCursor ec = edgesOfGroup.Edges(); ec.Ok; ec.Next())
								{
									Edge current = ec.Edge;

									PortCandidate edgeCandidate = current.Source == node ? helper.GetSourceCandidate(current) : helper.GetTargetCandidate(current);

									// the first port constraint for this key
									// will be remembered
									// the candidate of the first edge can be reassigned if
									// there is a fixed constraint
									if (candidate == null || (edgeCandidate != null && edgeCandidate.Fixed))
									{
										e = current;
										candidate = edgeCandidate;
									}
									// we have found a fixed constraint so there is no chance
									// to find a better one
									if ((candidate != null) && candidate.Fixed)
									{
										break;
									}
								}

								// This point is only reached when no edge of the group got a
								// candidate. The current port of the first edge is kept, and its
								// direction comes from the border side the path crosses.
								if (candidate == null)
								{
									// we didn't find any constraint at all we will create a
									// candidate that preserves the current port positions
									Point portPos = e.Source == node ? graph.GetSourcePointRel(e) : graph.GetTargetPointRel(e);
									Point nodeLoc = ComputeEndPointOnBorder(e, graph, e.Source == node);
									// ComputeEndPointOnBorder may return null if the path never
									// meets the padded bounds. The end point is used in that case.
									if (nodeLoc == null)
									{
										nodeLoc = e.Source == node ? graph.GetSourcePointAbs(e) : graph.GetTargetPointAbs(e);
									}
									int direction = GetSideOfPoint(graph.GetBoundingBox(node), nodeLoc);
									candidate = PortCandidate.CreateCandidate(portPos.X, portPos.Y, (PortDirections)direction, 0);
								} 
								else if (!candidate.Fixed)
								{
									// we can't preserve the current ports but the direction
									// is useful
									Point portPos = e.Source == node ? graph.GetSourcePointRel(e) : graph.GetTargetPointRel(e);
									candidate = PortCandidate.CreateCandidate(portPos.X, portPos.Y, candidate.Direction, 0);
								}

								// apply candidate to edges
								for (IEdgeCursor ec = edgesOfGroup.Edges(); ec.Ok; ec.Next())
								{
									e = ec.Edge;
									if (e.Source == node) 
									{
										helper.AddSourceCandidate(e, candidate);
									}
									else 
									{
										helper.AddTargetCandidate(e, candidate);
									}
								}
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Groups edges of a node by port group id. Edges with a null id are ignored. Each edge is
		/// added once per visit, and a self loop is visited once.
		/// </summary>
		private void UpdatePortGroupMap(Node node, Edge edge, HashMap nodeToDictionaryMap, IDataProvider groupIds)
		{
			if (groupIds != null)
			{
				object key = groupIds.Get(edge);
				if (key != null)
				{
					if (!nodeToDictionaryMap.ContainsKey(node))
						nodeToDictionaryMap[node] = new NodeEdgeGroups();
					IDictionary<object, object> map = ((NodeEdgeGroups)nodeToDictionaryMap[node]).entries;
					if (!map.ContainsKey(key))
						map[key] = new EdgeList();
					((EdgeList) map[key]).Add(edge);
				}
			}
		}

		/// <summary>
		/// Corrects all edge paths. Changed edges will be marked as processed
		/// in the stage helper.
		/// </summary>
		/// <param name="graph">the layout graph</param>
		/// <param name="helper">the stage helper</param>
		private static void CorrectPathsForNodeSize(LayoutGraph graph, PortPlacementState helper)
		{
			NodeList nl = new NodeList(graph.GetNodeCursor());
			for (INodeCursor nc = nl.Nodes(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				// Null means no edge at this node has a candidate, so this node needs no enlarged
				// copy.
				Node n2 = helper.CreateDummyNode(node, graph);
				if (n2 != null)
				{
					INodeLayout node2Layout = graph.GetLayout(n2);
					EdgeList repEdges = new EdgeList(node.GetEdgeCursor());
					for (IEdgeCursor ec = repEdges.Edges(); ec.Ok; ec.Next())
					{
						Edge e = ec.Edge;
						// With overlapping end nodes the clip below has nothing meaningful to cut,
						// so such edges are rerouted as a whole.
						if (!e.SelfLoop && !Rectangle.Intersects(
							graph.GetBoundingBox(e.Source),
							graph.GetBoundingBox(e.Target)))
						{
							IEdgeLayout el = graph.GetLayout(e);
							if (node.Equals(e.Source) && helper.HasSourceCandidate(e)
								&& !helper.IsProcessed(e))
							{
								YPointPath path = LayoutGraphUtilities.ClipEdgePathOnBounds(el, node2Layout,
									graph.GetNodeLayout(e.Target), 0);
								// The clip against the enlarged copy gives the point where the
								// path leaves it. An empty path means the edge lies entirely
								// within, so it is rerouted instead of split.
								Point start = path.Length() > 0 ? path.First : null;
								if (start == null)
								{
									helper.MarkProcessed(e);
									helper.RemoveDummyEdge(e, graph);
								}
								else
								{
									// A 1x1 node at the exit point becomes the far end of the
									// short connector edge.
									Node v = helper.CreateNodeAt(graph, start);
									helper.ReconnectToDummy(e, node, node2Layout, v, graph);
								}
							}
							else if (e.Target.Equals(node) && helper.HasTargetCandidate(e)
								&& !helper.IsProcessed(e))
							{
								YPointPath path = LayoutGraphUtilities.ClipEdgePathOnBounds(el,
									graph.GetNodeLayout(e.Source), node2Layout, 0);
								Point end = path.Length() > 0 ? path.Last : null;
								if (end == null)
								{
									helper.MarkProcessed(e);
									helper.RemoveDummyEdge(e, graph);
								}
								else
								{
									Node v = helper.CreateNodeAt(graph, end);
									helper.ReconnectToDummy(e, node, node2Layout, v, graph);
								}
							}
						}
						else
						{
							// mark it for reroute
							helper.MarkProcessed(e);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reroutes the edges marked by <see cref="CorrectPathsForNodeSize"/> with the path router
		/// while all other edges are hidden.
		/// </summary>
		/// <param name="graph">the layout graph</param>
		/// <param name="helper">the stage helper</param>
		private void ApplyPathAwareLayout(LayoutGraph graph, PortPlacementState helper)
		{
			ILayoutAlgorithm worker = coreLayout();
			// coreLayout always returns the router created in the constructor.
			if (worker == null)
			{
				return;
			}

			LayoutGraphHider lgh = new LayoutGraphHider(graph);
			for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge ee = ec.Edge;
				if (!helper.IsProcessed(ee))
				{
					lgh.Hide(ee);
				}
			}

			// prevent routing of all edges other than those affected.
			IDataProvider oldProvider = null;
			object oldKey = routingKey();
			if (oldKey != null)
			{
				oldProvider = graph.GetDataProvider(oldKey);
				graph.AddDataProvider(oldKey, helper.ProcessedEdges);
			}

			worker.ApplyLayout(graph);

			if (oldProvider != null)
			{
				graph.AddDataProvider(oldKey, oldProvider);
			}
			else
			{
				graph.RemoveDataProvider(oldKey);
			}
			lgh.UnhideEdges();
		}

		/// <summary>
		/// Puts together the splitted edges to form a single edge again. 
		/// 
		/// Also removes special nodes used during the previous operations from the graph.
		/// </summary>
		/// <param name="graph">the layout graph</param>
		/// <param name="helper">the stage helper</param>
		private static void AssembleSplittedEdges(LayoutGraph graph, PortPlacementState helper)
		{
			for (IEdgeCursor ec = helper.DummyEdges.Edges(); ec.Ok; ec.Next())
			{
				Edge e = ec.Edge;
				EdgeOrigin deh = helper.GetEdgeOrigin(e);
				bool isSource = deh.IsSourceSide();
				Edge original = deh.GetOriginalEdge();
				YList origPts = graph.GetPointList(original);
				YList subPts = graph.GetPointList(e);
				// This reads the direction at the enlarged-node end of the connector, which is the
				// end opposite to isSource.
				int orientation = helper.GetCandidateSideDirection(graph, e, isSource);
				Point origOverride = (Point) helper.originalSourcePoints.Get(e);
				Point subOverride = (Point) helper.originalTargetPoints.Get(e);
				Point subEndPoint = origOverride != null ? origOverride : graph.GetTargetPointAbs(e);
				Point origEndPoint = subOverride != null ? subOverride : graph.GetSourcePointAbs(e);
				if (isSource)
				{
					IList<object> remainings = ComputeSublist(graph, original, original.Source, helper);
					// These bends were inside the enlarged node and are superseded by the routed
					// connector.
					origPts.RemoveAll(remainings);
					Point origEndNodeLoc = graph.GetSourcePointAbs(original);
					AddAllBetweenPoints(subEndPoint, origPts, subPts, origEndNodeLoc, orientation, true);
					// The connector runs from the node outward. Reversing it and then inserting
					// each point at index 0 leaves its points in node-to-outside order at the
					// front of the path.
					subPts.Reverse();
					for (IToggleable iterator = subPts.GetForwardIterator(); iterator.IsEnabled();)
					{
						Point point = (Point) iterator.GetValue();
						origPts.Insert(0, point);
					}
					graph.SetPoints(original, origPts);
					graph.SetSourcePointAbs(original, origEndPoint);
				}
				else
				{
					IList<object> remainings = ComputeSublist(graph, original, original.Target, helper);
					origPts.RemoveAll(remainings);
					Point origEndNodeLoc = graph.GetTargetPointAbs(original);
					AddAllBetweenPoints(origEndPoint, origPts, subPts, origEndNodeLoc, orientation, false);
					origPts.AddAll(subPts);
					graph.SetPoints(original, origPts);
					graph.SetTargetPointAbs(original, subEndPoint);
				}
				graph.RemoveEdge(e);
			}
			for (INodeCursor nc = helper.DummyNodes.Nodes(); nc.Ok; nc.Next())
			{
				Node n = nc.Node;
				graph.RemoveNode(n);
			}
		}

		internal static Point GetEdgeEndPointRel(Edge edge, LayoutGraph graph, bool atSource)
		{
			if (!atSource)
			{
				return graph.GetTargetPointRel(edge);
			}
			else
			{
				return graph.GetSourcePointRel(edge);
			}
		}

		/// <summary>
		/// Joins the routed connector points with the remaining outer bends. At the source side
		/// both lists are reversed first, so the same code can treat the join as the end of the
		/// path, and they are reversed back at the end.
		/// </summary>
		private static void AddAllBetweenPoints(Point endPoint, YList points, YList subPoints, Point nodeLocation, int direction, bool atSource)
		{
			// With an empty connector only the end point is added, at the front for the source
			// side or at the back for the target side.
			if (subPoints.IsEmpty())
			{
				if (atSource)
				{
					points.Insert(0, endPoint);
				}
				else
				{
					points.Add(endPoint);
				}
				return;
			}

			if (atSource)
			{
				points.Reverse();
				subPoints.Reverse();
			}
			SameOrientationCapping(endPoint, subPoints, direction);

			Point topEndleftPoint = (Point)subPoints.First;
			Point bottomendrightPoint = points.IsEmpty() ? endPoint : (Point) points.Last;

			// ROUTE to the next vertex
			if (LayoutSideForPointComparison(topEndleftPoint, endPoint, direction))
			{
				// If the three points line up on the side axis, the segment is already straight
				// and no corner is added.
				if (!IsRouteCase(endPoint, topEndleftPoint, bottomendrightPoint, direction))
				{
					ObjectArrayList usedNodePoints = new ObjectArrayList();
					ObjectArrayList artificialPoints = new ObjectArrayList();
					if (points.IsEmpty())
					{
						subPoints.Remove(topEndleftPoint);
						Point artificialPoint = CornerFromPoints(topEndleftPoint, bottomendrightPoint, nodeLocation, direction);
						artificialPoints.Add(artificialPoint);
					}
					else
					{
						Point lastNodePoint = null;
						for (IToggleable iterator = points.GetForwardIterator(); iterator.IsEnabled();)
						{
							Point current = (Point) iterator.GetValue();
							if (lastNodePoint == null)
							{
								if (IsSameSideForPointComparison(current, topEndleftPoint, direction))
								{
									lastNodePoint = current;
								}
								else
								{
									lastNodePoint = nodeLocation;
								}
							}
							else if (IsSameSideForPointComparison(current, topEndleftPoint, direction))
							{
								usedNodePoints.Add(lastNodePoint);
							}
							else if (IsOppositeSideForPointComparison(current, topEndleftPoint, direction))
							{
								subPoints.Remove(topEndleftPoint);
								// The corner lies on the line from lastNodePoint to current, at
								// the connector's level.
								Point artificialPoint = CornerFromPoints(topEndleftPoint, lastNodePoint, current, direction);
								artificialPoints.Add(artificialPoint);
							}
						}
					}
					for (IToggleable iterator = artificialPoints.AsObjectCollection(); iterator.IsEnabled();)
					{
						Point ap = (Point) iterator.GetValue();
						points.Add(ap);
					}

					// The node points are removed after the corners are added, so the corners
					// replace the bends that the connector now covers.
					for (IToggleable iterator = usedNodePoints.AsObjectCollection(); iterator.IsEnabled();)
					{
						Point nodePoint = (Point) iterator.GetValue();
						points.Remove(nodePoint);
					}
				}
			}
			else
			{ // add the regular point
				points.Add(endPoint);
			}

			if (atSource)
			{
				points.Reverse();
				subPoints.Reverse();
			}
		}

		/// <summary>
		/// Side codes are 1 top, 2 bottom, 4 right and 8 left, and y grows downward. This is true
		/// when the second point lies beyond the first point towards that side.
		/// </summary>
		private static bool LayoutSideForPointComparison(Point first, Point second, int direction)
		{
			// == TOP BOTTOM RIGHT
			if ((direction == 1 && second.Y < first.Y) ||
				(direction == 2 && second.Y > first.Y) ||
				(direction == 4 && second.X > first.X))
			{
				return true;
			}
			// == LEFT
			return direction == 8 && second.X < first.X;
		}

		/// <summary>
		/// This is true when the connector start, the outer bend and the end point all share the
		/// coordinate across the side, with X for top and bottom and Y for left and right.
		/// </summary>
		private static bool IsRouteCase(Point endPoint, Point first, Point second, int direction)
		{
			// TOP BOTTOM
			if ((direction == 1 || direction == 2) && first.X == second.X)
			{
				if (second.X == endPoint.X)
				{
					return true;
				}
			}
			// RIGHT LEFT
			if ((direction == 4 || direction == 8) && first.Y == second.Y)
			{
				return second.Y == endPoint.Y;
			}
			return false;
		}


		private static bool IsSameSideForPointComparison(Point first, Point second, int direction)
		{
			// == TOP BOTTOM RIGHT
			if ((direction == 1 && first.Y < second.Y) ||
				(direction == 2 && first.Y > second.Y) ||
				(direction == 4 && first.X < second.X))
			{
				return true;
			}
			// == LEFT
			return direction == 8 && first.X > second.X;
		}

		private static bool IsOppositeSideForPointComparison(Point first, Point second, int direction)
		{
			// == TOP BOTTOM RIGHT
			if ((direction == 1 && first.Y > second.Y) ||
				(direction == 2 && first.Y < second.Y) ||
				(direction == 4 && first.X > second.X))
			{
				return true;
			}
			// == LEFT
			return direction == 8 && first.X < second.X;
		}

		/// <summary>
		/// Retuns a node point that is in between the given first and second points in "left-down" direction.
		/// </summary>
		/// <param name="artificialPoint">The point in between. the artificial point to set</param>
		/// <param name="first">the first position</param>
		/// <param name="second">the second position</param>
		/// <param name="orientation">the side direction</param>
		private static Point CornerFromPoints(Point artificialPoint, Point first, Point second, int orientation)
		{
			double a;
			switch (orientation)
			{//NORTH and SOUTH
				case 1:
				case 2:
					if (second.X != first.X)
					{
						a = ((second.Y - first.Y) / (second.X - first.X));
						return new Point((artificialPoint.Y - first.Y + a * first.X) / a, artificialPoint.Y);
					}
					return new Point(second.X, artificialPoint.Y);
				default://ALL OTHER
					if (second.Y != first.Y)
					{
						// This divides by the X difference even though only the Y difference was
						// checked. A vertical line gives an infinite slope here.
						a = ((second.Y - first.Y) / (second.X - first.X));
						double ypos = first.Y + a * artificialPoint.X - a * first.X;
						return new Point(artificialPoint.X, ypos);
					}
					return new Point(artificialPoint.X, second.Y);
			}
		}

		/// <summary>
		/// Walks the points from the last one backward to the first point that lies beyond endPoint
		/// in the side direction. That point is projected onto endPoint's axis, put at the front,
		/// and all points before it in the list are dropped. When no point lies beyond endPoint,
		/// the list is left unchanged.
		/// </summary>
		private static void SameOrientationCapping(Point endPoint, YList points, int direction)
		{
			YList remnants = new YList();
			Point first = null;
			bool done = false;
			for (ListCell pcs = points.LastCell; pcs != null; pcs = pcs.Pred())
			{
				Point point = (Point)pcs.Info;
				if (done) 
				{
					remnants.Add(point);
				}
				else if (((direction == 1 && point.Y > endPoint.Y) ||
					(direction == 2 && point.Y < endPoint.Y)))
				{
					first = new Point(endPoint.X, point.Y);
					done = true;
				}
				else if (((direction == 8 && point.X > endPoint.X) ||
					(direction == 4 && point.X < endPoint.X)))
				{
					first = new Point(point.X, endPoint.Y);
					done = true;
				}
			}

			if (done)
			{
				for (IToggleable iterator = remnants.GetForwardIterator(); iterator.IsEnabled();)
				{
					Point remnant = (Point) iterator.GetValue();
					points.Remove(remnant);
				}
				// The projected point shares X (top/bottom) or Y (left/right) with endPoint, so
				// the first segment is axis-parallel.
				points.Insert(0, first);
			}
		}

		/// <summary>
		/// Collects the bends of the edge that lie within the enlarged copy of the given node.
		/// </summary>
		/// <param name="graph">the layout graph</param>
		/// <param name="edge">the edge in question</param>
		/// <param name="node">the node to check</param>
		/// <param name="helper">the placement stage helper</param>
		/// <returns>
		/// a collection of all points of the edge inside the enlarged node
		/// </returns>
		private static IList<object> ComputeSublist(LayoutGraph graph, Edge edge, Node node, PortPlacementState helper)
		{
			// Bends exactly on the enlarged border also count, as far as Contains includes the
			// boundary.
			ObjectArrayList remainings = new ObjectArrayList();
			Rectangle bounds = graph.GetBoundingBox(helper.GetDummyNode(node));
			for (IToggleable pointi = graph.GetPointList(edge).GetForwardIterator(); pointi.IsEnabled();)
			{
				Point point = (Point) pointi.GetValue();
				if (bounds.Contains(point))
				{
					remainings.Add(point);
				}
			}
			return remainings;
		}


		/// <summary>
		/// Gets half the distance between the bounds of the two specified nodes, divided by the square root of two.
		/// </summary>
		/// <param name="graph">the layout graph</param>
		/// <param name="node">the node for which the distance gets calculated</param>
		/// <param name="other">the node to which the distance gets calculated</param>
		/// <returns>
		/// the spacing
		/// </returns>
		internal static double GetNodeSpacing(LayoutGraph graph, Node node, Node other)
		{
			// Example: a 100 gap between bounding boxes gives 100 * 0.5 / 1.414 = 35.36.
			return GeometryDistances.DistanceBetweenRectangles(graph.GetBoundingBox(node), graph.GetBoundingBox(other)) * 0.5 / Sqrt2;
		}

		/// <summary>
		/// Finds an appropriate port candidate for a given edge and the given constraint.
		/// Constrains targeting one or more sides will be translated to port candidates in the
		/// according direction. Constraints on a specific side will remain so.
		/// </summary>
		/// <param name="constraint">the port constraint</param>
		/// <param name="graph">the layout graph</param>
		/// <param name="edge">the edge for which the port candidate should be found</param>
		/// <param name="isSource">whether we are located on the source side of the edge</param>
		/// <param name="helper">the stage's helper instance</param>
		/// <returns>a new port candidate or <c>null</c> if no candidate could be found.</returns>
		private static PortCandidate FindRelevantPortCandidate(PortConstraint constraint, LayoutGraph graph, Edge edge, bool isSource, PortPlacementState helper)
		{
			if (constraint == null)
				return null;

			// A strong constraint keeps the port where it was before the core layout, if that was
			// recorded, and only its side is taken from the constraint.
			if (constraint.Strong)
			{
				IEdgeMap tempPortMap = isSource ? helper.originalSourcePoints : helper.originalTargetPoints;
				Point original = (Point) (tempPortMap.Get(edge) != null ? tempPortMap.Get(edge) : (isSource ? graph.GetSourcePointRel(edge) : graph.GetTargetPointRel(edge)));
				return PortCandidate.CreateCandidate(original.X, original.Y, (PortDirections)constraint.Side, 0);
			}
			return PortCandidate.CreateCandidate(constraint);
		}

		/// <summary>
		/// Sorts the edges of the given node by the side and position of their end points on the node border.
		/// </summary>
		/// <param name="node">the node</param>
		/// <param name="graph">the layout graph</param>
		/// <returns>a sorted list of all edges of the node</returns>
		private EdgeList GetEdgesSortedInSpecialOrder(Node node, LayoutGraph graph)
		{
			IEdgeMap endPoints = Maps.CreateHashedEdgeMap();
			for (IEdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge e = ec.Edge;
				// The sort key is where the path meets the node border. When the path misses it,
				// the end point is used, and that point may not lie on the border.
				Point target = ComputeEndPointOnBorder(e, graph, e.Source == node);
				if (target == null) //ensure no error appears here
				{//this case should not appear theoritically, but in some special cases, it
					//seems to do so
					target = e.Source == node ? graph.GetSourcePointAbs(e)
						: graph.GetTargetPointAbs(e);
				}
				endPoints.Set(e, target);
			}

			EdgeList cs = new EdgeList(node.GetEdgeCursor());
			// For Sort to be consistent, every edge of the node must have a point in endPoints.
			cs.Sort(new EdgeSideComparer(graph.GetBoundingBox(node), endPoints));
			return cs;
		}


		private static Point ComputeEndPointOnBorder(Edge edge, LayoutGraph graph, bool sourceNode)
		{
			// The path is reversed for the target side so the search always starts at the end at
			// this node. The first segment hitting the node gives the crossing nearest to that
			// end.
			YPointPath reversePath = sourceNode ? graph.GetPath(edge) : graph.GetPath(edge).CreateReverse();

			Rectangle rect = FindExtendedIntersection(graph, sourceNode ? edge.Source : edge.Target);

			Point topLeft = new Point(rect.X, rect.Y);
			Point topRight = new Point(rect.X + rect.Width, rect.Y);
			Point bottomRight = new Point(rect.X + rect.Width, rect.Y + rect.Height);
			Point bottomLeft = new Point(rect.X, rect.Y + rect.Height);

			for (ILineSegmentCursor slc = reversePath.LineSegments(); slc.Ok; slc.Next())
			{
				LineSegment seg = slc.LineSegment;
				if (seg.Intersects(rect))
				{
					// check the top of the rect..
					Point intersection = Intersect(seg, new LineSegment(topLeft, topRight));
					if (intersection != null)
					{
						return intersection;
					}
					// check the right side..
					intersection = Intersect(seg, new LineSegment(topRight, bottomRight));
					if (intersection != null)
					{
						return intersection;
					}
					// check the bottom..
					intersection = Intersect(seg, new LineSegment(bottomRight, bottomLeft));
					if (intersection != null)
					{
						return intersection;
					}
					// check the left side..
					intersection = Intersect(seg, new LineSegment(bottomLeft, topLeft));
					if (intersection != null)
					{
						return intersection;
					}
				}
			}
			return null;
		}

		private static Point Intersect(LineSegment segment, LineSegment border)
		{
			// An end point lying on the border is returned before a computed crossing. This keeps
			// exact port locations instead of recomputing them.
			Point firstCand = segment.FirstEndPoint;
			if (border.Intersects(firstCand))
				return firstCand;
			Point secondCand = segment.SecondEndPoint;
			if (border.Intersects(secondCand))
				return secondCand;

			return LineSegment.GetIntersection(segment, border);
		}

		private static Rectangle FindExtendedIntersection(LayoutGraph graph, Node node)
		{
			INodeLayout nl = graph.GetNodeLayout(node);
			return new Rectangle(
				nl.X - Epsilon,
				nl.Y - Epsilon,
				nl.Width + 2 * Epsilon,
				nl.Height + 2 * Epsilon);
		}

		/// <summary>
		/// Codes are 1 top, 2 bottom, 8 left and anything else 4 right. A corner counts as top or
		/// bottom before left. A point on no side at all also yields 4.
		/// </summary>
		internal static int GetSideOfPoint(Rectangle bounds, Point point)
		{
			if (Math.Abs(bounds.Y - point.Y) < Epsilon)
			{
				return 1;
			}
			if (Math.Abs(bounds.Y + bounds.Height - point.Y) < Epsilon)
			{
				return 2;
			}
			if (Math.Abs(bounds.X - point.X) < Epsilon)
			{
				return 8;
			}
			return 4;
		}

		/// <summary>
		/// Finds the candidate to be used for the given edge at that node.
		/// </summary>
		/// <param name="edge">the edge in question</param>
		/// <param name="graph">the layout graph</param>
		/// <param name="chooser">the candidate chooser of the node</param>
		/// <param name="isSource">whether it is the source port</param>
		/// <param name="helper">the stage helper</param>
		/// <returns>the found port candidate</returns>
		private static PortCandidate FindPortCandidate(Edge edge, LayoutGraph graph, PortCandidateChooser chooser, bool isSource, PortPlacementState helper)
		{
			return chooser.ChooseForEdge(edge, isSource, graph, helper);
		}

		// =================== PATH CORRECTION ==============================================

		/// <summary>
		/// Moves the port of the edge at the given node according to the given port candidate.
		/// </summary>
		/// <param name="edge">The edge to change</param>
		/// <param name="node">the node to assign it to</param>
		/// <param name="portCandidate">the port candidate</param>
		/// <param name="graph">the layout graph</param>
		/// <param name="isSource">whether the node is the source node of the edge</param>
		internal static void ApplyPortCandidate(Edge edge, Node node, PortCandidate portCandidate, LayoutGraph graph, bool isSource)
		{
			if (portCandidate == null)
				return;

			Dimension s = graph.GetSize(node);
			Point originalDensity = GetEdgeEndPointRel(edge, graph, isSource);
			Point corrected = originalDensity;
			if (portCandidate.Fixed)
			{
				corrected = new Point(
						portCandidate.XOffset,
						portCandidate.YOffset);
			}
			else if (portCandidate.IsInDirection(PortDirections.North))
			{
				corrected = new Point(corrected.X, -s.Height * 0.5);
			}
			else if (portCandidate.IsInDirection(PortDirections.South))
			{
				corrected = new Point(corrected.X, s.Height * 0.5);
			}
			else if (portCandidate.IsInDirection(PortDirections.West))
			{
				corrected = new Point(-s.Width * 0.5, corrected.Y);
			}
			else if (portCandidate.IsInDirection(PortDirections.East))
			{
				corrected = new Point(s.Width * 0.5, corrected.Y);
			}

			if (isSource)
			{
				graph.SetSourcePointRel(edge, corrected);
			}
			else
			{
				graph.SetTargetPointRel(edge, corrected);
			}
		}

		/// <summary>
		/// Returns a concrete path-aware router.
		/// </summary>
		private ILayoutAlgorithm coreLayout()
		{
			return pathRouter;
		}

		private object routingKey()
		{
			return affectedEdgesKey;
		}

		private bool pathCorrection = false;


		/// <summary>
		/// A flag to determine whether or not the existing paths should
		/// be reduced discarding attachment point information of other
		/// layout algorithm stages.
		/// </summary>
		/// <remarks>
		/// Default is <see langword="false" />.
		/// </remarks>
		/// <value>
		/// a flag that determines whether or not paths should be corrected
		/// discarding attachment point information provided by previous stages.
		/// </value>
		public virtual bool PathCorrection
		{
			get
			{
				return pathCorrection;
			}
			set
			{
				pathCorrection = value;
			}
		}


		/// <summary>
		/// Retrieves the port candidates for the given node from the given data provider.
		/// </summary>
		/// <param name="candidateSets">the data provider</param>
		/// <param name="node">the node</param>
		/// <returns>a chooser for the port candidates of the node</returns>
		private static PortCandidateChooser GetPortCandidateSet(IDataProvider candidateSets, Node node)
		{
			if (candidateSets != null)
			{
				// The chooser gets its own copy of the entries, so its remaining connection counts
				// are separate from the set's.
				PortCandidateSet pcs = (PortCandidateSet) candidateSets.Get(node);
				if (pcs != null)
				{
					return new PortCandidateChooser(pcs.EntriesI);
				}
			}

			return new PortCandidateChooser();
		}

		private class EdgeSideComparer : IComparer<object>
		{
			private readonly Rectangle bounds;
			private readonly IDataProvider endPoints;

			internal EdgeSideComparer(Rectangle bounds, IDataProvider endPoints) : base()
			{
				this.bounds = bounds;
				this.endPoints = endPoints;
			}

			public virtual int Compare(object edge1, object edge2)
			{
				Point p1 = (Point) endPoints.Get(edge1);
				Point p2 = (Point) endPoints.Get(edge2);
				int side1 = GetSideOfPoint(bounds, p1);
				int side2 = GetSideOfPoint(bounds, p2);
				int result = Comparers.CompareInts(side1, side2);
				if (result != 0)
				{
					return result;
				}
				// Top ordered by rising X, right by rising Y, bottom by falling X, left by falling
				// Y. With y downward this follows the border in one direction around the node.
				if (side1 == 1)
				{
					return Comparers.Compare(p1.X, p2.X);
				}
				if (side1 == 2)
				{
					return Comparers.Compare(p2.X, p1.X);
				}
				if (side1 == 4)
				{
					return Comparers.Compare(p1.Y, p2.Y);
				}
				return Comparers.Compare(p2.Y, p1.Y);
			}
		}

		/// <summary>
		/// Hands out one node's candidates. The list holds entries still available, sorted cheapest
		/// first. The map finds the entry of a candidate so its connections can be counted down.
		/// </summary>
		private class PortCandidateChooser
		{
			private readonly YList list;
			private readonly HashMap map;

			public PortCandidateChooser() : this(null)
			{
			}

			internal PortCandidateChooser(IToggleable entries)
			{
				list = new YList();
				map = new HashMap();
				if (entries != null)
				{
					while (entries.IsEnabled())
					{
						PortCandidateSet.IEntry entry = (PortCandidateSet.IEntry) entries.GetValue();
						CandidateEntry current = new CandidateEntry(entry);
						list.Add(current);
						map[entry.PortCandidate] = current;
					}
					list.Sort(new CandidateComparer());
				}
			}

			/// <summary>
			/// The preference order is: edge or node candidates matching the edge's constraint,
			/// then any available node candidate, then a candidate made from the constraint alone.
			/// The result is null when there is no constraint and no usable candidate.
			/// </summary>
			internal PortCandidate ChooseForEdge(Edge sourceEdge, bool isSource, LayoutGraph graph, PortPlacementState helper)
			{
				PortConstraint portConstraint = GetPortConstraintForEdge(sourceEdge, graph, isSource);
				Point targetLocation = (Point) (isSource ? helper.originalSourcePoints.Get(sourceEdge) : helper.originalTargetPoints.Get(sourceEdge));
				// Ports recorded before the core layout take precedence over the current end
				// point.
				if (targetLocation == null) targetLocation = PortPlacementStage.GetEdgeEndPointRel(sourceEdge, graph, isSource);
				ICollection<object> stateCandidates = GetCandidateCollection(sourceEdge, graph, isSource, helper);
				if (stateCandidates != null && !CollectionExtensions.IsEmptyCollection<object>(stateCandidates))
				{
					ICollection<object> remainings = SubsetMatchingTheConstraint(stateCandidates, portConstraint, targetLocation);
					if (CollectionExtensions.IsEmptyCollection<object>(remainings))
					{
						//if no stronger candidates were available try to find some nearby
						remainings = PredefinedCandidates(stateCandidates);
						PortCandidate best = BestMatchingPredefined(remainings);
						return best == null ? PortPlacementStage.FindRelevantPortCandidate(portConstraint, graph, sourceEdge, isSource, helper) : best;
					}
					// from here find common free candidates if possible
					if (portConstraint == null && helper.HasCandidates(sourceEdge, isSource))
					{
						// only freely settable ones
						ICollection<object> l1 = PredefinedCandidates(stateCandidates);
						PortCandidate here = BestMatchingPredefined(l1);
						if (here != null)
						{
							return here;
						}
					}

					// lastly get costs and availability
					return BestMatchingPredefined(remainings);
				}
				return PortPlacementStage.FindRelevantPortCandidate(portConstraint, graph, sourceEdge, isSource, helper);
			}


			private static PortConstraint GetPortConstraintForEdge(Edge sourceEdge, LayoutGraph graph, bool isSource)
			{
				if (!isSource)
				{
					return PortConstraint.GetTPC(graph, sourceEdge);
				}
				else
				{
					return PortConstraint.GetSPC(graph, sourceEdge);
				}
			}

			private ICollection<object> SubsetMatchingTheConstraint(ICollection<object> predefinedCandidates, PortConstraint relevantConstraint, Point origPortLocation)
			{
				ICollection<object> result = new ObjectArrayList();
				for (IToggleable it = CollectionExtensions.AsIterator<object>(predefinedCandidates); it.IsEnabled();)
				{
					PortCandidate candidate = (PortCandidate) it.GetValue();
					if (relevantConstraint == null || this.MatchesConstraint(candidate, relevantConstraint, origPortLocation))
					{
						result.Add(candidate);
					}
				}
				return result;
			}

			/// <summary>
			/// Keeps only the given candidates that are still in this node's available list, in
			/// cost order. An empty list means the node defines no set, or all of its candidates
			/// are used up, and the input is then returned unfiltered.
			/// </summary>
			private ICollection<object> PredefinedCandidates(ICollection<object> list)
			{
				// only freely settable ones
				ObjectArrayList remainings = new ObjectArrayList();
				if (this.list.IsEmpty())
				{
					return list;
				}

				HashSet set = new HashSet(list);

				for (IToggleable it = this.list.GetForwardIterator(); it.IsEnabled();)
				{
					PortCandidate current = ((CandidateEntry) it.GetValue()).portCandidate;
					if (set.Contains(current))
					{
						remainings.Add(current);
					}
				}
				return remainings;
			}


			/// <summary>
			/// The candidate is compared in top-to-bottom orientation. A strong constraint also
			/// needs a fixed candidate at exactly the original port location, compared without
			/// tolerance.
			/// </summary>
			private bool MatchesConstraint(PortCandidate pc, PortConstraint pcon, Point portLoc)
			{
				// check if pcand is within constraint (side!)
				LayoutOrientation orientation = LayoutOrientation.TopToBottom;
				MirrorModes mirroredLayout = MirrorModes.BottomToTop;
				int pcpSide = (int) pc.GetDirectionForLayoutOrientation(LayoutOrientation.TopToBottom);
				double realX = pc.Fixed ? pc.GetXOffsetForLayoutOrientation(orientation, mirroredLayout) : 0;
				double realY = pc.Fixed ? pc.GetYOffsetForLayoutOrientation(orientation, mirroredLayout) : 0;
				if (pcon.Strong)
				{
					if (!pc.Fixed || realX != portLoc.X || realY != portLoc.Y)
						return false;
				}
				return pcon.AtAnySide || pcpSide == (sbyte) pcon.Side;
			}


			/// <summary>
			/// The lowest cost wins, and the strict comparison keeps the earliest on ties.
			/// Candidates unknown to this node have unlimited connections. Candidates with no
			/// connections left are skipped. A winner uses up one connection and leaves the
			/// available list at zero.
			/// </summary>
			private PortCandidate BestMatchingPredefined(ICollection<object> c)
			{
				PortCandidate best = null;
				double bestCost = double.MinValue;
				CandidateEntry destination;
				for (IToggleable it = CollectionExtensions.AsIterator<object>(c); it.IsEnabled();)
				{
					PortCandidate candidate = (PortCandidate) it.GetValue();
					CandidateEntry from = (CandidateEntry) map[candidate];
					if ((from == null) || (from.remainingConnections > 0))
					{
						double candidateCost = -candidate.Cost;

						if (candidateCost > bestCost)
						{
							bestCost = candidateCost;
							best = candidate;
						}
					}
				}

				destination = (CandidateEntry) map[best];
				if (destination != null)
				{
					destination.remainingConnections--;
					if (destination.remainingConnections <= 0)
					{
						list.Remove(destination);
					}
				}

				return best;
			}

			private static ICollection<object> GetCandidateCollection(Edge edge, LayoutGraph graph, bool isSource, PortPlacementState helper)
			{
				IDataProvider provider = isSource ? helper.SourceCandidateProvider : helper.TargetCandidateProvider;
				ICollection<object> candidates = null;
				if (provider != null)
				{
					// A non-empty edge collection replaces the node's set entirely.
					candidates = ReadOnlyCollections.AsReadOnlyCollection(provider.Get(edge));
				}
				if (candidates == null || CollectionExtensions.IsEmptyCollection<object>(candidates))
				{
					PortCandidateSet set = GetNodePortCandidateSet(isSource ? edge.Source : edge.Target, graph);
					if (set != null)
					{
						candidates = new ObjectArrayList();
						IToggleable entries = set.EntriesI;
						while (entries.IsEnabled())
						{
							PortCandidateSet.IEntry entry = (PortCandidateSet.IEntry) entries.GetValue();
							candidates.Add(entry.PortCandidate);
						}
					}
				}
				return candidates;
			}

			private static PortCandidateSet GetNodePortCandidateSet(Node node, LayoutGraph graph)
			{
				IDataProvider provider = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
				if (provider != null)
				{
					return (PortCandidateSet) provider.Get(node);
				}
				return null;
			}
		}

		/// <summary>
		/// Orders by cost, then by side code, then along the side in the same border order as
		/// EdgeSideComparer.
		/// </summary>
		private class CandidateComparer : IComparer<object>
		{
			public virtual int Compare(object edge1, object edge2)
			{
				CandidateEntry from = (CandidateEntry) edge1;
				CandidateEntry to = (CandidateEntry) edge2;
				PortCandidate fromCandidate = from.PortCandidate;
				PortCandidate toCandidate = to.PortCandidate;

				int result = Comparers.Compare(fromCandidate.Cost, toCandidate.Cost);
				if (result != 0)
				{
					return result;
				}

				int ef = (int) fromCandidate.Direction;
				int et = (int) toCandidate.Direction;
				int directionResult = Comparers.CompareInts(ef, et);
				if (directionResult != 0)
				{
					return directionResult;
				}
				if (ef == (int) PortDirections.North)
				{
					return Comparers.Compare(fromCandidate.XOffset, toCandidate.XOffset);
				}
				if (ef == (int) PortDirections.South)
				{
					return Comparers.Compare(toCandidate.XOffset, fromCandidate.XOffset);
				}
				if (ef == (int) PortDirections.East)
				{
					return Comparers.Compare(fromCandidate.YOffset, toCandidate.YOffset);
				}
				return Comparers.Compare(toCandidate.YOffset, fromCandidate.YOffset);
			}
		}

		private sealed class CandidateEntry : PortCandidateSet.IEntry
		{
			internal readonly PortCandidate portCandidate;

			private readonly int connections;

			internal int remainingConnections;

			internal CandidateEntry(PortCandidateSet.IEntry entry)
			{
				portCandidate = entry.PortCandidate;
				this.remainingConnections = entry.Connections;
				this.connections = entry.Connections;
			}

			public int Connections
			{
				get
				{
					return this.connections;
				}
			}

			public PortCandidate PortCandidate
			{
				get
				{
					return portCandidate;
				}
			}
		}

		private class EdgeOrigin
		{
			private readonly bool sourceSide;

			private readonly Edge originalEdge;

			internal EdgeOrigin(bool sourceSide, Edge originalEdge)
			{
				this.sourceSide = sourceSide;
				this.originalEdge = originalEdge;
			}

			internal bool IsSourceSide()
			{
				return sourceSide;
			}

			internal Edge GetOriginalEdge()
			{
				return originalEdge;
			}
		}

		/// <summary>
		/// Holds everything this stage adds to the graph temporarily: the replacement grouping and
		/// candidate providers, the enlarged nodes and connector edges, and the chosen candidates.
		/// RestoreDataProviders puts the original providers back.
		/// </summary>
		private class PortPlacementState
		{
			private readonly LayoutGraph graph;
			private readonly IDataProvider trackingNodeIdProvider;
			private readonly IDataProvider trackingGroupIdProvider;
			private readonly IDataProvider trackingParentNodeIdProvider;
			private readonly IDataProvider oldSourcePortCandidateMap;
			private readonly IDataProvider oldTargetPortCandidateMap;
			private readonly NodeList mediatorNodes;
			private readonly EdgeList artificialEdges;
			private readonly IEdgeMap edgeOrigins;
			private readonly INodeMap clonedNodeMap;
			private readonly IEdgeMap dummyEdgeMap;
			private readonly IEdgeMap processedEdgeMap;
			private readonly IEdgeMap sourceCandidates;
			private readonly IEdgeMap targetCandidates;
			internal IEdgeMap originalSourcePoints;
			internal IEdgeMap originalTargetPoints;
			private readonly INodeMap groupNodeMap;
			private readonly INodeMap parentNodeMap;
			private readonly IDataProvider virtualNodeIdProvider;
			private readonly IEdgeMap portCandidatesAtSource;
			private readonly IEdgeMap portCandidatesAtTarget;

			internal PortPlacementState(LayoutGraph graph)
			{
				this.graph = graph;
				trackingNodeIdProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
				trackingGroupIdProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);
				trackingParentNodeIdProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
				oldSourcePortCandidateMap = graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
				oldTargetPortCandidateMap = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
				// Nodes without an id of their own use themselves as id, so the enlarged nodes
				// created later have ids for the parent mapping.
				virtualNodeIdProvider = new NodeIdAdapter(this);
				graph.AddDataProvider(GroupingKeys.NodeIdDpKey, virtualNodeIdProvider);
				groupNodeMap = Maps.CreateHashedNodeMap();
				graph.AddDataProvider(GroupingKeys.GroupDpKey, new GroupAdapter(this));
				parentNodeMap = Maps.CreateHashedNodeMap();
				graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, new ParentIdAdapter(this));
				portCandidatesAtSource = Maps.CreateHashedEdgeMap();
				portCandidatesAtTarget = Maps.CreateHashedEdgeMap();
				graph.AddDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey, portCandidatesAtSource);
				graph.AddDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey, portCandidatesAtTarget);
				mediatorNodes = new NodeList();
				artificialEdges = new EdgeList();
				edgeOrigins = Maps.CreateHashedEdgeMap();
				dummyEdgeMap = Maps.CreateHashedEdgeMap();
				clonedNodeMap = Maps.CreateHashedNodeMap();
				processedEdgeMap = Maps.CreateHashedEdgeMap();
				sourceCandidates = Maps.CreateHashedEdgeMap();
				targetCandidates = Maps.CreateHashedEdgeMap();
				originalSourcePoints = Maps.CreateHashedEdgeMap();
				originalTargetPoints = Maps.CreateHashedEdgeMap();
				IDataProvider dp1 = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
				IDataProvider dp2 = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
				// Only strong constraints need their pre-layout port location, because those ports
				// must be reproduced after the core layout moved them.
				for (IEdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					Edge e = ec.Edge;
					if (IsStrong(e, dp1))
					{
						originalSourcePoints.Set(e, graph.GetSourcePointRel(e));
					}
					if (IsStrong(e, dp2))
					{
						originalTargetPoints.Set(e, graph.GetTargetPointRel(e));
					}
				}
			}

			internal bool HasCandidates(Edge edge, bool isSource)
			{
				IDataProvider provider = isSource ? oldSourcePortCandidateMap : oldTargetPortCandidateMap;
				return provider != null && provider.Get(edge) != null && !CollectionExtensions.IsEmptyEnumerable(ReadOnlyCollections.AsEnumerable(provider.Get(edge)));
			}

			private static bool IsStrong(Edge edge, IDataProvider constraints)
			{
				return constraints != null && constraints.Get(edge) != null && ((PortConstraint) constraints.Get(edge)).Strong;
			}

			/// <summary>
			/// Creates an enlarged copy around the node that acts as a group node containing it.
			/// Its margin is the smallest spacing to a neighbour over candidate edges, at most
			/// DefaultMargin, divided by the square root of two once more. Example: a spacing of
			/// 35.36 gives a margin of 25. Edges whose spacing is at most Epsilon are marked for a
			/// full reroute and do not shrink the margin.
			/// </summary>
			internal Node CreateDummyNode(Node node, LayoutGraph graph)
			{
				double margin = DefaultMargin;
				bool hasCandidateEdges = false;
				for (IEdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					Edge e = ec.Edge;
					if (e.Source.Equals(node))
					{
						if (sourceCandidates.Get(e) != null)
						{
							hasCandidateEdges = true;
							double distance = PortPlacementStage.GetNodeSpacing(graph, node, e.Target);
							if (distance > Epsilon)
							{
								margin = Math.Min(distance, margin);
							}
							else
							{
								processedEdgeMap.SetBool(e, true);
							}
						}
					}
					else if (targetCandidates.Get(e) != null)
					{
						hasCandidateEdges = true;
						double distance = PortPlacementStage.GetNodeSpacing(graph, node, e.Source);
						if (distance > Epsilon)
						{
							margin = Math.Min(distance, margin);
						}
						else
						{
							processedEdgeMap.SetBool(e, true);
						}
					}
				}

				if (!hasCandidateEdges) return null;

				Node n = graph.CreateNode();
				INodeLayout info = graph.GetNodeLayout(node);
				//very conservative: make it fit into the interior of a circle
				//with radius that equals the minimal distance to all neighboring nodes.
				//This is done to avoid connecting ports occurring too close together
				margin /= Math.Sqrt(2);

				graph.SetSize(n, info.Width + 2 * margin, info.Height + 2 * margin);
				graph.SetLocation(n, info.X - margin, info.Y - margin);
				clonedNodeMap.Set(node, n);
				groupNodeMap.SetBool(n, true);
				// The original node becomes a child of the enlarged one through the
				// ParentIdAdapter, and the GroupAdapter reports the enlarged node as a group.
				parentNodeMap.Set(node, virtualNodeIdProvider.Get(n));
				mediatorNodes.Add(n);
				return n;
			}

			public virtual void MarkProcessed(Edge edge)
			{
				processedEdgeMap.SetBool(edge, true);
			}

			public virtual bool IsProcessed(Edge edge)
			{
				// This tests for presence, so an entry set to false would still count as
				// processed.
				return processedEdgeMap.Get(edge) != null;
			}

			public virtual bool HasSourceCandidate(Edge edge)
			{
				return sourceCandidates.Get(edge) != null;
			}

			public virtual bool HasTargetCandidate(Edge edge)
			{
				return targetCandidates.Get(edge) != null;
			}

			public virtual void RemoveDummyEdge(Edge edge, LayoutGraph graph)
			{
				Edge v = (Edge) dummyEdgeMap.Get(edge);
				if (v != null)
				{
					Edge artificialEdge = v;
					artificialEdges.Remove(artificialEdge);
					graph.RemoveEdge(artificialEdge);
				}
			}

			internal Node CreateNodeAt(LayoutGraph graph, Point center)
			{
				Node artificialNode = graph.CreateNode();
				graph.SetSize(artificialNode, 1, 1);
				graph.SetCenter(artificialNode, center);
				mediatorNodes.Add(artificialNode);
				return artificialNode;
			}

			internal void ReconnectToDummy(Edge original, Node node, INodeLayout clonedLayout, Node target, LayoutGraph graph)
			{
				if (node.Equals(original.Source))
				{
					Edge insert = graph.CreateEdge(node, target);
					Point location = graph.GetCenter(target);
					graph.SetTargetPointAbs(insert, location);
					// The connector is marked so that the path router reroutes it. The original
					// edge stays hidden while routing unless it was marked itself.
					MarkProcessed(insert);
					artificialEdges.Add(insert);
					edgeOrigins.Set(insert, new EdgeOrigin(true, original));
					dummyEdgeMap.Set(original, insert);
					PortPlacementStage.ApplyPortCandidate(insert, node, (PortCandidate) sourceCandidates.Get(original), graph, true);
					ObjectArrayList cs = new ObjectArrayList();
					if (sourceCandidates.Get(original) != null)
					{
						cs.Add(sourceCandidates.Get(original));
					}
					portCandidatesAtSource.Set(insert, cs);
					// The far end of the connector lies on the enlarged border and gets exactly
					// one candidate facing inward. GetCandidateSideDirection reads index 0 of that
					// list.
					portCandidatesAtTarget.Set(insert, ComputePortCandidatesForClonedNode(location, clonedLayout));
				}
				else
				{
					Edge insert = graph.CreateEdge(target, node);
					Point location = graph.GetCenter(target);
					graph.SetSourcePointAbs(insert, location);
					MarkProcessed(insert);
					artificialEdges.Add(insert);
					edgeOrigins.Set(insert, new EdgeOrigin(false, original));
					dummyEdgeMap.Set(original, insert);
					PortPlacementStage.ApplyPortCandidate(insert, node, (PortCandidate) targetCandidates.Get(original), graph, false);
					ObjectArrayList cs = new ObjectArrayList();
					if (targetCandidates.Get(original) != null)
					{
						cs.Add(targetCandidates.Get(original));
					}
					portCandidatesAtSource.Set(insert, ComputePortCandidatesForClonedNode(location, clonedLayout));
					portCandidatesAtTarget.Set(insert, cs);
				}
			}

			/// <summary>
			/// A point on the left border gets East, the right border West, the top South and the
			/// bottom North, so the connector enters the enlarged node. Anything farther than
			/// Epsilon from every border throws.
			/// </summary>
			private static ICollection<object> ComputePortCandidatesForClonedNode(Point location, INodeLayout layout)
			{
				double dx = location.X - layout.X - layout.Width * 0.5;
				double dy = location.Y - layout.Y - layout.Height * 0.5;
				ObjectArrayList cs = new ObjectArrayList();
				if (Math.Abs(dx + layout.Width * 0.5) < Epsilon)
				{
					cs.Add(PortCandidate.CreateCandidate(0, 0, PortDirections.East, 0));
				}
				else if (Math.Abs(dx - layout.Width * 0.5) < Epsilon)
				{
					cs.Add(PortCandidate.CreateCandidate(0, 0, PortDirections.West, 0));
				}
				else if (Math.Abs(dy + layout.Height * 0.5) < Epsilon)
				{
					cs.Add(PortCandidate.CreateCandidate(0, 0, PortDirections.South, 0));
				}
				else if (Math.Abs(dy - layout.Height * 0.5) < Epsilon)
				{
					cs.Add(PortCandidate.CreateCandidate(0, 0, PortDirections.North, 0));
				}
				else
				{
					throw new ArgumentException("The port is not on the group node border.");
				}
				return cs;
			}

			internal int GetCandidateSideDirection(LayoutGraph graph, Edge edge, bool isSource)
			{
				// This only works for connector edges. Their opposite-end collection was set with
				// one entry in ReconnectToDummy.
				return (int)((PortCandidate)((IList<object>)(isSource ? graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey) : graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey)).Get(edge))[0]).Direction;
			}

			public virtual IEdgeMap ProcessedEdges
			{
				get
				{
					return processedEdgeMap;
				}
			}

			public virtual EdgeList DummyEdges
			{
				get
				{
					return artificialEdges;
				}
			}

			public virtual NodeList DummyNodes
			{
				get
				{
					return mediatorNodes;
				}
			}

			public virtual EdgeOrigin GetEdgeOrigin(Edge edge)
			{
				return (EdgeOrigin)edgeOrigins.Get(edge);
			}

			public virtual Node GetDummyNode(Node node)
			{
				return (Node)clonedNodeMap.Get(node);
			}

			public virtual void AddSourceCandidate(Edge edge, PortCandidate portCandidate)
			{
				IList<object> portCandidates = new ObjectArrayList();
				portCandidates.Add(portCandidate);
				portCandidatesAtSource.Set(edge, portCandidates);
				sourceCandidates.Set(edge, portCandidate);
			}

			public virtual void AddTargetCandidate(Edge edge, PortCandidate portCandidate)
			{
				IList<object> portCandidates = new ObjectArrayList();
				portCandidates.Add(portCandidate);
				portCandidatesAtTarget.Set(edge, portCandidates);
				targetCandidates.Set(edge, portCandidate);
			}

			public virtual PortCandidate GetSourceCandidate(Edge edge)
			{
				return (PortCandidate)sourceCandidates.Get(edge);
			}

			public virtual PortCandidate GetTargetCandidate(Edge edge)
			{
				return (PortCandidate)targetCandidates.Get(edge);
			}

			internal void RestoreDataProviders()
			{
				if (trackingNodeIdProvider != null)
				{
					graph.AddDataProvider(GroupingKeys.NodeIdDpKey, trackingNodeIdProvider);
				}
				else
				{
					graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
				}
				if (trackingGroupIdProvider != null)
				{
					graph.AddDataProvider(GroupingKeys.GroupDpKey, trackingGroupIdProvider);
				}
				else
				{
					graph.RemoveDataProvider(GroupingKeys.GroupDpKey);
				}
				if (trackingParentNodeIdProvider != null)
				{
					graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, trackingParentNodeIdProvider);
				}
				else
				{
					graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
				}
				if (oldSourcePortCandidateMap != null)
				{
					graph.AddDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey, oldSourcePortCandidateMap);
				}
				else
				{
					graph.RemoveDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
				}
				if (oldTargetPortCandidateMap != null)
				{
					graph.AddDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey, oldTargetPortCandidateMap);
				}
				else
				{
					graph.RemoveDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
				}
				// The point maps are cleared, so the chooser and strong constraint lookups can no
				// longer be used afterwards.
				originalSourcePoints = null;
				originalTargetPoints = null;
			}

			public virtual IDataProvider SourceCandidateProvider
			{
				get
				{
					return oldSourcePortCandidateMap;
				}
			}

			public virtual IDataProvider TargetCandidateProvider
			{
				get
				{
					return oldTargetPortCandidateMap;
				}
			}

			private sealed class NodeIdAdapter : DataProviderAdapter
			{
				private readonly PortPlacementState state;

				public NodeIdAdapter(PortPlacementState state)
				{
					this.state = state;
				}

				public override object Get(object dataHolder)
				{
					if (state.trackingNodeIdProvider != null && state.trackingNodeIdProvider.Get(dataHolder) != null)
					{
						return state.trackingNodeIdProvider.Get(dataHolder);
					}
					return dataHolder;
				}
			}
			private sealed class GroupAdapter : DataProviderAdapter
			{
				private readonly PortPlacementState state;
				public GroupAdapter(PortPlacementState state)
				{
					this.state = state;
				}
				/// <summary>
				/// Enlarged copies count as groups. All other nodes keep the answer of the original
				/// provider, or false without one.
				/// </summary>
				public override bool GetBool(object dataHolder)
				{
					if (state.groupNodeMap.Get(dataHolder) != null)
					{
						return state.groupNodeMap.GetBool(dataHolder);
					}
					return state.trackingGroupIdProvider != null && state.trackingGroupIdProvider.GetBool(dataHolder);
				}
			}
			private sealed class ParentIdAdapter : DataProviderAdapter
			{
				private readonly PortPlacementState state;
				public ParentIdAdapter(PortPlacementState state)
				{
					this.state = state;
				}
				public override object Get(object dataHolder)
				{
					if (state.parentNodeMap.Get(dataHolder) != null)
					{
						return state.parentNodeMap.Get(dataHolder);
					}
					if (state.trackingParentNodeIdProvider != null)
					{
						return state.trackingParentNodeIdProvider.Get(dataHolder);
					}
					return null;
				}
			}
		}

		private class NodeEdgeGroups
		{
			internal readonly System.Collections.Generic.IDictionary<object, object> entries;

			internal NodeEdgeGroups(): base()
			{
				entries = new HashMap();
			}
		}
	}
}
