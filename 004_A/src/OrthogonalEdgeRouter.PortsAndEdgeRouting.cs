/*
 * Builds, for one edge at a time, the connector edges that join a fresh source and target grid
 * node to side segment nodes in the working graph. It then searches for a path, retries with
 * smaller grid spacing or clearance, and relaxes the monotonic restriction when nothing is found.
 * RouteEdge drives RouteEdgeWithRetries, which calls BuildPortEdges once per end and then
 * SearchRouteCandidates; the connectors are removed again after every attempt. The shared state is
 * edgePortCandidates, which maps connectors to the port candidate they stand for, and
 * nodeCandidateSets, which RecordEdgeEndPorts and ReleaseEdgePorts use to track occupied port
 * points per node side. The side codes are 1 north, 2 south, 4 east and 8 west, as the direction
 * checks pair them.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using static zaldaNia.Algorithms.Util.Maps;
using zaldaNia.Layout;

internal partial class OrthogonalEdgeRouter : LayoutStageBase
{
	/// <summary>
	/// Connects grid node node1 to segment nodes around node for one end of edge (flag true for the
	/// source end, false for the target end) and returns the new connectors. When the end has port
	/// candidates, direction-matching candidates are tried first, then every candidate that still
	/// has room, and last every candidate with no capacity check. Without candidates, the
	/// connectors follow the monotonic restriction alone.
	/// </summary>
	private EdgeList BuildPortEdges(Edge edge, Node node, Node node1, bool flag)
	{
		EdgeList edgeList = new EdgeList();
		EdgeRouteInfo edgeRouteDescriptor = (EdgeRouteInfo)edgeInfoMap.Get(edge);
		System.Collections.Generic.ICollection<object> collection = edgeRouteDescriptor.GetObjects(flag);
		if (collection != null && !CollectionExtensions.IsEmptyCollection(collection))
		{
			// Only under a vertical restriction: offer north ports when the other node lies wholly
			// above this end's node, and south ports when it lies wholly below.
			if (monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Vertical || monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Both)
			{
				// Example for the source end: with a target at y=0 and height 40, and a source at
				// y=100, 0+40 < 100 holds, so the north side is used.
				bool flag2 = flag && layoutGraph.GetY(edge.Target) + layoutGraph.GetHeight(edge.Target) < layoutGraph.GetY(edge.Source) || !flag && layoutGraph.GetY(edge.Source) + layoutGraph.GetHeight(edge.Source) < layoutGraph.GetY(edge.Target);
				bool flag3 = !flag && layoutGraph.GetY(edge.Target) + layoutGraph.GetHeight(edge.Target) < layoutGraph.GetY(edge.Source) || flag && layoutGraph.GetY(edge.Source) + layoutGraph.GetHeight(edge.Source) < layoutGraph.GetY(edge.Target);
				if (flag2 || flag3)
				{
					YList yList = edgeRouteDescriptor.GetPoints(flag);
					if (yList != null)
					{
						// Bound candidates attach to the segment node of their owner and are
						// recorded in edgePortCandidates, so the search can tell which candidate
						// the chosen path started from.
						ICursor cursor = yList.Cursor();
						while (cursor.Ok)
						{
							EdgeRouteInfo.PortBinding portCandidateEntry = (EdgeRouteInfo.PortBinding)cursor.Current;
							if ((flag2 && portCandidateEntry.portCandidate.IsInDirection(PortDirections.North)) || (flag3 && portCandidateEntry.portCandidate.IsInDirection(PortDirections.South)))
							{
								if (CanUsePortCandidate(node, portCandidateEntry))
								{
									Node node2 = (Node)segmentNodeMap.Get(portCandidateEntry.owner);
									Edge edge2 = workingGraph.CreateEdge(node1, node2);
									edgePortCandidates[edge2] = portCandidateEntry.portCandidate;
									edgeList.Add(edge2);
								}
							}
							cursor.Next();
						}
					}
					PortSideBuckets portSideBuckets = (PortSideBuckets)nodeAdjacencies.Get(node);
					// Fixed candidates were already handled through the bindings above. Free
					// candidates connect to every segment in the matching side bucket, as long as
					// that side has a free slot.
					IToggleable enumerator = CollectionExtensions.AsIterator(collection);
					while (enumerator.IsEnabled())
					{
						PortCandidate portCandidate = (PortCandidate)enumerator.GetValue();
						if (portCandidate.Fixed)
						{
							continue;
						}
						if (flag2 && portCandidate.IsInDirection(PortDirections.North) && HasFreePortSlot(node, 1))
						{
							CreateEdgesToSegments(portSideBuckets.north, node1, edgeList, portCandidate);
						}
						else if (flag3 && portCandidate.IsInDirection(PortDirections.South) && HasFreePortSlot(node, 2))
						{
							CreateEdgesToSegments(portSideBuckets.south, node1, edgeList, portCandidate);
						}
					}
				}
			}
			// Horizontal counterpart: use west ports when the other node is wholly to the left,
			// and east ports when it is wholly to the right.
			if (monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Horizontal || monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Both)
			{
				bool flag4 = flag && layoutGraph.GetX(edge.Target) + layoutGraph.GetWidth(edge.Target) < layoutGraph.GetX(edge.Source) || !flag && layoutGraph.GetX(edge.Source) + layoutGraph.GetWidth(edge.Source) < layoutGraph.GetX(edge.Target);
				bool flag5 = !flag && layoutGraph.GetX(edge.Target) + layoutGraph.GetWidth(edge.Target) < layoutGraph.GetX(edge.Source) || flag && layoutGraph.GetX(edge.Source) + layoutGraph.GetWidth(edge.Source) < layoutGraph.GetX(edge.Target);
				if (flag4 || flag5)
				{
					YList yList2 = edgeRouteDescriptor.GetPoints(flag);
					if (yList2 != null)
					{
						ICursor cursor2 = yList2.Cursor();
						while (cursor2.Ok)
						{
							EdgeRouteInfo.PortBinding portCandidateEntry2 = (EdgeRouteInfo.PortBinding)cursor2.Current;
							if ((flag4 && portCandidateEntry2.portCandidate.IsInDirection(PortDirections.West)) || (flag5 && portCandidateEntry2.portCandidate.IsInDirection(PortDirections.East)))
							{
								if (CanUsePortCandidate(node, portCandidateEntry2))
								{
									Node node3 = (Node)segmentNodeMap.Get(portCandidateEntry2.owner);
									Edge edge3 = workingGraph.CreateEdge(node1, node3);
									edgePortCandidates[edge3] = portCandidateEntry2.portCandidate;
									edgeList.Add(edge3);
								}
							}
							cursor2.Next();
						}
					}
					PortSideBuckets portSideBuckets2 = (PortSideBuckets)nodeAdjacencies.Get(node);
					IToggleable enumerator2 = CollectionExtensions.AsIterator(collection);
					while (enumerator2.IsEnabled())
					{
						PortCandidate portCandidate2 = (PortCandidate)enumerator2.GetValue();
						if (portCandidate2.Fixed)
						{
							continue;
						}
						if (flag4 && portCandidate2.IsInDirection(PortDirections.West) && HasFreePortSlot(node, 8))
						{
							CreateEdgesToSegments(portSideBuckets2.west, node1, edgeList, portCandidate2);
						}
						else if (flag5 && portCandidate2.IsInDirection(PortDirections.East) && HasFreePortSlot(node, 4))
						{
							CreateEdgesToSegments(portSideBuckets2.east, node1, edgeList, portCandidate2);
						}
					}
				}
			}
			// Collects every binding seen in the first fallback, so that the last fallback can
			// connect them without a capacity check. It is filled whenever that last fallback
			// runs, because an empty list at the second check means the first fallback ran as
			// well.
			YList yList3 = new YList();
			// First fallback: ignore direction and try all bindings and all sides, still subject
			// to the slot checks.
			if (edgeList.IsEmpty())
			{
				YList yList4 = edgeRouteDescriptor.GetPoints(flag);
				if (yList4 != null)
				{
					ICursor cursor3 = yList4.Cursor();
					while (cursor3.Ok)
					{
						EdgeRouteInfo.PortBinding portCandidateEntry3 = (EdgeRouteInfo.PortBinding)cursor3.Current;
						yList3.Add(portCandidateEntry3);
						if (CanUsePortCandidate(node, portCandidateEntry3))
						{
							Node node4 = (Node)segmentNodeMap.Get(portCandidateEntry3.owner);
							Edge edge4 = workingGraph.CreateEdge(node1, node4);
							edgePortCandidates[edge4] = portCandidateEntry3.portCandidate;
							edgeList.Add(edge4);
						}
						cursor3.Next();
					}
				}
				PortSideBuckets portSideBuckets3 = (PortSideBuckets)nodeAdjacencies.Get(node);
				IToggleable enumerator3 = CollectionExtensions.AsIterator(collection);
				while (enumerator3.IsEnabled())
				{
					PortCandidate portCandidate3 = (PortCandidate)enumerator3.GetValue();
					if (portCandidate3.Fixed)
					{
						continue;
					}
					if (portCandidate3.IsInDirection(PortDirections.North) && HasFreePortSlot(node, 1))
					{
						CreateEdgesToSegments(portSideBuckets3.north, node1, edgeList, portCandidate3);
					}
					if (portCandidate3.IsInDirection(PortDirections.South) && HasFreePortSlot(node, 2))
					{
						CreateEdgesToSegments(portSideBuckets3.south, node1, edgeList, portCandidate3);
					}
					if (portCandidate3.IsInDirection(PortDirections.West) && HasFreePortSlot(node, 8))
					{
						CreateEdgesToSegments(portSideBuckets3.west, node1, edgeList, portCandidate3);
					}
					if (portCandidate3.IsInDirection(PortDirections.East) && HasFreePortSlot(node, 4))
					{
						CreateEdgesToSegments(portSideBuckets3.east, node1, edgeList, portCandidate3);
					}
				}
			}
			// Last fallback: connect everything regardless of occupancy, so that the end is never
			// left without a connector while candidates exist.
			if (edgeList.IsEmpty())
			{
				ICursor cursor4 = yList3.Cursor();
				while (cursor4.Ok)
				{
					EdgeRouteInfo.PortBinding portCandidateEntry4 = (EdgeRouteInfo.PortBinding)cursor4.Current;
					Node node5 = (Node)segmentNodeMap.Get(portCandidateEntry4.owner);
					Edge edge5 = workingGraph.CreateEdge(node1, node5);
					edgePortCandidates[edge5] = portCandidateEntry4.portCandidate;
					edgeList.Add(edge5);
					cursor4.Next();
				}
				PortSideBuckets portSideBuckets4 = (PortSideBuckets)nodeAdjacencies.Get(node);
				IToggleable enumerator4 = CollectionExtensions.AsIterator(collection);
				while (enumerator4.IsEnabled())
				{
					PortCandidate portCandidate4 = (PortCandidate)enumerator4.GetValue();
					if (portCandidate4.Fixed)
					{
						continue;
					}
					if (portCandidate4.IsInDirection(PortDirections.North))
					{
						CreateEdgesToSegments(portSideBuckets4.north, node1, edgeList, portCandidate4);
					}
					if (portCandidate4.IsInDirection(PortDirections.South))
					{
						CreateEdgesToSegments(portSideBuckets4.south, node1, edgeList, portCandidate4);
					}
					if (portCandidate4.IsInDirection(PortDirections.West))
					{
						CreateEdgesToSegments(portSideBuckets4.west, node1, edgeList, portCandidate4);
					}
					if (portCandidate4.IsInDirection(PortDirections.East))
					{
						CreateEdgesToSegments(portSideBuckets4.east, node1, edgeList, portCandidate4);
					}
				}
			}
		}
		else if (monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Horizontal)
		{
			PortSideBuckets portSideBuckets5 = (PortSideBuckets)nodeAdjacencies.Get(node);
			CreateEdgesToSegments(portSideBuckets5.west, node1, edgeList, null);
			CreateEdgesToSegments(portSideBuckets5.east, node1, edgeList, null);
		}
		else if (monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Vertical)
		{
			PortSideBuckets portSideBuckets6 = (PortSideBuckets)nodeAdjacencies.Get(node);
			CreateEdgesToSegments(portSideBuckets6.north, node1, edgeList, null);
			CreateEdgesToSegments(portSideBuckets6.south, node1, edgeList, null);
		}
		else
		{
			ConnectNodeToPorts(node, node1, edgeList);
		}
		// Distributed offsets are used when bends are avoided, under isStyleConstant1 combined
		// with center alignment, or under isStyleConstant3. Otherwise every connector gets the
		// uniform value 1.0.
		if (avoidBends || (isStyleConstant1 && alignToNodeCenter) || isStyleConstant3)
		{
			DistributeEdgeOffsets(edgeList, node, node1, edge, 1.0, 0.5);
		}
		else
		{
			SetUniformEdgeOffsets(edgeList, 1.0);
		}
		return edgeList;
	}

	/// <summary>
	/// Treats a segment as vertical when its end X coordinates differ by less than the tolerance
	/// num.
	/// </summary>
	private static bool IsVerticalSegment(LineSegment lineSegment, double num)
	{
		return Math.Abs(lineSegment.FirstEndPoint.X - lineSegment.SecondEndPoint.X) < num;
	}

	/// <summary>
	/// flag true compares Y coordinates and flag false compares X, so "increasing" means pointing
	/// toward larger Y or larger X.
	/// </summary>
	private static bool IsSegmentIncreasing(LineSegment lineSegment, bool flag)
	{
		if (flag)
		{
			return lineSegment.FirstEndPoint.Y < lineSegment.SecondEndPoint.Y;
		}
		return lineSegment.FirstEndPoint.X < lineSegment.SecondEndPoint.X;
	}

	/// <summary>
	/// A node without a candidate set never limits ports. Otherwise the side is free only while its
	/// connection count exceeds the number of port points already recorded there; for example, a
	/// count of 3 with 3 points recorded gives false.
	/// </summary>
	private bool HasFreePortSlot(Node node, int side)
	{
		NodePortCandidates portCandidateSet = (NodePortCandidates)nodeCandidateSets.Get(node);
		if (portCandidateSet == null)
		{
			return true;
		}
		return portCandidateSet.GetSideConnectionCount(side) > portCandidateSet.GetPortPoints(side).Count;
	}

	/// <summary>
	/// Free candidates only need a free slot on their side. A fixed candidate is full once the
	/// recorded points within 2.0 of its offset reach its own connection capacity.
	/// </summary>
	private bool CanUsePortCandidate(Node node, EdgeRouteInfo.PortBinding candidate)
	{
		PortCandidate portCandidate = candidate.portCandidate;
		if (!portCandidate.Fixed)
		{
			return HasFreePortSlot(node, (int)portCandidate.Direction);
		}
		NodePortCandidates portCandidateSet = (NodePortCandidates)nodeCandidateSets.Get(node);
		if (portCandidateSet == null)
		{
			return true;
		}
		YList candidates = portCandidateSet.GetPortPoints((int)portCandidate.Direction);
		// -1 from GetConnectionsAt is handled as a capacity of 1, and only when the side itself
		// still has a free slot.
		int num = portCandidateSet.GetConnectionsAt(portCandidate.XOffset, portCandidate.YOffset);
		if (num == -1)
		{
			if (!HasFreePortSlot(node, (int)portCandidate.Direction))
			{
				return false;
			}
			num = 1;
		}
		int num2 = 0;
		ICursor cursor = candidates.Cursor();
		while (cursor.Ok)
		{
			YPoint yPoint = (YPoint)cursor.Current;
			// Example: with a capacity of 2 and two recorded points within 2.0 of the fixed
			// offset, the second match reaches 2 and the candidate is rejected.
			if (YPoint.Distance(yPoint.X, yPoint.Y, portCandidate.XOffset, portCandidate.YOffset) < 2.0)
			{
				num2++;
				if (num2 >= num)
				{
					return false;
				}
			}
			cursor.Next();
		}
		return true;
	}

	/// <summary>
	/// Lazily creates the per-node candidate set and caches it in nodeCandidateSets. It is seeded
	/// from the graph's node port candidate data provider when that provider has an entry for the
	/// node.
	/// </summary>
	private NodePortCandidates GetOrCreateNodePortCandidates(Node node)
	{
		if (nodeCandidateSets.Get(node) == null)
		{
			IDataProvider dataProvider = layoutGraph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
			NodePortCandidates portCandidateSet2;
			if (dataProvider != null && dataProvider.Get(node) != null)
			{
				portCandidateSet2 = new NodePortCandidates((PortCandidateSet)dataProvider.Get(node));
			}
			else
			{
				portCandidateSet2 = new NodePortCandidates();
			}
			nodeCandidateSets.Set(node, portCandidateSet2);
			return portCandidateSet2;
		}
		return (NodePortCandidates)nodeCandidateSets.Get(node);
	}

	/// <summary>
	/// Records which side each end of the routed path occupies, so that HasFreePortSlot and
	/// CanUsePortCandidate count it for later edges. The returned list cells are kept in edgeBends
	/// (source) and edgeRoutes (target) so that ReleaseEdgePorts can remove exactly those entries.
	/// </summary>
	private void RecordEdgeEndPorts(Edge edge, LayoutGraph layoutGraph)
	{
		YPointPath path = layoutGraph.GetPath(edge);
		NodePortCandidates portCandidateSet = GetOrCreateNodePortCandidates(edge.Source);
		LineSegment lineSegment = path.GetLineSegment(0);
		ListCell cell;
		// At the source, a vertical first segment heading toward larger Y leaves through the south
		// side (2), otherwise north (1). A horizontal one heading toward larger X leaves east (4),
		// otherwise west (8).
		if (IsVerticalSegment(lineSegment, 0.01))
		{
			cell = ((!IsSegmentIncreasing(lineSegment, true)) ? portCandidateSet.AddPortPoint(layoutGraph.GetSourcePointRel(edge), 1) : portCandidateSet.AddPortPoint(layoutGraph.GetSourcePointRel(edge), 2));
		}
		else if (IsSegmentIncreasing(lineSegment, false))
		{
			cell = portCandidateSet.AddPortPoint(layoutGraph.GetSourcePointRel(edge), 4);
		}
		else
		{
			cell = portCandidateSet.AddPortPoint(layoutGraph.GetSourcePointRel(edge), 8);
		}
		edgeBends.Set(edge, cell);
		NodePortCandidates portCandidateSet2 = GetOrCreateNodePortCandidates(edge.Target);
		// The segment at index Length()-2 is the final segment of the path. At the target the
		// sides are mirrored: arriving toward larger Y enters from the north, and arriving toward
		// larger X enters from the west.
		LineSegment lineSegment2 = path.GetLineSegment(path.Length() - 2);
		ListCell cell2;
		if (IsVerticalSegment(lineSegment2, 0.01))
		{
			cell2 = ((!IsSegmentIncreasing(lineSegment2, true)) ? portCandidateSet2.AddPortPoint(layoutGraph.GetTargetPointRel(edge), 2) : portCandidateSet2.AddPortPoint(layoutGraph.GetTargetPointRel(edge), 1));
		}
		else if (IsSegmentIncreasing(lineSegment2, false))
		{
			cell2 = portCandidateSet2.AddPortPoint(layoutGraph.GetTargetPointRel(edge), 8);
		}
		else
		{
			cell2 = portCandidateSet2.AddPortPoint(layoutGraph.GetTargetPointRel(edge), 4);
		}
		edgeRoutes.Set(edge, cell2);
	}

	/// <summary>
	/// Undoes RecordEdgeEndPorts. The side is recomputed from the current first and last segments,
	/// so the path must still end the same way as when it was recorded, or the cell is removed from
	/// a different side's list.
	/// </summary>
	private void ReleaseEdgePorts(Edge edge, LayoutGraph layoutGraph)
	{
		YPointPath path = layoutGraph.GetPath(edge);
		NodePortCandidates portCandidateSet = GetOrCreateNodePortCandidates(edge.Source);
		LineSegment lineSegment = path.GetLineSegment(0);
		ListCell listCell = (ListCell)edgeBends.Get(edge);
		if (IsVerticalSegment(lineSegment, 0.01))
		{
			if (IsSegmentIncreasing(lineSegment, true))
			{
				portCandidateSet.RemovePortPoint(listCell, 2);
			}
			else
			{
				portCandidateSet.RemovePortPoint(listCell, 1);
			}
		}
		else if (IsSegmentIncreasing(lineSegment, false))
		{
			portCandidateSet.RemovePortPoint(listCell, 4);
		}
		else
		{
			portCandidateSet.RemovePortPoint(listCell, 8);
		}
		edgeBends.Set(edge, null);
		NodePortCandidates portCandidateSet2 = GetOrCreateNodePortCandidates(edge.Target);
		LineSegment lineSegment2 = path.GetLineSegment(path.Length() - 2);
		ListCell listCell2 = (ListCell)edgeRoutes.Get(edge);
		if (IsVerticalSegment(lineSegment2, 0.01))
		{
			if (IsSegmentIncreasing(lineSegment2, true))
			{
				portCandidateSet2.RemovePortPoint(listCell2, 1);
			}
			else
			{
				portCandidateSet2.RemovePortPoint(listCell2, 2);
			}
		}
		else if (IsSegmentIncreasing(lineSegment2, false))
		{
			portCandidateSet2.RemovePortPoint(listCell2, 8);
		}
		else
		{
			portCandidateSet2.RemovePortPoint(listCell2, 4);
		}
		edgeRoutes.Set(edge, null);
	}

	/// <summary>
	/// Repeats the port setup and search until a route is found. Without allowMultipleDistances
	/// there is exactly one attempt. Otherwise each failure halves gridSpacing (grid routing) or
	/// floors half the clearance, and the loop stops once the value would drop below 2.
	/// </summary>
	private YList RouteEdgeWithRetries(Edge edge, Node sourceGridNode, Node targetGridNode)
	{
		YList route;
		Node source = edge.Source;
		bool lastTry = !allowMultipleDistances;
		EdgeRouteInfo edgeRouteDescriptor = (EdgeRouteInfo)edgeInfoMap.Get(edge);
		do
		{
			EdgeList sourceEdges = BuildPortEdges(edge, source, sourceGridNode, true);
			EdgeList targetEdges = BuildPortEdges(edge, edge.Opposite(source), targetGridNode, false);
			route = SearchRouteCandidates(sourceGridNode, targetGridNode, edgeRouteDescriptor);
			if (allowMultipleDistances && route == null)
			{
				if (isGridRouting)
				{
					gridSpacing /= 2;
					if (gridSpacing < 2)
					{
						gridSpacing = 2;
						lastTry = true;
					}
				}
				else
				{
					// Example: clearance 10 gives attempts at 10, 5 and floor(2.5)=2. After the
					// failure at 2 the value 1 is clamped to 2 and lastTry ends the loop without
					// another search.
					clearance = Math.Floor(0.5 * clearance);
					if (clearance < 2.0)
					{
						clearance = 2.0;
						lastTry = true;
					}
				}
				// ResetMarkedNodeEdges runs only when another attempt follows.
				if (!lastTry)
				{
					ResetMarkedNodeEdges();
				}
			}
			// Connectors are removed after every attempt, successful or not. The returned route
			// holds segments rather than connectors, and the next attempt rebuilds them from
			// scratch.
			RemoveIncidentEdges(sourceGridNode, sourceEdges);
			sourceEdges.Clear();
			RemoveIncidentEdges(targetGridNode, targetEdges);
			targetEdges.Clear();
			edgePortCandidates.Clear();
		}
		while (!lastTry && route == null);
		return route;
	}

	/// <summary>
	/// Routes one edge with two new grid nodes as its endpoints. When the restricted search fails,
	/// fallback is allowed and grid routing is off, the monotonic restriction is relaxed step by
	/// step and restored afterwards.
	/// </summary>
	private void RouteEdge(Edge edge)
	{
		sourceNode = edge.Source;
		targetNode = edge.Target;
		currentEdge = edge;
		Node sourceGridNode = workingGraph.CreateNode();
		Node targetGridNode = workingGraph.CreateNode();
		((EdgeRouteInfo)edgeInfoMap.Get(edge)).Index = edgeSequence++;
		YList yList = RouteEdgeWithRetries(edge, sourceGridNode, targetGridNode);
		if (yList == null && HasRestriction() && !disableFallback && !isGridRouting)
		{
			sbyte b = monotonicRestriction;
			if (monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Both)
			{
				// Under Both, the nodes' horizontal and vertical offsets decide which single-axis
				// value is tried first. Example: with the source at (0,0) and the target at
				// (50,300), 50 < 300, so 1 is tried before 2.
				bool flag = Math.Abs(layoutGraph.GetX(sourceNode) - layoutGraph.GetX(targetNode)) < Math.Abs(layoutGraph.GetY(sourceNode) - layoutGraph.GetY(targetNode));
				monotonicRestriction = (sbyte)((!flag) ? 2 : 1);
				yList = RouteEdgeWithRetries(edge, sourceGridNode, targetGridNode);
				if (yList == null)
				{
					monotonicRestriction = (sbyte)((!flag) ? 1 : 2);
					yList = RouteEdgeWithRetries(edge, sourceGridNode, targetGridNode);
				}
			}
			else if (monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Vertical || monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Horizontal)
			{
				// A single-axis restriction swaps to the other value (Vertical becomes 2, anything
				// else becomes 1). If that also fails, the value 0 gets a final attempt.
				monotonicRestriction = ((monotonicRestriction == (sbyte) zaldaNia.Layout.Router.MonotonicPathRestriction.Vertical) ? ((sbyte)2) : ((sbyte)1));
				yList = RouteEdgeWithRetries(edge, sourceGridNode, targetGridNode);
			}
			if (yList == null)
			{
				monotonicRestriction = 0;
				yList = RouteEdgeWithRetries(edge, sourceGridNode, targetGridNode);
			}
			// The caller's restriction is restored whatever the outcome, so later edges start from
			// the configured value.
			monotonicRestriction = b;
		}
		if (yList != null)
		{
			routedEdgeCount++;
			try
			{
				// Clearance and grid spacing are reset to their base values only after a
				// successful route. Occupied ports are recorded only when observeOccupiedPorts is
				// set.
				RouteEdgePath(edge, yList, allowRigModification);
				clearance = baseDistance;
				gridSpacing = baseSpacing;
				if (observeOccupiedPorts)
				{
					RecordEdgeEndPorts(edge, layoutGraph);
				}
				return;
			}
			catch (InvalidOperationException)
			{
				MarkEdgeUnrouted(edge);
				return;
			}
		}
		MarkEdgeUnrouted(edge);
	}

	/// <summary>
	/// Counts the edge as bad and affected and flags it in edgeHidden and affectedEdgeMap. Without
	/// preprocessing, the path is also replaced by a straight line between the edge's absolute end
	/// points.
	/// </summary>
	private void MarkEdgeUnrouted(Edge edge)
	{
		badEdgeCount++;
		affectedCount++;
		if (!isPreprocessingEnabled)
		{
			YList yList = new YList();
			yList.Add(layoutGraph.GetSourcePointAbs(edge));
			yList.Add(layoutGraph.GetTargetPointAbs(edge));
			layoutGraph.SetPath(edge, yList);
		}
		edgeHidden.SetBool(edge, true);
		affectedEdgeMap.SetBool(edge, true);
	}

	/// <summary>
	/// Runs the path search up to seven times (num 1 through 7) and stops as soon as
	/// MarkOverlappingSegments reports success. If no pass succeeds, it returns null instead of the
	/// last chain.
	/// </summary>
	private YList SearchRouteCandidates(Node sourceGridNode, Node targetGridNode, EdgeRouteInfo selectedDescriptor)
	{
		EdgeList edgeList = null;
		YList yList = null;
		bool flag = false;
		int num = 1;
		while (!flag && num < 8)
		{
			// bottomPortTable brackets each FindBendPath call, and dijkstraRunCount counts the
			// searches.
			bottomPortTable.Start();
			edgeList = FindBendPath(workingGraph, sourceGridNode, targetGridNode, false, edgeData, selectedDescriptor);
			bottomPortTable.Stop();
			dijkstraRunCount++;
			yList = CollectSegmentChain(edgeList, sourceGridNode);
			PortCandidate portCandidate = null;
			PortCandidate portCandidate2 = null;
			if (!edgeList.IsEmpty())
			{
				// A path that starts or ends on a connector carrying a fixed candidate pins the
				// edge's relative port to that candidate's offset and sets the descriptor's
				// secondary flag for that end.
				portCandidate = (PortCandidate)edgePortCandidates[edgeList.FirstEdge()];
				if (portCandidate != null && portCandidate.Fixed && portCandidate.Fixed)
				{
					layoutGraph.SetSourcePointRel(currentEdge, new YPoint(portCandidate.XOffset, portCandidate.YOffset));
					selectedDescriptor.SetSecondaryFlag(true, true);
				}
				portCandidate2 = (PortCandidate)edgePortCandidates[edgeList.LastEdge()];
				if (portCandidate2 != null && portCandidate2.Fixed && portCandidate2.Fixed)
				{
					layoutGraph.SetTargetPointRel(currentEdge, new YPoint(portCandidate2.XOffset, portCandidate2.YOffset));
					selectedDescriptor.SetSecondaryFlag(false, true);
				}
			}
			bool flag2 = portCandidate != null && portCandidate.Fixed && portCandidate.Fixed;
			bool flag3 = portCandidate2 != null && portCandidate2.Fixed && portCandidate2.Fixed;
			// An end counts as fixed either from the candidate just used or from the descriptor's
			// primary flag for that end.
			flag3 = flag3 || selectedDescriptor.GetPrimaryFlag(false);
			flag2 = flag2 || selectedDescriptor.GetPrimaryFlag(true);
			flag = MarkOverlappingSegments(yList, flag2, flag3);
			num++;
		}
		if (!flag)
		{
			return null;
		}
		return yList;
	}

	/// <summary>
	/// Computes the extent of the non-vertical segments in the working graph: the minimum start X/Y
	/// and the maximum end X/Y. The maxima start at 0, and the minima stay double.MaxValue when no
	/// such segment exists.
	/// </summary>
	private void ComputeBounds()
	{
		double num = double.MaxValue;
		double num2 = 0.0;
		double num3 = double.MaxValue;
		double num4 = 0.0;
		INodeCursor nodeCursor = workingGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			// Every working-graph node is expected to have a segment here, because IsVertical is
			// called without a null check.
			RoutingPatch segment = (RoutingPatch)nodeSegments.Get(nodeCursor.Node);
			if (!segment.IsVertical())
			{
				if (segment.startPoint.X < num)
				{
					num = segment.startPoint.X;
				}
				if (segment.startPoint.Y < num3)
				{
					num3 = segment.startPoint.Y;
				}
				if (segment.endPoint.X > num2)
				{
					num2 = segment.endPoint.X;
				}
				if (segment.endPoint.Y > num4)
				{
					num4 = segment.endPoint.Y;
				}
			}
			nodeCursor.Next();
		}
		boundsLeft = num;
		boundsRight = num2;
		boundsTop = num3;
		bottomBound = num4;
	}

	/// <summary>
	/// Finds which endpoint node lies leftmost, rightmost, topmost and bottommost; ties go to the
	/// source because of the equality checks. All segment indices are reset to 0 before spacing is
	/// propagated from the widest segment on each outer side.
	/// </summary>
	private void AssignPortSpacing()
	{
		double x = layoutGraph.GetX(sourceNode);
		double x2 = layoutGraph.GetX(targetNode);
		double num = Math.Min(x, x2);
		Node leftNode;
		if (num == x)
		{
			leftNode = sourceNode;
		}
		else
		{
			leftNode = targetNode;
		}
		x += layoutGraph.GetWidth(sourceNode);
		x2 += layoutGraph.GetWidth(targetNode);
		double num2 = Math.Max(x, x2);
		Node rightNode;
		if (num2 == x)
		{
			rightNode = sourceNode;
		}
		else
		{
			rightNode = targetNode;
		}
		x = layoutGraph.GetY(sourceNode);
		x2 = layoutGraph.GetY(targetNode);
		double num3 = Math.Min(x, x2);
		Node topNode;
		if (num3 == x)
		{
			topNode = sourceNode;
		}
		else
		{
			topNode = targetNode;
		}
		x += layoutGraph.GetHeight(sourceNode);
		x2 += layoutGraph.GetHeight(targetNode);
		double num4 = Math.Max(x, x2);
		Node bottomNode;
		if (num4 == x)
		{
			bottomNode = sourceNode;
		}
		else
		{
			bottomNode = targetNode;
		}
		// West and north sides are ordered by distance from the top-left corner of the two nodes'
		// combined box, and east and south sides from its bottom-right corner.
		EdgeDistanceComparer distanceComparer = new EdgeDistanceComparer(new YPoint(num, num3), nodeSegments);
		EdgeDistanceComparer distanceComparer2 = new EdgeDistanceComparer(new YPoint(num2, num4), nodeSegments);
		INodeCursor nodeCursor = workingGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			OrthogonalSegment orthogonalSegment = (OrthogonalSegment)nodeSegments.Get(nodeCursor.Node);
			if (orthogonalSegment != null)
			{
				orthogonalSegment.SetIndex(0);
			}
			nodeCursor.Next();
		}
		PortSideBuckets portSideBuckets = (PortSideBuckets)nodeAdjacencies.Get(leftNode);
		RoutingPatch segment = FindLargestRoutingNode(portSideBuckets.west);
		if (segment != null)
		{
			PropagateSpacing(segment, distanceComparer);
		}
		portSideBuckets = (PortSideBuckets)nodeAdjacencies.Get(topNode);
		segment = FindLargestRoutingNode(portSideBuckets.north);
		if (segment != null)
		{
			PropagateSpacing(segment, distanceComparer);
		}
		portSideBuckets = (PortSideBuckets)nodeAdjacencies.Get(rightNode);
		segment = FindLargestRoutingNode(portSideBuckets.east);
		if (segment != null)
		{
			PropagateSpacing(segment, distanceComparer2);
		}
		portSideBuckets = (PortSideBuckets)nodeAdjacencies.Get(bottomNode);
		segment = FindLargestRoutingNode(portSideBuckets.south);
		if (segment != null)
		{
			PropagateSpacing(segment, distanceComparer2);
		}
	}

	/// <summary>
	/// Returns the widest segment in the list. The first one wins ties, and the result is null for
	/// an empty list or one whose widths are all 0 or less.
	/// </summary>
	private RoutingPatch FindLargestRoutingNode(YList segmentList)
	{
		double num = 0.0;
		RoutingPatch result = null;
		ICursor cursor = segmentList.Cursor();
		while (cursor.Ok)
		{
			RoutingPatch segment = (RoutingPatch)cursor.Current;
			double num2 = segment.GetWidth();
			if (num2 > num)
			{
				result = segment;
				num = num2;
			}
			cursor.Next();
		}
		return result;
	}

	/// <summary>
	/// Sorts the segment node's incident edges with the comparer and gives the neighbouring
	/// segments indices 0, 2, 4, and so on, but never lowers an index already set. Example:
	/// existing indices 3, 0, 0 become 3, 2, 4.
	/// </summary>
	private void PropagateSpacing(RoutingPatch startSegment, EdgeDistanceComparer distanceComparer)
	{
		Node node = (Node)segmentNodeMap.Get(startSegment);
		distanceComparer.SetNode(node);
		EdgeList edgeList = new EdgeList(node.GetEdgeCursor());
		edgeList.Sort(distanceComparer);
		int num = 0;
		IEdgeCursor edges = edgeList.Edges();
		while (edges.Ok)
		{
			Edge edge = edges.Edge;
			OrthogonalSegment orthogonalSegment = (OrthogonalSegment)nodeSegments.Get(edge.Opposite(node));
			if (orthogonalSegment != null)
			{
				int num2 = Math.Max(num, orthogonalSegment.GetIndex());
				orthogonalSegment.SetIndex(num2);
				num += 2;
			}
			edges.Next();
		}
	}

	/// <summary>
	/// Returns one shared, reusable buffer that is at least size long, may be longer and keeps old
	/// contents. A new array holds at least 500 entries, or size+20.
	/// </summary>
	internal virtual Edge[] GetEdgeBuffer(int size)
	{
		if (edgeArray == null || edgeArray.Length < size)
		{
			if (edgeArray == null)
			{
				edgeArray = new Edge[Math.Max(size + 20, 500)];
			}
			else
			{
				edgeArray = new Edge[Math.Max(size + 20, edgeArray.Length)];
			}
		}
		return edgeArray;
	}

	/// <summary>
	/// True when every candidate at this end (flag true for the source) has a direction in the
	/// allowed set of three sides. flag1 decides whether the excluded side is north or south rather
	/// than east or west, and flag2 together with the end decides which one. The target end
	/// excludes the side opposite to the source end's. Null or empty candidates give true, and a
	/// candidate with several directions passes if any of them is allowed.
	/// </summary>
	private bool HasOnlyAllowedPorts(EdgeRouteInfo descriptor, bool flag, bool flag1, bool flag2)
	{
		System.Collections.Generic.ICollection<object> collection = descriptor.GetObjects(flag);
		if (collection != null && !CollectionExtensions.IsEmptyCollection(collection))
		{
			bool result = true;
			IToggleable enumerator = CollectionExtensions.AsIterator(collection);
			while (enumerator.IsEnabled())
			{
				PortCandidate portCandidate = (PortCandidate)enumerator.GetValue();
				result = result && ((!flag) ? (flag1 ? (flag2 ? (portCandidate.IsInDirection(PortDirections.South) || portCandidate.IsInDirection(PortDirections.East) || portCandidate.IsInDirection(PortDirections.West)) : (portCandidate.IsInDirection(PortDirections.North) || portCandidate.IsInDirection(PortDirections.East) || portCandidate.IsInDirection(PortDirections.West))) : (flag2 ? (portCandidate.IsInDirection(PortDirections.East) || portCandidate.IsInDirection(PortDirections.North) || portCandidate.IsInDirection(PortDirections.South)) : (portCandidate.IsInDirection(PortDirections.West) || portCandidate.IsInDirection(PortDirections.North) || portCandidate.IsInDirection(PortDirections.South)))) : (flag1 ? (flag2 ? (portCandidate.IsInDirection(PortDirections.North) || portCandidate.IsInDirection(PortDirections.East) || portCandidate.IsInDirection(PortDirections.West)) : (portCandidate.IsInDirection(PortDirections.South) || portCandidate.IsInDirection(PortDirections.East) || portCandidate.IsInDirection(PortDirections.West))) : (flag2 ? (portCandidate.IsInDirection(PortDirections.West) || portCandidate.IsInDirection(PortDirections.North) || portCandidate.IsInDirection(PortDirections.South)) : (portCandidate.IsInDirection(PortDirections.East) || portCandidate.IsInDirection(PortDirections.North) || portCandidate.IsInDirection(PortDirections.South)))));
			}
			return result;
		}
		return true;
	}
}
