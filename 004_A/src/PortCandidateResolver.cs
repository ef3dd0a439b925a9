/*
 * Picks one port candidate for a group of edges that meet a node, during polyline routing.
 * ResolvePortCandidate first returns a candidate taken from any unflagged edge's current path, or
 * from any strong constraint or single fixed candidate. Only if no edge settles it does
 * ChooseCandidate run a fallback path search per edge, count the side each path leaves through,
 * and weigh those counts against the cheapest declared candidates on each side. A non-fixed result
 * is then placed by CalculatePortOffset along that side, near the opposite nodes' center and clear
 * of ports that other edges occupy. Direction codes 1, 4, 2 and 8 are north, east, south and west,
 * as ToPortDirection maps them.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;
using System.Collections.Generic;

class PortCandidateResolver {
	/// <summary>
	/// Used only to get the path search that ChooseCandidate runs for each edge.
	/// </summary>
	private readonly EdgeRouter router;
	/// <summary>
	/// A node with a non-null value here makes ChooseCandidate return null instead of choosing a
	/// candidate.
	/// </summary>
	private readonly IDataProvider ignoredNodesProvider;
	/// <summary>
	/// When every edge at the node is in the group, a side shorter than this is not steered toward
	/// the opposite nodes.
	/// </summary>
	private const double MinimumSideLength = 50d;
	private const int MinimumSlotCount = 3;
	internal PortCandidateResolver(EdgeRouter router, IDataProvider ignoredNodesProvider) {
		this.router = router;
		this.ignoredNodesProvider = ignoredNodesProvider;
	}

	/// <summary>
	/// Edge order matters, because the first edge that settles the port returns at once. An end
	/// counts as the source only if the node is the source and the source group id matches;
	/// otherwise the target end is used.
	/// </summary>
	internal virtual PortCandidate ResolvePortCandidate(EdgeList edges, Node node, LayoutGraph graph, PolylineRoutingContext context, object groupId) {
		IEdgeCursor edgeCursor = edges.Edges();
		Edge edge;
		bool atSource;
		while (edgeCursor.Ok) {
			edge = edgeCursor.Edge;
			atSource = edge.Source == node && groupId.Equals(context.GetPortGroupId(edge, true));
			// An unflagged edge keeps its current route, so its present port and first segment set
			// the candidate for the whole group.
			if (!context.IsEdgeFlagged(edge)) {
				return PortCandidateResolver.CreateCandidateFromPath(edge, atSource, graph);
			}
			PortCandidate portCandidate = PortCandidateResolver.GetFixedCandidate(edge, atSource, context, graph);
			if (portCandidate != null) {
				return portCandidate;
			}
			// A self-loop has both ends at this node, so its target end is checked too when that
			// end belongs to the same group.
			if (edge.SelfLoop && atSource && groupId.Equals(context.GetPortGroupId(edge, false))) {
				PortCandidate targetCandidate = PortCandidateResolver.GetFixedCandidate(edge, false, context, graph);
				if (targetCandidate != null) {
					return targetCandidate;
				}
			}
			edgeCursor.Next();
		}
		return this.ChooseCandidate(edges, node, graph, context, groupId);
	}

	private static PortCandidate CreateCandidateFromPath(Edge edge, bool atSource, LayoutGraph graph) {
		sbyte direction = PortCandidateResolver.GetPathDirection(edge, atSource, graph);
		YPoint yPoint = atSource ? graph.GetSourcePointRel(edge) : graph.GetTargetPointRel(edge);
		return PortCandidate.CreateCandidate(yPoint.X, yPoint.Y, (PortDirections)direction, 0d);
	}

	/// <summary>
	/// The larger coordinate difference picks the axis, and a tie goes to the vertical codes. For
	/// example, first (0,0) and second (10,3) give 3 &lt; 10 and first.X &lt; second.X, so the
	/// result is 4.
	/// </summary>
	private static sbyte GetDirection(YPoint first, YPoint second) {
		if (System.Math.Abs(first.Y - second.Y) < System.Math.Abs(first.X - second.X)) {
			if (first.X >= second.X) {
				return 8;
			}
			return 4;
		} else {
			if (first.Y >= second.Y) {
				return 1;
			}
			return 2;
		}
	}

	/// <summary>
	/// Takes the end point and its neighbour from the path list: the first two points at the
	/// source, the last two at the target.
	/// </summary>
	private static sbyte GetPathDirection(Edge edge, bool atSource, LayoutGraph graph) {
		YList pathList = graph.GetPathList(edge);
		YPoint endPoint = (YPoint)(atSource ? pathList.Pop() : pathList.PopLast());
		YPoint nextPoint = (YPoint)(atSource ? pathList.Pop() : pathList.PopLast());
		return PortCandidateResolver.GetDirection(endPoint, nextPoint);
	}

	/// <summary>
	/// A strong constraint keeps the current port point with the constraint's side at cost 0.
	/// Otherwise only a lone candidate that is fixed qualifies, and every other case gives null.
	/// </summary>
	private static PortCandidate GetFixedCandidate(Edge edge, bool atSource, PolylineRoutingContext context, LayoutGraph graph) {
		PortConstraint portConstraint = context.GetPortConstraint(edge, atSource);
		if (portConstraint != null && portConstraint.Strong) {
			YPoint yPoint = atSource ? graph.GetSourcePointRel(edge) : graph.GetTargetPointRel(edge);
			return PortCandidate.CreateCandidate(yPoint.X, yPoint.Y, (PortDirections)portConstraint.Side, 0d);
		}
		ICollection<object> portCandidates = context.GetPortCandidates(edge, atSource);
		if (portCandidates != null) {
			if (portCandidates.Count == 1) {
				PortCandidate portCandidate = (PortCandidate)CollectionExtensions.AsIterator<object>(portCandidates).GetValue();
				if (portCandidate.Fixed) {
					return portCandidate;
				}
			}
		}
		return null;
	}

	private bool IsIgnored(Node node) {
		return this.ignoredNodesProvider != null && this.ignoredNodesProvider.Get(node) != null;
	}

	private PortCandidate ChooseCandidate(EdgeList edges, Node node, LayoutGraph graph, PolylineRoutingContext context, object groupId) {
		if (this.IsIgnored(node)) {
			return null;
		}
		int[] directionCounts = new int[4];
		PathSearch pathSearch = this.router.GetPathSearch();
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			bool atSource = edge.Source == node && groupId.Equals(context.GetPortGroupId(edge, true));
			// A fresh search context per edge, with CurrentEdge set, makes the fallback search
			// route that one edge.
			PathSearchContext pathSearchContext = new PathSearchContext(pathSearch, pathSearch.Configuration);
			pathSearchContext.CurrentEdge = edge;
			Direction direction = PortCandidateResolver.GetEndDirection(pathSearch.GetFallbackPathSearch().FindPath(pathSearchContext), atSource);
			if (direction != null) {
				// These counts are later compared with side indices in GetBestCandidate.
				directionCounts[direction.GetDirection()]++;
			}
			edgeCursor.Next();
		}
		PortCandidate portCandidate = PortCandidateResolver.GetBestCandidate(edges, node, graph, context, groupId, directionCounts);
		if (portCandidate != null) {
			if (portCandidate.Fixed) {
				return portCandidate;
			}
			// A non-fixed best keeps its side and cost, but its offset is recomputed to fit among
			// the occupied ports.
			int candidateDirection = (int)portCandidate.Direction;
			YPoint offset = PortCandidateResolver.CalculatePortOffset(candidateDirection, node, edges, context, graph);
			return PortCandidate.CreateCandidate(offset.X, offset.Y, (PortDirections)candidateDirection, portCandidate.Cost);
		} else {
			// With no candidate at all, the side most paths leave through is used. If every count
			// is zero, IndexOfMax returns 0, which maps to 1.
			int dominantDirection = PortCandidateResolver.GetDominantDirection(directionCounts);
			YPoint dominantOffset = PortCandidateResolver.CalculatePortOffset(dominantDirection, node, edges, context, graph);
			return PortCandidate.CreateCandidate(dominantOffset.X, dominantOffset.Y, (PortDirections)dominantDirection, 0d);
		}
	}

	/// <summary>
	/// At the source the first entrance with a direction is used. At the target the last one is
	/// mirrored, so both ends are expressed from the node outward. Null comes back when there is no
	/// path or no entrance has a direction.
	/// </summary>
	private static zaldaNia.Layout.Direction GetEndDirection(Path path, bool atSource) {
		if (path == null) {
			return null;
		}
		ObjectArrayList entrances = path.GetEntrances();
		if (atSource) {
			for (int i = 0; i < entrances.Count; i++) {
				CellEntrance cellEntrance = (CellEntrance)entrances[i];
				if (cellEntrance.EnterDirection != null) {
					return cellEntrance.EnterDirection;
				}
			}
		} else {
			for (int j = entrances.Count - 1; j >= 0; j--) {
				CellEntrance lastEntrance = (CellEntrance)entrances[j];
				if (lastEntrance.EnterDirection != null) {
					return lastEntrance.EnterDirection.Mirror;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// A quarter of the slots, capped at 3. For example, 13 slots give 3 and 8 slots give 2.
	/// </summary>
	private static int GetCornerSlotCount(int slotCount) {
		return System.Math.Min(3, slotCount / 4);
	}

	/// <summary>
	/// Returns an offset from the node center. The usable range is the side inset by the largest
	/// corner distance. For example, width 100, corner distance 10 and edge distance 10 give a
	/// range 80 long, 9 slots, 2 corner slots and 20 of corner space, so the preferred point is
	/// clamped 20 inside each end.
	/// </summary>
	private static YPoint CalculatePortOffset(int direction, Node node, EdgeList edges, PolylineRoutingContext context, LayoutGraph graph) {
		YPoint center = graph.GetCenter(node);
		YRectangle boundingBox = graph.GetBoundingBox(node);
		double cornerDistance = PortCandidateResolver.GetMaxNodeCornerDistance(edges, context);
		double edgeDistance = PortCandidateResolver.GetMaxEdgeDistance(edges, context);
		YPoint oppositeCenter = PortCandidateResolver.GetOppositeCenter(node, edges, graph);
		switch (direction) {
		case 1:
		case 2: {
			double offsetY = ((direction == 1) ? -0.5 : 0.5) * boundingBox.Height;
			double min = boundingBox.X + cornerDistance;
			double max = boundingBox.X + boundingBox.Width - cornerDistance;
			double length = max - min;
			int slotCount = LangSupport.TruncateToInt(System.Math.Floor(length / edgeDistance)) + 1;
			double cornerSpace = (double)PortCandidateResolver.GetCornerSlotCount(slotCount) * edgeDistance;
			double preferred;
			// The opposite-center preference applies only when the range is non-empty, has at
			// least MinimumSlotCount slots, and is long enough or the group is not all of the
			// node's edges. Otherwise the side's center is preferred.
			if (oppositeCenter != null && !(min >= max) && slotCount >= MinimumSlotCount && (node.Degree != edges.Count || length >= MinimumSideLength)) {
				if (min + cornerSpace >= oppositeCenter.X) {
					preferred = min + cornerSpace;
				} else if (max - cornerSpace <= oppositeCenter.X) {
					preferred = max - cornerSpace;
				} else {
					preferred = oppositeCenter.X;
				}
			} else {
				preferred = center.X;
			}
			YList points = new YList();
			// The set is seeded with the group, so TryAdd succeeds only for edges outside it, and
			// only their ports on this side count as occupied.
			HashSet groupEdges = new HashSet(edges);
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				if (groupEdges.TryAdd(edge)) {
					bool atSource = edge.Source == node;
					points.Splice(PortCandidateResolver.GetOccupiedPoints(edge, atSource, context, graph, direction));
					if (edge.SelfLoop) {
						points.Splice(PortCandidateResolver.GetOccupiedPoints(edge, false, context, graph, direction));
					}
				}
				edgeCursor.Next();
			}
			double[] occupied = PortCandidateResolver.GetSortedCoordinates(points, direction);
			double x = PortCandidateResolver.FindFreePosition(preferred, min, max, occupied, edgeDistance);
			// The x value becomes relative to the center, and y sits on the top or bottom border.
			return new YPoint(x - center.X, offsetY);
		}
		case 4:
		case 8: {
			double offsetX = ((direction == 8) ? -0.5 : 0.5) * boundingBox.Width;
			double min = boundingBox.Y + cornerDistance;
			double max = boundingBox.Y + boundingBox.Height - cornerDistance;
			double length = max - min;
			int slotCount = LangSupport.TruncateToInt(System.Math.Floor(length / edgeDistance)) + 1;
			double cornerSpace = (double)PortCandidateResolver.GetCornerSlotCount(slotCount) * edgeDistance;
			double preferred;
			if (oppositeCenter != null && !(min >= max) && slotCount >= MinimumSlotCount && (node.Degree != edges.Count || length >= MinimumSideLength)) {
				if (min + cornerSpace >= oppositeCenter.Y) {
					preferred = min + cornerSpace;
				} else if (max - cornerSpace <= oppositeCenter.Y) {
					preferred = max - cornerSpace;
				} else {
					preferred = oppositeCenter.Y;
				}
			} else {
				preferred = center.Y;
			}
			YList points = new YList();
			HashSet groupEdges = new HashSet(edges);
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok) {
				Edge edge = edgeCursor.Edge;
				if (groupEdges.TryAdd(edge)) {
					bool atSource = edge.Source == node;
					points.Splice(PortCandidateResolver.GetOccupiedPoints(edge, atSource, context, graph, direction));
					if (edge.SelfLoop) {
						points.Splice(PortCandidateResolver.GetOccupiedPoints(edge, false, context, graph, direction));
					}
				}
				edgeCursor.Next();
			}
			double[] occupied = PortCandidateResolver.GetSortedCoordinates(points, direction);
			double y = PortCandidateResolver.FindFreePosition(preferred, min, max, occupied, edgeDistance);
			// The x value sits on the left or right border, and y becomes relative to the center.
			return new YPoint(offsetX, y - center.Y);
		}
		default:
			// Any other code puts the port at the node center.
			return new YPoint(0d, 0d);
		}
	}

	/// <summary>
	/// The sorted occupied coordinates split [min, max] into gaps. An end gap needs spacing, and an
	/// inner gap needs twice that, since both of its ends are ports. The first gap whose end
	/// reaches the preferred point is used if it has room; otherwise a fallback search runs.
	/// </summary>
	private static double FindFreePosition(double preferred, double min, double max, double[] occupied, double spacing) {
		if (occupied.Length == 0) {
			return preferred;
		}
		int blockedIndex = -1;
		bool[] hasRoom = new bool[occupied.Length + 1];
		int i = 0;
		while (i < hasRoom.Length) {
			double start = (i == 0) ? min : System.Math.Max(min, occupied[i - 1]);
			double end = (i >= occupied.Length) ? max : System.Math.Min(max, occupied[i]);
			double required = (i == 0 || i >= occupied.Length) ? spacing : (2.0 * spacing);
			hasRoom[i] = PortCandidateResolver.HasRoom(start, end, required);
			// Only the first gap that reaches preferred is judged. The loop still runs on so that
			// hasRoom is filled for the fallback search.
			if (end >= preferred && blockedIndex == -1) {
				if (hasRoom[i]) {
					// Clamps preferred so it stays spacing away from each gap end that is an
					// occupied port; a corner end needs no spacing. For example, with min 0,
					// max 100, occupied {40, 60}, spacing 10 and preferred 50, the inner gap is
					// exactly 20 wide and 50 is returned.
					double low = (i == 0) ? start : start + spacing;
					double high = (i >= occupied.Length) ? end : end - spacing;
					if (low > preferred) {
						return low;
					}
					if (preferred > high) {
						return high;
					}
					return preferred;
				} else {
					blockedIndex = i;
				}
			}
			i++;
		}
		// Nearest roomy gap after the blocked one: an inner gap yields its midpoint, and the last
		// gap yields max. For example, with min 0, max 100, occupied {45, 55}, spacing 10 and
		// preferred 50, gap 1 is blocked, so after is 100 and before is 0. These are equally far
		// from 50, so 100 is returned.
		double after = double.MaxValue;
		for (int j = blockedIndex + 1; j < hasRoom.Length; j++) {
			if (hasRoom[j]) {
				after = ((j >= occupied.Length) ? max : System.Math.Min(max, PortCandidateResolver.Middle(occupied[j - 1], occupied[j])));
				break;
			}
		}
		double before = double.MaxValue;
		for (int k = blockedIndex - 1; k >= 0; k--) {
			if (hasRoom[k]) {
				before = ((k == 0) ? min : System.Math.Max(min, PortCandidateResolver.Middle(occupied[k - 1], occupied[k])));
				break;
			}
		}
		// With no roomy gap on either side, preferred is returned even though it is blocked. On an
		// equal distance the after position wins.
		if (after == double.MaxValue) {
			if (before != double.MaxValue) {
				return before;
			}
			return preferred;
		} else {
			if (before == double.MaxValue) {
				return after;
			}
			if (System.Math.Abs(before - preferred) < System.Math.Abs(after - preferred)) {
				return before;
			}
			return after;
		}
	}

	private static double Middle(double first, double second) {
		return (second + first) * 0.5;
	}

	private static bool HasRoom(double start, double end, double required) {
		return end - start >= required;
	}

	/// <summary>
	/// Largest corner distance over the group's edges, or 0 if none has a descriptor.
	/// </summary>
	private static double GetMaxNodeCornerDistance(EdgeList edges, PolylineRoutingContext context) {
		double maxDistance = 0.0;
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edgeCursor.Edge);
			if (edgeLayoutDescriptor != null) {
				maxDistance = System.Math.Max(maxDistance, edgeLayoutDescriptor.MinimumNodeCornerDistance);
			}
			edgeCursor.Next();
		}
		return maxDistance;
	}

	/// <summary>
	/// Largest edge-to-edge distance over the group, or 0 when no descriptor exists.
	/// </summary>
	private static double GetMaxEdgeDistance(EdgeList edges, PolylineRoutingContext context) {
		double maxDistance = 0.0;
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			EdgeLayoutDescriptor edgeLayoutDescriptor = context.GetEdgeLayoutDescriptor(edgeCursor.Edge);
			if (edgeLayoutDescriptor != null) {
				maxDistance = System.Math.Max(maxDistance, edgeLayoutDescriptor.MinimumEdgeToEdgeDistance);
			}
			edgeCursor.Next();
		}
		return maxDistance;
	}

	/// <summary>
	/// Averages the centers of the nodes at the other ends, skipping self-loops. Returns null when
	/// every edge is a self-loop, which turns off the opposite-center preference.
	/// </summary>
	private static YPoint GetOppositeCenter(Node node, EdgeList edges, LayoutGraph graph) {
		double sumX = 0.0;
		double sumY = 0.0;
		int count = 0;
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			if (!edge.SelfLoop) {
				Node opposite = edge.Opposite(node);
				sumX += graph.GetCenterX(opposite);
				sumY += graph.GetCenterY(opposite);
				count++;
			}
			edgeCursor.Next();
		}
		if (count != 0) {
			return new YPoint(sumX / (double)count, sumY / (double)count);
		}
		return null;
	}

	/// <summary>
	/// Buckets each edge's cheapest candidates by side; a candidate allowing several directions
	/// lands in several buckets. The fullest side wins, and it yields to the side most paths leave
	/// through if that side's cheapest cost is at most the best cost plus the count difference.
	/// </summary>
	private static PortCandidate GetBestCandidate(EdgeList edges, Node node, LayoutGraph graph, PolylineRoutingContext context, object groupId, int[] directionCounts) {
		IList<object>[] sides = new IList<object>[4];
		for (int i = 0; i < sides.Length; i++) {
			sides[i] = new ObjectArrayList();
		}
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			bool atSource = edge.Source == node && groupId.Equals(context.GetPortGroupId(edge, true));
			IToggleable iterator = CollectionExtensions.AsIterator<object>(PortCandidateResolver.GetCheapestCandidates(edge, atSource, context, graph));
			while (iterator.IsEnabled()) {
				PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
				if (portCandidate.IsInDirection(PortDirections.North)) {
					sides[0].Add(portCandidate);
				}
				if (portCandidate.IsInDirection(PortDirections.East)) {
					sides[1].Add(portCandidate);
				}
				if (portCandidate.IsInDirection(PortDirections.South)) {
					sides[2].Add(portCandidate);
				}
				if (portCandidate.IsInDirection(PortDirections.West)) {
					sides[3].Add(portCandidate);
				}
			}
			edgeCursor.Next();
		}
		int side = PortCandidateResolver.GetFullestSide(sides);
		PortCandidate best = PortCandidateResolver.GetCheapest(sides[side]);
		if (best == null) {
			return null;
		}
		int pathSide = PortCandidateResolver.IndexOfMax(directionCounts);
		int difference = directionCounts[pathSide] - directionCounts[side];
		// For example, the fullest side is north with best cost 2, while east has 4 paths and
		// north 1. The difference is 3, so an east candidate costing 4 <= 5 replaces it.
		if (difference > 0) {
			PortCandidate pathCandidate = PortCandidateResolver.GetCheapest(sides[pathSide]);
			if (pathCandidate != null) {
				if (pathCandidate.Cost <= best.Cost + (double)difference) {
					best = pathCandidate;
					side = pathSide;
				}
			}
		}
		int sideDirection = PortCandidateResolver.ToPortDirection(side);
		// The candidate may allow several directions, or its side may have been swapped. It is
		// rebuilt for the single chosen side, and a fixed one keeps its offset.
		if ((int)best.Direction != sideDirection) {
			if (best.Fixed) {
				return PortCandidate.CreateCandidate(best.XOffset, best.YOffset, (PortDirections)sideDirection, best.Cost);
			}
			return PortCandidate.CreateCandidate((PortDirections)sideDirection, best.Cost);
		}
		return best;
	}

	/// <summary>
	/// Lowest cost wins. On a tie, a later fixed candidate replaces the current one. An empty list
	/// gives null.
	/// </summary>
	private static PortCandidate GetCheapest(System.Collections.Generic.IList<object> candidates) {
		PortCandidate cheapest = null;
		IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
		while (iterator.IsEnabled()) {
			PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
			if (cheapest != null) {
				if (cheapest.Cost <= portCandidate.Cost) {
					if (cheapest.Cost == portCandidate.Cost && portCandidate.Fixed) {
						cheapest = portCandidate;
					}
					continue;
				}
			}
			cheapest = portCandidate;
		}
		return cheapest;
	}

	/// <summary>
	/// Top and bottom sides (1, 2) are ordered by X, and left and right sides by Y, in ascending
	/// order as FindFreePosition needs.
	/// </summary>
	private static double[] GetSortedCoordinates(System.Collections.Generic.IList<object> points, int direction) {
		if (CollectionExtensions.IsEmptyCollection<object>(points)) {
			return new double[0];
		}
		bool horizontalSide = direction == 1 || direction == 2;
		double[] coordinates = new double[points.Count];
		int index = 0;
		IToggleable iterator = CollectionExtensions.AsIterator<object>(points);
		while (iterator.IsEnabled()) {
			YPoint yPoint = (YPoint)iterator.GetValue();
			coordinates[index++] = (horizontalSide ? yPoint.X : yPoint.Y);
		}
		ArrayUtilities.SortDoubles(coordinates);
		return coordinates;
	}

	/// <summary>
	/// An unflagged edge occupies its actual end point only if its end segment leaves through this
	/// side. A flagged edge contributes the absolute points of its fixed cheapest candidates on
	/// this side.
	/// </summary>
	private static YList GetOccupiedPoints(Edge edge, bool atSource, PolylineRoutingContext context, LayoutGraph graph, int direction) {
		YList yList = new YList();
		if (!context.IsEdgeFlagged(edge)) {
			YList pathList = graph.GetPathList(edge);
			YPoint endPoint = (YPoint)(atSource ? pathList.Pop() : pathList.PopLast());
			YPoint nextPoint = (YPoint)(atSource ? pathList.Pop() : pathList.PopLast());
			if (PortCandidateResolver.GetSegmentDirection(endPoint, nextPoint) == direction) {
				yList.Add(new YPoint(endPoint.X, endPoint.Y));
			}
		} else {
			System.Collections.Generic.IList<object> portCandidates = PortCandidateResolver.GetCheapestCandidates(edge, atSource, context, graph);
			YPoint center = graph.GetCenter(atSource ? edge.Source : edge.Target);
			IToggleable iterator = CollectionExtensions.AsIterator<object>(portCandidates);
			while (iterator.IsEnabled()) {
				PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
				if (portCandidate.IsInDirection((PortDirections)direction)) {
					// A non-fixed candidate on this side has no known position, so the edge
					// reports no occupied points at all.
					if (!portCandidate.Fixed) {
						yList.Clear();
						return yList;
					}
					yList.Add(new YPoint(center.X + portCandidate.XOffset, center.Y + portCandidate.YOffset));
				}
			}
		}
		return yList;
	}

	/// <summary>
	/// Unlike GetDirection, a segment counts as vertical only when its X values match within 1E-06.
	/// For example, (0,0) to (1,50) gives 4.
	/// </summary>
	private static int GetSegmentDirection(YPoint first, YPoint second) {
		if (System.Math.Abs(first.X - second.X) < 1E-06) {
			if (first.Y >= second.Y) {
				return 1;
			}
			return 2;
		} else {
			if (first.X >= second.X) {
				return 8;
			}
			return 4;
		}
	}

	/// <summary>
	/// A constraint overrides candidates: a strong one gives the current point, and a weak one
	/// gives only its side. Otherwise all candidates tied at the minimum cost are kept. With
	/// neither, the list is empty.
	/// </summary>
	private static System.Collections.Generic.IList<object> GetCheapestCandidates(Edge edge, bool atSource, PolylineRoutingContext context, LayoutGraph graph) {
		ObjectArrayList candidates = new ObjectArrayList();
		PortConstraint portConstraint = context.GetPortConstraint(edge, atSource);
		if (portConstraint != null) {
			if (portConstraint.Strong) {
				YPoint yPoint = atSource ? graph.GetSourcePointRel(edge) : graph.GetTargetPointRel(edge);
				candidates.Add(PortCandidate.CreateCandidate(yPoint.X, yPoint.Y, (PortDirections)portConstraint.Side, 0d));
			} else {
				candidates.Add(PortCandidate.CreateCandidate((PortDirections)portConstraint.Side));
			}
		} else {
			ICollection<object> portCandidates = context.GetPortCandidates(edge, atSource);
			if (portCandidates != null) {
				double minCost = double.MaxValue;
				IToggleable iterator = CollectionExtensions.AsIterator<object>(portCandidates);
				while (iterator.IsEnabled()) {
					PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
					if (portCandidate.Cost < minCost) {
						candidates.Clear();
						minCost = portCandidate.Cost;
					}
					if (portCandidate.Cost <= minCost) {
						candidates.Add(portCandidate);
					}
				}
			}
		}
		return candidates;
	}

	/// <summary>
	/// Ties go to the lowest index, so north is preferred, then east, then south.
	/// </summary>
	private static int GetFullestSide(System.Collections.Generic.IList<object>[] sides) {
		int[] counts = new int[4];
		for (int i = 0; i < counts.Length; i++) {
			counts[i] = sides[i].Count;
		}
		return PortCandidateResolver.IndexOfMax(counts);
	}

	private static int GetDominantDirection(int[] directionCounts) {
		return PortCandidateResolver.ToPortDirection(PortCandidateResolver.IndexOfMax(directionCounts));
	}

	/// <summary>
	/// Strictly greater replaces, so the first maximum is kept.
	/// </summary>
	private static int IndexOfMax(int[] values) {
		int maxIndex = 0;
		for (int i = 1; i < values.Length; i++) {
			if (values[i] > values[maxIndex]) {
				maxIndex = i;
			}
		}
		return maxIndex;
	}

	/// <summary>
	/// Index order here is north, east, south, west, matching the buckets in GetBestCandidate.
	/// </summary>
	private static int ToPortDirection(int index) {
		switch (index) {
		case 0:
			return 1;
		case 1:
			return 4;
		case 2:
			return 2;
		case 3:
			return 8;
		default:
			throw new System.InvalidOperationException("Unknown direction integer value.");
		}
	}
}
