/*
 * Builds and queries the routing graph that an orthogonal edge router searches, and exposes the
 * router's settings. BuildRoutingIndex runs a sweepline over the layout and gives each
 * non-degenerate horizontal and vertical patch a node in a separate working graph. It links each
 * vertical patch to the intersecting neighbours that already have nodes, then allocates versioned
 * node and edge maps over that graph. CreateEdgesToSegments and ConnectNodeToPorts add edges from
 * an outside node to qualifying patch nodes, and RemoveIncidentEdges deletes such edges again.
 * GetSegmentAnchorPoint turns a chosen patch into a concrete point using the grid and port-style
 * flags, which the properties below set.
 */
using System;
using System.Collections;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using static zaldaNia.Algorithms.Util.Maps;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;

internal partial class OrthogonalEdgeRouter : LayoutStageBase {

	private partial class LabelObstacleBuilder {
		private LayoutGraph layoutGraph;
		private NodeList createdNodes;

		/// <summary>
		/// Keeps the layout graph and starts with an empty list of nodes created so far.
		/// </summary>
		internal LabelObstacleBuilder(LayoutGraph graph) {
			layoutGraph = graph;
			createdNodes = new NodeList();
		}
	}

	/// <summary>
	/// Key for a per-node boolean data provider; the owner type and name passed here keep it apart
	/// from other keys.
	/// </summary>
	private static readonly NodeDpKey<bool> NodeSizeCheckedKey = new NodeDpKey<bool>(typeof(OrthogonalEdgeRouter), "OrthogonalEdgeRouterNodeSizeCheckedDpKey");

	/// <summary>
	/// Returns the point where a route meets a node through the given patch. For a vertical patch,
	/// x is chosen inside the patch's x span and y lies on the node's top or bottom border. For a
	/// horizontal patch the axes swap. Which rule picks the free coordinate depends on grid
	/// routing, the three port-style flags and center alignment. The reference point only decides
	/// which patch end is nearer.
	/// </summary>
	private YPoint GetSegmentAnchorPoint(Node node, RoutingPatch segment, YPoint referencePoint) {
		double x = 0d;
		double y = 0d;
		if (segment.IsVertical()) {
			// Grid mode snaps to grid lines instead of insetting by clearance, so the result
			// always lies on the grid.
			if (isGridRouting) {
				if (isStyleConstant1) {
					if (alignToNodeCenter) {
						x = SelectGridLine(segment, layoutGraph.GetCenterX(node));
					} else if (Math.Abs(segment.startPoint.X - referencePoint.X) <= Math.Abs(segment.endPoint.X - referencePoint.X)) {
						x = SnapToGridLine(segment, true, true);
					} else {
						x = SnapToGridLine(segment, true, false);
					}
				} else if (!(avoidBends || isStyleConstant3)) {
					x = SnapToGridLine(segment, true, true);
				} else if (alignToNodeCenter) {
					x = SelectGridLine(segment, layoutGraph.GetCenterX(node));
				} else {
					x = GetGridLineForSegment(segment);
				}
			} else if (isStyleConstant1) {
				if (alignToNodeCenter) {
					double centerX = layoutGraph.GetCenterX(node);
					double low = centerX - clearance;
					double high = centerX + clearance;
					// Keeps the node center when a full clearance fits on both sides. Example:
					// center 50, clearance 5, patch 40..70 gives 50. With patch 48..70 the low
					// side fails, so x = 53. With patch 40..52 the high side fails, so x = 47.
					if (low >= segment.startPoint.X && high <= segment.endPoint.X) {
						x = centerX;
					} else if (low >= segment.startPoint.X) {
						x = segment.endPoint.X - clearance;
					} else {
						x = segment.startPoint.X + clearance;
					}

					// When the patch is narrower than twice the clearance, the inset can land
					// outside it. Example: patch 40..44, center 42, clearance 5 gives 45, which is
					// replaced by the patch center 42.
					if (x < segment.startPoint.X || x > segment.endPoint.X) {
						x = segment.GetCenterX();
					}
				} else if (Math.Abs(segment.startPoint.X - referencePoint.X) <= Math.Abs(segment.endPoint.X - referencePoint.X)) {
					// Insets by the clearance from whichever patch end is nearer the reference
					// point.
					x = segment.startPoint.X + clearance;
				} else {
					x = segment.endPoint.X - clearance;
				}
			} else if (!(avoidBends || isStyleConstant3)) {
				x = segment.startPoint.X + clearance;
			} else {
				// Medium and High styles center on the node or, without center alignment, on the
				// patch itself. The same clamp and fallback as above then apply.
				double center = (alignToNodeCenter ? layoutGraph.GetCenterX(node) : segment.GetCenterX());
				double low = center - clearance;
				double high = center + clearance;
				if (low >= segment.startPoint.X && high <= segment.endPoint.X) {
					x = center;
				} else if (low >= segment.startPoint.X) {
					x = segment.endPoint.X - clearance;
				} else {
					x = segment.startPoint.X + clearance;
				}

				if (x < segment.startPoint.X || x > segment.endPoint.X) {
					x = segment.GetCenterX();
				}
			}

			// With node centers enabled the fixed coordinate is the node center instead of a
			// border.
			if (skipRouting) {
				y = layoutGraph.GetCenterY(node);
			} else if (segment.startPoint.Y < layoutGraph.GetY(node)) {
				y = layoutGraph.GetY(node);
			} else {
				y = layoutGraph.GetY(node) + layoutGraph.GetHeight(node);
			}
		} else {
			// Mirror of the vertical case with x and y exchanged.
			if (isGridRouting) {
				if (isStyleConstant1) {
					if (alignToNodeCenter) {
						// In grid mode, horizontal segments with center alignment use the grid
						// line nearest the node centre, as in the vertical case.
						y = SelectGridLine(segment, layoutGraph.GetCenterY(node));
					} else if (Math.Abs(segment.startPoint.Y - referencePoint.Y) <= Math.Abs(segment.endPoint.Y - referencePoint.Y)) {
						y = SnapToGridLine(segment, false, true);
					} else {
						y = SnapToGridLine(segment, false, false);
					}
				} else if (!(avoidBends || isStyleConstant3)) {
					y = SnapToGridLine(segment, false, true);
				} else if (alignToNodeCenter) {
					y = SelectGridLine(segment, layoutGraph.GetCenterY(node));
				} else {
					y = GetGridLineForSegment(segment);
				}
			} else if (isStyleConstant1) {
				if (alignToNodeCenter) {
					double centerY = layoutGraph.GetCenterY(node);
					double low = centerY - clearance;
					double high = centerY + clearance;
					if (low >= segment.startPoint.Y && high <= segment.endPoint.Y) {
						y = centerY;
					} else if (low >= segment.startPoint.Y) {
						y = segment.endPoint.Y - clearance;
					} else {
						y = segment.startPoint.Y + clearance;
					}

					if (y < segment.startPoint.Y || y > segment.endPoint.Y) {
						y = segment.GetCenterY();
					}
				} else if (Math.Abs(segment.startPoint.Y - referencePoint.Y) <= Math.Abs(segment.endPoint.Y - referencePoint.Y)) {
					y = segment.startPoint.Y + clearance;
				} else {
					y = segment.endPoint.Y - clearance;
				}
			} else if (!(avoidBends || isStyleConstant3)) {
				y = segment.startPoint.Y + clearance;
			} else {
				double center = (alignToNodeCenter ? layoutGraph.GetCenterY(node) : segment.GetCenterY());
				double low = center - clearance;
				double high = center + clearance;
				if (low >= segment.startPoint.Y && high <= segment.endPoint.Y) {
					y = center;
				} else if (low >= segment.startPoint.Y) {
					y = segment.endPoint.Y - clearance;
				} else {
					y = segment.startPoint.Y + clearance;
				}

				if (y < segment.startPoint.Y || y > segment.endPoint.Y) {
					y = segment.GetCenterY();
				}
			}

			// A patch starting left of the node meets its left border; otherwise it meets the
			// right border.
			if (skipRouting) {
				x = layoutGraph.GetCenterX(node);
			} else if (segment.startPoint.X < layoutGraph.GetX(node)) {
				x = layoutGraph.GetX(node);
			} else {
				x = layoutGraph.GetX(node) + layoutGraph.GetWidth(node);
			}
		}

		return new YPoint(x, y);
	}

	/// <summary>
	/// Deletes every edge in the list from the working graph, then any edges still touching the
	/// node. This leaves the node isolated. The list object itself is not cleared.
	/// </summary>
	private void RemoveIncidentEdges(Node node, EdgeList edges) {
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			_ = (RoutingPatch)nodeSegments.Get(edge.Opposite(node));
			workingGraph.RemoveEdge(edge);
			edgeCursor.Next();
		}

		if (node.Degree > 0) {
			IEdgeCursor remainingCursor = node.GetEdgeCursor();
			while (remainingCursor.Ok) {
				Edge remaining = remainingCursor.Edge;
				_ = (RoutingPatch)nodeSegments.Get(remaining.Opposite(node));
				workingGraph.RemoveEdge(remaining);
				remainingCursor.Next();
			}
		}
	}

	/// <summary>
	/// Connects the given node to every qualifying patch in the north, south, west and east lists
	/// stored for it by the sweepline. New edges go from the passed target to the patch nodes and
	/// are appended in that side order. BuildRoutingIndex must have filled nodeAdjacencies first.
	/// </summary>
	private void ConnectNodeToPorts(Node node, Node target, EdgeList edges) {
		PortSideBuckets buckets = (PortSideBuckets)nodeAdjacencies.Get(node);
		CreateEdgesToSegments(buckets.north, target, edges, null);
		CreateEdgesToSegments(buckets.south, target, edges, null);
		CreateEdgesToSegments(buckets.west, target, edges, null);
		CreateEdgesToSegments(buckets.east, target, edges, null);
	}

	/// <summary>
	/// Adds an edge from source to the node of each usable patch and records it in the list. If a
	/// candidate is given, it is also mapped to that edge. Null entries are skipped, and an empty
	/// list returns at once.
	/// </summary>
	private void CreateEdgesToSegments(YList segments, Node source, EdgeList edges, PortCandidate candidate) {
		if (segments.Count == 0) {
			return;
		}

		ICursor cursor;
		if (isGridRouting) {
			cursor = segments.Cursor();
			while (cursor.Ok) {
				var segment = (RoutingPatch)cursor.Current;
				// In grid mode a patch is usable only if it spans at least one grid cell between
				// its start and end coordinates.
				if (segment != null && CountGridCells(segment.GetStartCoordinate(), segment.GetEndCoordinate()) > 0) {
					Node segmentNode = (Node)segmentNodeMap.Get(segment);
					Edge edge = workingGraph.CreateEdge(source, segmentNode);
					edges.Add(edge);
					if (candidate != null) {
						edgePortCandidates[edge] = candidate;
					}
				}

				cursor.Next();
			}

			return;
		}

		// Without a grid a patch must be at least clearance + 1 long, or be selected. Example:
		// clearance 5 gives a minimum of 6, so a 5.5-long unselected patch gets no edge.
		double minLength = clearance + 1d;
		cursor = segments.Cursor();
		while (cursor.Ok) {
			var segment = (RoutingPatch)cursor.Current;
			if (segment != null && (segment.GetLength() >= minLength || segment.isSelected)) {
				Node segmentNode = (Node)segmentNodeMap.Get(segment);
				Edge edge = workingGraph.CreateEdge(source, segmentNode);
				edges.Add(edge);
				if (candidate != null) {
					edgePortCandidates[edge] = candidate;
				}
			}

			cursor.Next();
		}
	}

	/// <summary>
	/// Walks the edges in list order from start, stepping each time to the opposite endpoint and
	/// recording that node's patch. It stops at the first node without a patch. Example: edges
	/// (s,a),(a,b) from s give [patch(a), patch(b)]. The edges must form a path in that order.
	/// </summary>
	private YList CollectSegmentChain(EdgeList edges, Node start) {
		var chain = new YList();
		Node current = start;
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Node next = edgeCursor.Edge.Opposite(current);
			var segment = (RoutingPatch)nodeSegments.Get(next);
			if (segment == null) {
				break;
			}

			chain.Add(segment);
			current = next;
			edgeCursor.Next();
		}

		return chain;
	}

	/// <summary>
	/// Splits all layout edges by the affected-edges provider. Index 0 holds edges marked true and
	/// index 1 the rest. The provider must be registered.
	/// </summary>
	private EdgeList[] SplitEdgesByDirection() {
		IDataProvider dataProvider = layoutGraph.GetDataProvider(AffectedEdgesKey());
		var result = new EdgeList[2] {
			new EdgeList(),
			new EdgeList()
		};
		IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			if (dataProvider.GetBool(edgeCursor.Edge)) {
				result[0].Add(edgeCursor.Edge);
			} else {
				result[1].Add(edgeCursor.Edge);
			}

			edgeCursor.Next();
		}

		return result;
	}

	/// <summary>
	/// Rebuilds the working graph from a fresh sweepline run. Horizontal patches get nodes first,
	/// so the vertical pass can find them through segmentNodeMap. Neighbours without a node are
	/// skipped. Earlier routing state is replaced, so maps from a previous run must not be reused.
	/// </summary>
	private void BuildRoutingIndex() {
		var sweepline = CreateRouter();
		rightPortTable = new ElapsedTimer();
		sweepline.RunSweep();
		rightPortTable.Stop();
		YList verticalPatches = sweepline.VerticalPatches;
		YList horizontalPatches = sweepline.HorizontalPatches;
		IDataProvider neighbors = sweepline.PatchNeighbors;
		edgeFlags = sweepline.PatchNodes;
		nodeAdjacencies = sweepline.NodeInfos;
		if (printDiagnostics) {
			Console.Out.Write(sweepline.Statistics);
		}

		horizontalPortTable = new ElapsedTimer();
		// Disposes the old node map on the old graph before that graph is replaced.
		if (nodeSegments != null && workingGraph != null) {
			workingGraph.DisposeNodeMap(nodeSegments);
		}

		workingGraph = new Graph();
		nodeSegments = workingGraph.CreateNodeMap();
		segmentNodeMap = new RouteSegmentDataProvider();
		horizontalPortTable.Stop();
		rigBuildTimer = new ElapsedTimer();
		ICursor cursor = horizontalPatches.Cursor();
		while (cursor.Ok) {
			var segment = (RoutingPatch)cursor.Current;
			// Unless every edge is routed, a patch that fails IsSegmentRoutable is unlinked from
			// its neighbours and gets no node.
			if (edgeMode != (sbyte) Scope.RouteAllEdges && !IsSegmentRoutable(segment)) {
				DetachSegment(segment);
			} else if (segment.GetStartCoordinate() != segment.GetEndCoordinate()) {
				Node node = workingGraph.CreateNode();
				segmentNodeMap.SetValue(segment, node);
				nodeSegments.Set(node, segment);
			}

			cursor.Next();
		}

		ICursor verticalCursor = verticalPatches.Cursor();
		while (verticalCursor.Ok) {
			var segment = (RoutingPatch)verticalCursor.Current;
			if (edgeMode != (sbyte) Scope.RouteAllEdges && !IsSegmentRoutable(segment)) {
				DetachSegment(segment);
			} else if (segment.GetStartCoordinate() != segment.GetEndCoordinate()) {
				Node node = workingGraph.CreateNode();
				segmentNodeMap.SetValue(segment, node);
				nodeSegments.Set(node, segment);
				// Builds the patch as a rectangle from its two corner points. An edge is added
				// only where it intersects a neighbour's rectangle.
				var bounds = new Rectangle2D(segment.startPoint.X, segment.startPoint.Y, segment.endPoint.X - segment.startPoint.X, segment.endPoint.Y - segment.startPoint.Y);
				ICursor neighborCursor = ((YList)neighbors.Get(segment)).Cursor();
				while (neighborCursor.Ok) {
					var neighbor = (RoutingPatch)neighborCursor.Current;
					if (neighbor.GetStartCoordinate() != neighbor.GetEndCoordinate()) {
						var neighborBounds = new Rectangle2D(neighbor.startPoint.X, neighbor.startPoint.Y, neighbor.endPoint.X - neighbor.startPoint.X, neighbor.endPoint.Y - neighbor.startPoint.Y);
						if ((Node)segmentNodeMap.Get(neighbor) != null && bounds.Intersects(neighborBounds)) {
							workingGraph.CreateEdge(node, (Node)segmentNodeMap.Get(neighbor));
						}
					}

					neighborCursor.Next();
				}
			}

			verticalCursor.Next();
		}

		rigBuildTimer.Stop();
		// These counts are the initial graph size reported as "RIG initially" in the statistics.
		bendCount = workingGraph.NodeCount;
		channelCount = workingGraph.EdgeCount;
		// Per-node and per-edge search maps, each starting at 0.
		nodeDataMap = new VersionedIntMap(workingGraph.CreateNodeMap(), 0);
		nodeEdgeAfter = workingGraph.CreateNodeMap();
		edgeOfNodeMap = workingGraph.CreateNodeMap();
		distanceFromTarget = new VersionedDoubleMap(workingGraph.CreateNodeMap(), 0d);
		distanceFromSource = new VersionedDoubleMap(workingGraph.CreateNodeMap(), 0d);
		edgeCostMap = new VersionedDoubleMap(workingGraph.CreateEdgeMap(), 0d);
		edgeData = new VersionedDoubleMap(workingGraph.CreateEdgeMap(), 0d);
		// Extra node map and element pool are created only when bend cost is positive.
		if (HasPositiveBendCost()) {
			dummyOwnerMap = workingGraph.CreateNodeMap();
			geometry = new GraphElementPool(workingGraph);
		}
	}

	/// <summary>
	/// Writes the same value for every edge of the graph and returns the map, so a call can be
	/// chained.
	/// </summary>
	internal virtual IEdgeMap SetEdgeDoubleValues(Graph graph, IEdgeMap edgeMap, double value) {
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			edgeMap.SetDouble(edgeCursor.Edge, value);
			edgeCursor.Next();
		}

		return edgeMap;
	}

	/// <summary>
	/// Writes the same double for every node and returns the map.
	/// </summary>
	internal virtual INodeMap SetNodeDoubleValues(Graph graph, INodeMap nodeMap, double value) {
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			nodeMap.SetDouble(nodeCursor.Node, value);
			nodeCursor.Next();
		}

		return nodeMap;
	}

	/// <summary>
	/// Writes the same int for every node and returns the map.
	/// </summary>
	internal virtual INodeMap SetNodeIntValues(Graph graph, INodeMap nodeMap, int value) {
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			nodeMap.SetInt(nodeCursor.Node, value);
			nodeCursor.Next();
		}

		return nodeMap;
	}

	/// <summary>
	/// A non-fixed patch is always routable. A fixed one is routable only if HasConflictingPorts
	/// finds a matching port on one of its adjacent nodes.
	/// </summary>
	private bool IsSegmentRoutable(RoutingPatch segment) {
		bool result = true;
		if (segment.IsFixed()) {
			result = HasConflictingPorts(segment);
		}

		return result;
	}

	/// <summary>
	/// Checks every node in the side lists that face the patch's axis: north and south lists for
	/// vertical patches, west and east for horizontal ones, including the distant lists. Results
	/// are OR-ed, so all nodes are visited.
	/// </summary>
	private bool HasConflictingPorts(RoutingPatch segment) {
		bool result = false;
		var buckets = (PortSideBuckets)edgeFlags.Get(segment);
		if (segment.IsVertical()) {
			ICursor northCursor = buckets.north.Cursor();
			while (northCursor.Ok) {
				result |= HasPortInRange((Node)northCursor.Current, segment);
				northCursor.Next();
			}

			ICursor southCursor = buckets.south.Cursor();
			while (southCursor.Ok) {
				result |= HasPortInRange((Node)southCursor.Current, segment);
				southCursor.Next();
			}

			ICursor northDistantCursor = buckets.northDistant.Cursor();
			while (northDistantCursor.Ok) {
				result |= HasPortInRange((Node)northDistantCursor.Current, segment);
				northDistantCursor.Next();
			}

			ICursor southDistantCursor = buckets.southDistant.Cursor();
			while (southDistantCursor.Ok) {
				result |= HasPortInRange((Node)southDistantCursor.Current, segment);
				southDistantCursor.Next();
			}
		} else {
			ICursor westCursor = buckets.west.Cursor();
			while (westCursor.Ok) {
				result |= HasPortInRange((Node)westCursor.Current, segment);
				westCursor.Next();
			}

			ICursor eastCursor = buckets.east.Cursor();
			while (eastCursor.Ok) {
				result |= HasPortInRange((Node)eastCursor.Current, segment);
				eastCursor.Next();
			}

			ICursor westDistantCursor = buckets.westDistant.Cursor();
			while (westDistantCursor.Ok) {
				result |= HasPortInRange((Node)westDistantCursor.Current, segment);
				westDistantCursor.Next();
			}

			ICursor eastDistantCursor = buckets.eastDistant.Cursor();
			while (eastDistantCursor.Ok) {
				result |= HasPortInRange((Node)eastDistantCursor.Current, segment);
				eastDistantCursor.Next();
			}
		}

		return result;
	}

	/// <summary>
	/// Reports whether an affected edge at the node has a strong port constraint on the side facing
	/// the patch. It also checks edges that have no constraint but a fixed port candidate in that
	/// direction. Either way the port coordinate must fall within the patch span, ends included.
	/// </summary>
	private bool HasPortInRange(Node node, RoutingPatch segment) {
		bool result = false;
		double start = segment.GetStartCoordinate();
		double end = segment.GetEndCoordinate();
		IDataProvider dataProvider = layoutGraph.GetDataProvider(AffectedEdgesKey());
		// The side code depends on where the patch center lies relative to the node center: 1 or 2
		// on the y axis for vertical patches, 8 or 4 on the x axis for horizontal ones.
		sbyte side = (segment.IsVertical() ? ((segment.GetCenterY() < layoutGraph.GetCenterY(node)) ? ((sbyte)1) : ((sbyte)2)) : ((segment.GetCenterX() < layoutGraph.GetCenterX(node)) ? ((sbyte)8) : ((sbyte)4)));
		IEdgeCursor inEdgeCursor = node.GetInEdgeCursor();
		while (inEdgeCursor.Ok) {
			Edge edge = inEdgeCursor.Edge;
			if (dataProvider.GetBool(edge)) {
				PortConstraint tPC = PortConstraint.GetTPC(layoutGraph, edge);
				if (tPC != null && tPC.Strong && (sbyte)tPC.Side == side) {
					double coordinate = (segment.IsVertical() ? layoutGraph.GetTargetPointAbs(edge).X : layoutGraph.GetTargetPointAbs(edge).Y);
					// Inclusive bounds: with a patch spanning 10..30, a port at exactly 30 counts.
					result |= start <= coordinate && end >= coordinate;
				}

				// Port candidates are consulted only when the edge has no target port constraint
				// at all.
				if (tPC == null) {
					PortCandidate portCandidate = FindFixedPortCandidate(PortCandidateHelper.GetPortCandidateCollection(layoutGraph, edge, false));
					if (portCandidate != null && portCandidate.Fixed && (int)portCandidate.Direction == (side & 0xF)) {
						double coordinate = (segment.IsVertical() ? layoutGraph.GetTargetPointAbs(edge).X : layoutGraph.GetTargetPointAbs(edge).Y);
						result |= start <= coordinate && end >= coordinate;
					}
				}
			}

			inEdgeCursor.Next();
		}

		IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor();
		while (outEdgeCursor.Ok) {
			Edge outEdge = outEdgeCursor.Edge;
			if (dataProvider.GetBool(outEdge)) {
				PortConstraint sPC = PortConstraint.GetSPC(layoutGraph, outEdge);
				if (sPC != null && sPC.Strong && (sbyte)sPC.Side == side) {
					double coordinate = (segment.IsVertical() ? layoutGraph.GetSourcePointAbs(outEdge).X : layoutGraph.GetSourcePointAbs(outEdge).Y);
					result |= start <= coordinate && end >= coordinate;
				}

				if (sPC == null) {
					PortCandidate sourceCandidate = FindFixedPortCandidate(PortCandidateHelper.GetPortCandidateCollection(layoutGraph, outEdge, true));
					if (sourceCandidate != null && sourceCandidate.Fixed && (int)sourceCandidate.Direction == (side & 0xF)) {
						double coordinate = (segment.IsVertical() ? layoutGraph.GetSourcePointAbs(outEdge).X : layoutGraph.GetSourcePointAbs(outEdge).Y);
						result |= start <= coordinate && end >= coordinate;
					}
				}
			}

			outEdgeCursor.Next();
		}

		return result;
	}

	private PortCandidate FindFixedPortCandidate(IEnumerable candidates) {
		if (candidates == null) {
			return null;
		}

		PortCandidate result = null;
		IToggleable iterator = CollectionExtensions.AsObjectIterator(candidates);
		while (iterator.IsEnabled()) {
			PortCandidate candidate = (PortCandidate)iterator.GetValue();
			if (result == null) {
				result = candidate;
			}

			if (!candidate.Fixed) {
				result = candidate;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Removes the patch from each side list of its port-side buckets, using a separate code per
	/// list. It then unlinks it from every segment attached at its start and end. The patch object
	/// must be an OrthogonalSegment, or the cast throws.
	/// </summary>
	private void DetachSegment(RoutingPatch segment) {
		var buckets = (PortSideBuckets)edgeFlags.Get(segment);
		if (segment.IsVertical()) {
			RemoveSegmentFromAssignedLists(buckets.north, segment, 2);
			RemoveSegmentFromAssignedLists(buckets.northDistant, segment, 20);
			RemoveSegmentFromAssignedLists(buckets.south, segment, 1);
			RemoveSegmentFromAssignedLists(buckets.southDistant, segment, 10);
		} else {
			RemoveSegmentFromAssignedLists(buckets.west, segment, 4);
			RemoveSegmentFromAssignedLists(buckets.westDistant, segment, 40);
			RemoveSegmentFromAssignedLists(buckets.east, segment, 8);
			RemoveSegmentFromAssignedLists(buckets.eastDistant, segment, 80);
		}

		OrthogonalSegment orthogonal = (OrthogonalSegment)(object)segment;
		ICursor startCursor = orthogonal.startSegments.Cursor();
		while (startCursor.Ok) {
			((OrthogonalSegment)startCursor.Current).RemoveSegment(false, orthogonal);
			startCursor.Next();
		}

		ICursor endCursor = orthogonal.endSegments.Cursor();
		while (endCursor.Ok) {
			((OrthogonalSegment)endCursor.Current).RemoveSegment(true, orthogonal);
			endCursor.Next();
		}
	}

	/// <summary>
	/// Builds a multi-line report of scope, grid width or minimum distance, edge counts, graph
	/// sizes and timers. An unknown scope value adds no name.
	/// </summary>
	private string GetStatisticsReport() {
		string text = string.Empty;
		text += "\n===Orthogonal Edge Router===\n";
		text += "Chosen style is ";
		switch (edgeMode) {
		case (sbyte) Scope.RouteAllEdges:
			text += "ROUTE_ALL_EDGES";
			break;
		case (sbyte) Scope.RouteAffectedEdges:
			text += "ROUTE_SELECTED_EDGES";
			break;
		case (sbyte) Scope.RouteEdgesAtAffectedNodes:
			text += "ROUTE_EDGES_AT_SELECTED_NODES";
			break;
		}

		if (isGridRouting) {
			text = text + "; Grid Width = " + baseSpacing + "\n";
		} else {
			text = text + "; Minimum Distance = " + baseDistance + "\n";
		}

		text = text + "Number of edges routed = " + routedEdgeCount + "\n";
		text = text + "Number of bad edges = " + badEdgeCount + "\n";
		text = text + "Total routing time = " + portTable + "\n";
		text = text + "Time for all edges = " + allEdgesTimer + "\n";
		text = text + "Number of Dijkstra runs = " + dijkstraRunCount + "\n";
		text = text + "Time for Dijkstra runs = " + bottomPortTable + "\n";
		text = text + "RIG initially = " + bendCount;
		text = text + " nodes, " + channelCount + " edges\n";
		text = text + "RIG finally = " + nodeCount;
		text = text + " nodes, " + edgeCount + " edges\n";
		text = text + "Time for preparing the RIG = " + horizontalPortTable + "\n";
		text = text + "Time for building the RIG = " + rigBuildTimer + "\n";
		text = text + "Time for decorating the RIG = " + channelPortTable + "\n";
		text += "Time for instantiating the sweepline ";
		text = text + "= " + leftPortTable + "\n";
		text = text + "Time for running the sweepline = " + rightPortTable + "\n";
		return text + "===Orthogonal Edge Router===\n";
	}

	public virtual Scope RoutingScope {
		get {
			return (Scope)edgeMode;
		}
		// Only the three listed scopes are accepted. Any other value throws, and the message shows
		// its numeric value.
		set {
			switch (value) {
			case Scope.RouteAllEdges:
			case Scope.RouteAffectedEdges:
			case Scope.RouteEdgesAtAffectedNodes:
				edgeMode = (sbyte)value;
				break;
			default:
				throw new ArgumentException("Argument '" + ((sbyte)value) + "' not allowed.");
			}
		}
	}

	public virtual bool UseGrid {
		get {
			return isGridRouting;
		}
		set {
			isGridRouting = value;
		}
	}

	/// <summary>
	/// Stores the integer coordinates as the grid origin point.
	/// </summary>
	public virtual void SetGridOrigin(int x, int y) {
		gridOrigin = new YPoint(x, y);
	}

	// The grid origin under the name the bus router's adapter asks for it.
	internal virtual YPoint GetPivotPoint() => GridOrigin;

	public virtual YPoint GridOrigin {
		get {
			return gridOrigin;
		}
	}

	public virtual int GridWidth {
		get {
			return baseSpacing;
		}
		// Values with magnitude below 2 are ignored, and negative values are stored as their
		// magnitude. Example: -10 sets 10 and 1 changes nothing. The value is copied to
		// gridSpacing too.
		set {
			if (Math.Abs(value) >= 2) {
				baseSpacing = Math.Abs(value);
				gridSpacing = baseSpacing;
			}
		}
	}

	public virtual int MinimumDistanceUnits {
		get {
			// Doubles the stored half distance back and truncates it. Example: a stored 5 reads as
			// 10.
			return LangSupport.TruncateToInt(baseDistance * 2.0);
		}
	}

	public virtual int MinimumDistance {
		set {
			// Values with magnitude below 4 are ignored. Half the magnitude becomes both
			// baseDistance and clearance. Example: 10 gives clearance 5, the inset used by
			// GetSegmentAnchorPoint and the 6-unit minimum in CreateEdgesToSegments.
			if (Math.Abs(value) >= 4) {
				baseDistance = Math.Abs(0.5 * value);
				clearance = baseDistance;
			}
		}
	}

	public virtual bool AllowNodeOverlap {
		get {
			// The backing flag holds the negation, so both accessors invert it.
			return !allowNodeOverlapFlag;
		}
		set {
			allowNodeOverlapFlag = !value;
		}
	}

	public virtual int SegmentSpacing {
		get {
			return fixedSpacing;
		}
		set {
			// Values whose magnitude is below 2 are ignored.
			if (Math.Abs(value) >= 2) {
				fixedSpacing = value;
			}
		}
	}

	public virtual bool KeepsOrthogonalBends {
		get {
			return keepsOrthogonalBends;
		}
		set {
			keepsOrthogonalBends = value;
		}
	}

	public virtual double CompactnessFactor {
		get {
			return compactnessFactor;
		}
		set {
			// Clamps to the range 0 to 1. Example: 1.5 is stored as 1.0 and -0.2 as 0.0.
			if (value < 0.0) {
				value = 0.0;
			}

			if (value > 1.0) {
				value = 1.0;
			}

			compactnessFactor = value;
		}
	}

	public virtual LevelSetting PortAssignmentStyle {
		get {
			return (LevelSetting)pathMode;
		}
		set {
			// At most one style flag becomes true. Any other level leaves all three false, which
			// selects the fallback branches in GetSegmentAnchorPoint.
			pathMode = (sbyte)value;
			isStyleConstant3 = value == LevelSetting.High;
			avoidBends = value == LevelSetting.Medium;
			isStyleConstant1 = value == LevelSetting.Low;
		}
	}

	public virtual bool IsPreprocessingEnabled {
		get {
			return isPreprocessingEnabled;
		}
		set {
			isPreprocessingEnabled = value;
		}
	}

	public virtual bool IsBendOptimized {
		get {
			return hasCustomLaneCount;
		}
		set {
			hasCustomLaneCount = value;
		}
	}

	public virtual int PortDistance {
		get {
			return customLaneCount;
		}
		set {
			// Stored as a magnitude, so -3 becomes 3.
			customLaneCount = Math.Abs(value);
		}
	}

	public virtual bool UseNodeCenters {
		get {
			return skipRouting;
		}
		// When set, GetSegmentAnchorPoint places the border coordinate at the node center.
		set {
			skipRouting = value;
		}
	}

	/// <summary>
	/// True when the bus provider exists and holds any non-null value for the node. A missing
	/// provider gives false.
	/// </summary>
	internal virtual bool HasEdgeDataKey(Node node) {
		IDataProvider dataProvider = layoutGraph.GetDataProvider(BusRoutingStage.BusnodeDpKey);
		if (dataProvider != null && dataProvider.Get(node) != null) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// True only when the node's bus value equals the vertical bus marker.
	/// </summary>
	internal virtual bool HasSourceEdgeMarker(Node node) {
		IDataProvider dataProvider = layoutGraph.GetDataProvider(BusRoutingStage.BusnodeDpKey);
		if (dataProvider != null && BusRoutingStage.VerticalBusMarker.Equals(dataProvider.Get(node))) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// True only when the node's bus value equals the horizontal bus marker.
	/// </summary>
	internal virtual bool HasTargetEdgeMarker(Node node) {
		IDataProvider dataProvider = layoutGraph.GetDataProvider(BusRoutingStage.BusnodeDpKey);
		if (dataProvider != null && BusRoutingStage.HorizontalBusMarker.Equals(dataProvider.Get(node))) {
			return true;
		}

		return false;
	}
}
