/*
 * Picks one shared routing point near a node for a bundle of that node's edges, placing it in
 * clear space around the node. ComputeRoutingPoint is the entry point: it collects the partition
 * cells of each edge's fallback path, builds a CandidateBox search area around the node, gathers
 * node, halo, edge-segment and label rectangles as obstacles, and then runs SelectBestPoint.
 * SelectBestPoint splits the box into 15-unit candidate cells, counts each cell's overlaps with
 * obstacles and path cells, scores the cells, and clamps the winning cell's point toward the
 * anchor and the node center. Nodes registered through AddNodeObstacle are marked in a node map,
 * which makes the grouping helpers treat them as ungrouped leaves. ReleaseNodeMap must be called
 * afterwards to dispose that map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router.Polyline;
using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using YRectangle = zaldaNia.Algorithms.Geometry.YRectangle;

/// <summary>
/// Holds the router, the grouping information and the set of obstacle-only nodes between calls, so
/// a single instance serves repeated ComputeRoutingPoint calls on the same graph.
/// </summary>
class NodeRoutePlanner {
	private EdgeRouter router;

	private GroupingSupport grouping;

	/// <summary>
	/// Marks nodes inserted through AddNodeObstacle; GetParent, IsGroupNode, GetDescendants and
	/// RoutesInsideGroup consult it before asking the grouping support.
	/// </summary>
	private INodeMap obstacleNodes;

	/// <summary>
	/// The node map is taken from the graph here and stays valid until ReleaseNodeMap disposes it
	/// on the same graph.
	/// </summary>
	internal NodeRoutePlanner(LayoutGraph graph, GroupingSupport groupingSupport, EdgeRouter edgeRouter) {
		this.router = edgeRouter;
		this.grouping = groupingSupport;
		this.obstacleNodes = graph.CreateNodeMap();
	}

	/// <summary>
	/// Must run once the planner is no longer used; after this call, any lookup in obstacleNodes
	/// uses a disposed map.
	/// </summary>
	internal virtual void ReleaseNodeMap(LayoutGraph graph) {
		graph.DisposeNodeMap(this.obstacleNodes);
	}

	/// <summary>
	/// The fallback cells are gathered before the box and obstacles are built, so each edge's path
	/// search sees the partition in its current state; minDistance is a lower bound that
	/// GetMinimumDistance can only raise.
	/// </summary>
	internal virtual YPoint ComputeRoutingPoint(NodeRoutingState state, LayoutGraph graph, PolylineRoutingContext context, double minDistance) {
		// One cell list per edge, filled in cursor order, so the array length equals the edge
		// count.
		IList<Object>[] fallbackCells = new IList<Object>[state.Edges().Count];
		int index = 0;
		IEdgeCursor edgeCursor = state.Edges().Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			fallbackCells[index++] = this.FindFallbackCells(edge);
			edgeCursor.Next();
		}
		NodeRoutePlanner.CandidateBox box = this.CreateCandidateBox(state, graph, context, minDistance);
		IList<Object> obstacles = this.CollectObstacles(state, graph, context, minDistance, box);
		return this.SelectBestPoint(state.OwnerNode(), fallbackCells, graph, obstacles, box);
	}

	/// <summary>
	/// Adds the node's bounding box to the router's partition as an obstacle, and to the
	/// decomposition only when one is given; the node is marked either way, so later grouping
	/// queries treat it as a plain leaf.
	/// </summary>
	internal virtual void AddNodeObstacle(Node node, LayoutGraph graph, DynamicObstacleDecomposition decomposition) {
		YRectangle boundingBox = graph.GetBoundingBox(node);
		Obstacle obstacle = this.router.Partition.CreateObstacle(boundingBox, node);
		if (decomposition != null) {
			decomposition.InsertObstacle(obstacle, 0.0);
		}
		this.obstacleNodes.SetBool(node, true);
	}

	/// <summary>
	/// Runs the router's fallback path search for a single edge, using a fresh context bound to
	/// that edge, and reduces the resulting path to the cells it passes through.
	/// </summary>
	private IList<Object> FindFallbackCells(Edge edge) {
		PathSearch pathSearch = this.router.GetPathSearch();
		PathSearchContext context = new PathSearchContext(pathSearch, pathSearch.Configuration) {
			CurrentEdge = edge
		};
		return NodeRoutePlanner.CollectCells(pathSearch.GetFallbackPathSearch().FindPath(context));
	}

	/// <summary>
	/// A missing path gives an empty list, so SelectBestPoint simply gets no path cells for that
	/// edge.
	/// </summary>
	private static IList<Object> CollectCells(Path path) {
		ObjectArrayList cells = new ObjectArrayList();
		if (path == null) {
			return cells;
		}
		IToggleable iterator = path.GetEntrances().AsObjectCollection();
		while (iterator.IsEnabled()) {
			CellEntrance cellEntrance = (CellEntrance)iterator.GetValue();
			cells.Add(cellEntrance.Cell);
		}
		return cells;
	}

	/// <summary>
	/// Candidates are scored by what they overlap. Obstacles and path cells are put in the same
	/// plane-object list as the grid cells, so a single intersection pass can count every overlap.
	/// </summary>
	private YPoint SelectBestPoint(Node node, IList<Object>[] fallbackCells, LayoutGraph graph, IList<Object> obstacles, NodeRoutePlanner.CandidateBox box) {
		YList planeObjects = new YList();
		planeObjects.AddAll(obstacles);
		HashSet seenCells = new HashSet();
		for (int i = 0; i < fallbackCells.Length; i++) {
			IToggleable cellIterator = CollectionExtensions.AsIterator<Object>(fallbackCells[i]);
			while (cellIterator.IsEnabled()) {
				PartitionCell partitionCell = (PartitionCell)cellIterator.GetValue();
				// Only path cells that touch the search box matter, and TryAdd drops a cell shared
				// by several edges' paths, so each cell raises a candidate's overlapCount at most
				// once.
				if (YRectangle.Intersects(partitionCell.Bounds, box) && seenCells.TryAdd(partitionCell)) {
					planeObjects.Add(new NodeRoutePlanner.RouteObstacle(partitionCell));
				}
			}
		}
		// Every grid cell becomes a candidate whose clearance is its CandidateBox cost; lower cost
		// later means a higher score.
		IList<Object> gridCells = box.GetGridCells();
		NodeRoutePlanner.RouteObstacle[] candidates = new NodeRoutePlanner.RouteObstacle[gridCells.Count];
		int count = 0;
		IToggleable gridIterator = CollectionExtensions.AsIterator<Object>(gridCells);
		while (gridIterator.IsEnabled()) {
			YRectangle cell = (YRectangle)gridIterator.GetValue();
			double cost = box.GetCost(cell);
			candidates[count] = new NodeRoutePlanner.RouteObstacle(cell, cost);
			planeObjects.Add(candidates[count]);
			count++;
		}
		// The handler counts a pair only when exactly one of its two objects is a candidate, so
		// overlaps between two obstacles or between two candidates are ignored.
		IntersectionAlgorithm.Intersect(planeObjects, new NodeRoutePlanner.ObstacleIntersectionHandler());
		NodeRoutePlanner.RouteObstacle best = null;
		// Starting from double.MinValue means any candidate beats the start value. Because the
		// comparison is a strict greater-than, ties keep the earliest cell in GetGridCells'
		// column-major order.
		double bestScore = double.MinValue;
		for (int j = 0; j < candidates.Length; j++) {
			NodeRoutePlanner.RouteObstacle candidate = candidates[j];
			double score = NodeRoutePlanner.Score(candidate);
			if (score > bestScore) {
				best = candidate;
				bestScore = score;
			}
		}
		YPoint center = graph.GetCenter(node);
		// best stays null only when the box produced no grid cells; the whole box is then used as
		// the clamping rectangle.
		if (best == null) {
			return this.ClampToRectangle(box, box.GetAnchorPoint(), center);
		}
		YRectangle boundingBox = best.BoundingBox;
		return this.ClampToRectangle(boundingBox, box.GetAnchorPoint(), center);
	}

	/// <summary>
	/// Produces three disjoint ranges: a cell hitting hard obstacles scores negative, a cell
	/// hitting soft obstacles scores 0 to 9, and a free cell scores at least 11, so a free cell
	/// always beats a softly blocked one.
	/// </summary>
	private static double Score(NodeRoutePlanner.RouteObstacle candidate) {
		int softLimit = 10;
		int baseScore = 1000;
		int overlapWeight = 40;
		// Three hard hits give -3; more hard hits rank lower.
		if (candidate.hardHits > 0) {
			return (double)(-(double)candidate.hardHits);
		}
		// Example: 3 soft hits give 10 - 3 = 7; 10 or more soft hits give 0.
		if (candidate.softHits > 0) {
			return Math.Max(0.0, (double)(softLimit - candidate.softHits));
		}
		// Example: cost 2.5 with 2 overlapping path cells gives 1000 - 2.5 + 80 = 1077.5, so cells
		// lying on the fallback paths are preferred over cells that are merely cheap.
		double score = Math.Max((double)(softLimit + 1), (double)baseScore - candidate.clearance + (double)candidate.overlapCount * (double)overlapWeight);
		if (candidate.overlapCount != 0) {
			return score;
		}
		// With no overlaps the score is capped at 1000, which keeps path-overlapping cells ahead
		// of free cells of equal cost.
		return Math.Min((double)baseScore, score);
	}

	/// <summary>
	/// Each axis is handled on its own. If the rectangle spans the node center on that axis, the
	/// center's coordinate is taken, so the result lines up with the center; otherwise the point is
	/// clamped into the rectangle. Example: rectangle X 100..115, center X 108, so x = 108 whatever
	/// the point is.
	/// </summary>
	internal YPoint ClampToRectangle(YRectangle rectangle, YPoint point, YPoint center) {
		double y;
		if (rectangle.Y <= center.Y && rectangle.Y + rectangle.Height >= center.Y) {
			y = center.Y;
		} else if (point.Y < rectangle.Y) {
			y = rectangle.Y;
		} else if (point.Y > rectangle.Y + rectangle.Height) {
			y = rectangle.Y + rectangle.Height;
		} else {
			y = point.Y;
		}
		double x;
		if (rectangle.X <= center.X && rectangle.X + rectangle.Width >= center.X) {
			x = center.X;
		} else if (point.X < rectangle.X) {
			x = rectangle.X;
		} else if (point.X > rectangle.X + rectangle.Width) {
			x = rectangle.X + rectangle.Width;
		} else {
			x = point.X;
		}
		YPoint clamped = new YPoint(x, y);
		// Snapping is restricted to the rectangle; when no grid line falls inside it, the
		// unsnapped clamped point is returned instead.
		if (this.router.Grid != null) {
			YPoint snapped = this.SnapToGrid(clamped, rectangle);
			if (snapped != null) {
				return snapped;
			}
			return clamped;
		}
		return clamped;
	}

	/// <summary>
	/// Averages the far ends of all edges. Without includePort, the node's own end of the first
	/// edge is averaged in first. With includePort, a port point is derived from the average of the
	/// far ends and then averaged in as one more point. Example: far ends (0,0) and (100,0) plus an
	/// own point (50,60) give (50,20).
	/// </summary>
	private YPoint ComputeAveragePoint(NodeRoutingState state, LayoutGraph graph, PolylineRoutingContext context, bool includePort) {
		Node node = state.OwnerNode();
		EdgeList edgeList = state.Edges();
		double sumX = 0.0;
		double sumY = 0.0;
		int count = 0;
		// true passed as ignoreRoutingPoints makes the own point either the port point or the node
		// center, never a bend of the edge.
		if (!includePort) {
			YPoint ownPoint = NodeRoutePlanner.GetEndPoint(node, edgeList.FirstEdge(), graph, context, true);
			sumX += ownPoint.X;
			sumY += ownPoint.Y;
			count++;
		}
		IEdgeCursor edgeCursor = edgeList.Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			YPoint endPoint = NodeRoutePlanner.GetEndPoint(edge.Opposite(node), edge, graph, context, false);
			sumX += endPoint.X;
			sumY += endPoint.Y;
			count++;
			edgeCursor.Next();
		}
		YPoint average = new YPoint(sumX / (double)count, sumY / (double)count);
		// The port point is computed relative to the plain average, so that on a side-constrained
		// port the free coordinate follows the direction the edges come from.
		if (includePort) {
			YPoint portPoint = NodeRoutePlanner.GetPortPoint(node, edgeList.FirstEdge(), graph, context, average);
			// With no usable port, an average inside the node is pushed out to whichever of the
			// nearer top/bottom border or nearer left/right border is closer. An average outside
			// the node is clamped onto the node's box instead.
			if (portPoint == null) {
				YRectangle boundingBox = graph.GetBoundingBox(node);
				if (boundingBox.Contains(average)) {
					YPoint verticalBorder = (average.Y - boundingBox.Y < boundingBox.Height * 0.5) ? new YPoint(average.X, boundingBox.Y) : new YPoint(average.X, boundingBox.Y + boundingBox.Height);
					YPoint horizontalBorder = (average.X - boundingBox.X < boundingBox.Width * 0.5) ? new YPoint(boundingBox.X, average.Y) : new YPoint(boundingBox.X + boundingBox.Width, average.Y);
					if (YPoint.Distance(average, verticalBorder) < YPoint.Distance(average, horizontalBorder)) {
						portPoint = verticalBorder;
					} else {
						portPoint = horizontalBorder;
					}
				} else {
					portPoint = this.ClampToRectangle(boundingBox, average, graph.GetCenter(node));
				}
			}
			sumX += portPoint.X;
			sumY += portPoint.Y;
			count++;
			return new YPoint(sumX / (double)count, sumY / (double)count);
		}
		return average;
	}

	/// <summary>
	/// Returns the side of the first edge that has a determinate side, without checking the rest;
	/// 255 means the edges leave no side fixed.
	/// </summary>
	private static int GetCommonPortSide(NodeRoutingState state, PolylineRoutingContext context) {
		int anySide = 255;
		IEdgeCursor edgeCursor = state.Edges().Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			int side = NodeRoutePlanner.GetPortSide(edge, edge.Source == state.OwnerNode(), context);
			if (side != anySide) {
				return side;
			}
			edgeCursor.Next();
		}
		return anySide;
	}

	/// <summary>
	/// A port constraint decides first. Otherwise the candidates fix a side only if all of them
	/// share one direction; null candidates, an empty collection or mixed directions all give 255.
	/// </summary>
	private static int GetPortSide(Edge edge, bool atSource, PolylineRoutingContext context) {
		PortConstraint portConstraint = context.GetPortConstraint(edge, atSource);
		if (portConstraint != null) {
			return (int)((sbyte)portConstraint.Side);
		}
		ICollection<Object> candidates = context.GetPortCandidates(edge, atSource);
		if (candidates == null) {
			return 255;
		}
		int side = 255;
		IToggleable iterator = CollectionExtensions.AsIterator<Object>(candidates);
		while (iterator.IsEnabled()) {
			int direction = (int)((PortCandidate)iterator.GetValue()).Direction;
			if (side == 255) {
				side = direction;
			} else if (side != direction) {
				return 255;
			}
		}
		return side;
	}

	/// <summary>
	/// Shrinks the node box by the group insets when the grouping data provider supplies them;
	/// otherwise the plain bounding box is used.
	/// </summary>
	private static YRectangle GetInnerBounds(LayoutGraph graph, Node node) {
		YRectangle boundingBox = graph.GetBoundingBox(node);
		IDataProvider dataProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
		Insets insets = (dataProvider != null) ? ((Insets)dataProvider.Get(node)) : null;
		if (insets == null) {
			return boundingBox;
		}
		return new YRectangle(boundingBox.X + insets.left, boundingBox.Y + insets.Top, boundingBox.Width - insets.left - insets.right, boundingBox.Height - insets.Top - insets.bottom);
	}

	/// <summary>
	/// Builds the search area for candidate cells and the anchor the cells are measured against.
	/// When routing happens inside a group, the area is the group's inner bounds and the anchor is
	/// the port-including average.
	/// </summary>
	private NodeRoutePlanner.CandidateBox CreateCandidateBox(NodeRoutingState state, LayoutGraph graph, PolylineRoutingContext context, double minDistance) {
		Node node = state.OwnerNode();
		YRectangle boundingBox = graph.GetBoundingBox(node);
		if (this.RoutesInsideGroup(state, context, graph)) {
			YPoint innerAnchor = this.ComputeAveragePoint(state, graph, context, true);
			return new NodeRoutePlanner.CandidateBox(this, NodeRoutePlanner.GetInnerBounds(graph, node), innerAnchor, boundingBox);
		}
		YPoint average = this.ComputeAveragePoint(state, graph, context, false);
		YRectangle haloBox = NodeHalo.GetHaloBox(graph, node);
		// GetMinimumDistance can only raise the caller's minDistance here, never lower it.
		double distance = Math.Max(minDistance, this.GetMinimumDistance(state, graph, context));
		// Example: halo X 100..200 with distance 50 gives X 20..280, a band of 80 units around the
		// halo.
		double minX = haloBox.X - distance - 30.0;
		double maxX = haloBox.X + haloBox.Width + distance + 30.0;
		double minY = haloBox.Y - distance - 30.0;
		double maxY = haloBox.Y + haloBox.Height + distance + 30.0;
		// A primary state grows the box to include the average of the edge ends; a secondary state
		// keeps only the padded halo.
		if (!state.IsSecondary()) {
			minX = Math.Min(minX, average.X);
			maxX = Math.Max(maxX, average.X);
			minY = Math.Min(minY, average.Y);
			maxY = Math.Max(maxY, average.Y);
		}
		// A common port side cuts the box down to the part beyond that halo border: 1 keeps Y
		// below the halo top, 2 keeps Y past the halo bottom, 8 keeps X before the halo left edge,
		// and 4 keeps X past the halo right edge.
		int side = NodeRoutePlanner.GetCommonPortSide(state, context);
		if (side == 1) {
			maxY = haloBox.Y;
		} else if (side == 2) {
			minY = haloBox.Y + haloBox.Height;
		} else if (side == 8) {
			maxX = haloBox.X;
		} else if (side == 4) {
			minX = haloBox.X + haloBox.Width;
		}
		// The box is clipped to the parent's inner area only when the node overlaps that area,
		// which stops candidates from landing outside the enclosing group.
		Node parent = this.GetParent(node);
		if (parent != null) {
			YRectangle parentBounds = NodeRoutePlanner.GetInnerBounds(graph, parent);
			if (YRectangle.Intersects(parentBounds, boundingBox)) {
				minX = Math.Max(minX, parentBounds.X);
				minY = Math.Max(minY, parentBounds.Y);
				maxX = Math.Min(maxX, parentBounds.X + parentBounds.Width);
				maxY = Math.Min(maxY, parentBounds.Y + parentBounds.Height);
			}
		}
		YPoint center = graph.GetCenter(node);
		// radius is the distance from the center to the box corner, which is half the diagonal.
		// Example: a 60x40 node has radius of about 36.06, so with distance 50 the anchor sits
		// about 86.06 from the center, on the line through the average point.
		double radius = YPoint.Distance(center, boundingBox.Location);
		YVector direction = new YVector(average, center);
		direction.Norm();
		direction.Scale(radius + distance);
		YPoint anchor = YVector.Add(center, direction);
		return new NodeRoutePlanner.CandidateBox(this, minX, minY, maxX - minX, maxY - minY, anchor, boundingBox);
	}

	/// <summary>
	/// Obstacle-only nodes report no parent, which also ends the GetAncestors walk at them.
	/// </summary>
	private Node GetParent(Node node) {
		if (this.obstacleNodes.GetBool(node)) {
			return null;
		}
		return this.grouping.GetParent(node);
	}

	private bool IsGroupNode(Node node) {
		return !this.obstacleNodes.GetBool(node) && this.grouping.IsGroupNode(node);
	}

	private NodeList GetDescendants(Node node) {
		if (this.obstacleNodes.GetBool(node)) {
			return new NodeList();
		}
		return this.grouping.GetDescendants(node);
	}

	/// <summary>
	/// On each axis, picks whichever grid multiple (the ceiling or the floor) is nearer to the
	/// point and inside the bounds, and returns null when neither is inside. Example: spacing 10, x
	/// = 23, bounds X 20..26: the ceiling 30 is farther, and the floor 20 is inside, so x = 20.
	/// </summary>
	internal YPoint SnapToGrid(YPoint point, YRectangle bounds) {
		Grid grid = this.router.Grid;
		if (grid == null) {
			return null;
		}
		double spacing = grid.Spacing;
		double ceilX = Math.Ceiling(point.X / spacing) * spacing;
		double floorX = Math.Floor(point.X / spacing) * spacing;
		double x;
		// On an exact tie, or when the point already lies on a grid line, this test fails and the
		// floor is used, provided it is in bounds.
		if (Math.Abs(ceilX - point.X) < Math.Abs(floorX - point.X) && (bounds == null || (ceilX >= bounds.X && ceilX <= bounds.X + bounds.Width))) {
			x = ceilX;
		} else if (bounds != null && (!(floorX >= bounds.X) || floorX > bounds.X + bounds.Width)) {
			if (ceilX >= bounds.X && ceilX <= bounds.X + bounds.Width) {
				x = ceilX;
			} else {
				return null;
			}
		} else {
			x = floorX;
		}
		double ceilY = Math.Ceiling(point.Y / spacing) * spacing;
		double floorY = Math.Floor(point.Y / spacing) * spacing;
		double y;
		if (Math.Abs(ceilY - point.Y) < Math.Abs(floorY - point.Y) && (bounds == null || (ceilY >= bounds.Y && ceilY <= bounds.Y + bounds.Height))) {
			y = ceilY;
		} else if (bounds != null && (!(floorY >= bounds.Y) || floorY > bounds.Y + bounds.Height)) {
			if (ceilY >= bounds.Y && ceilY <= bounds.Y + bounds.Height) {
				y = ceilY;
			} else {
				return null;
			}
		} else {
			y = floorY;
		}
		return new YPoint(x, y);
	}

	/// <summary>
	/// When the edge has intermediate routing points, the last one is returned if the node is the
	/// source and the first one otherwise. Without them, the node's port point is used, and failing
	/// that its center.
	/// </summary>
	private static YPoint GetEndPoint(Node node, Edge edge, LayoutGraph graph, PolylineRoutingContext context, bool ignoreRoutingPoints) {
		YPoint center = graph.GetCenter(node);
		if (!ignoreRoutingPoints) {
			IList<Object> routingPoints = context.GetEdgeLayoutDescriptor(edge).IntermediateRoutingPoints;
			if (routingPoints != null && !CollectionExtensions.IsEmptyCollection<Object>(routingPoints)) {
				if (edge.Source == node) {
					return (YPoint)routingPoints[routingPoints.Count - 1];
				}
				return (YPoint)routingPoints[0];
			}
		}
		YPoint portPoint = NodeRoutePlanner.GetPortPoint(node, edge, graph, context, center);
		if (portPoint != null) {
			return portPoint;
		}
		return center;
	}

	/// <summary>
	/// Side effect: when the cheapest port candidate gives a strong constraint, its offset is
	/// written into the graph as the edge's relative source or target point before the absolute
	/// point is read back.
	/// </summary>
	private static YPoint GetPortPoint(Node node, Edge edge, LayoutGraph graph, PolylineRoutingContext context, YPoint reference) {
		bool atSource = edge.Source == node;
		PortConstraint portConstraint = context.GetPortConstraint(edge, atSource);
		// A constraint that leaves the side open is resolved through the candidates, keeping the
		// one with the lowest cost; on equal cost the first one stays.
		if (portConstraint == null || portConstraint.AtAnySide) {
			ICollection<Object> candidates = context.GetPortCandidates(edge, atSource);
			if (candidates == null || candidates.Count == 0) {
				return null;
			}
			PortCandidate bestCandidate = null;
			IToggleable iterator = CollectionExtensions.AsIterator<Object>(candidates);
			while (iterator.IsEnabled()) {
				PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
				if (bestCandidate == null || bestCandidate.Cost > portCandidate.Cost) {
					bestCandidate = portCandidate;
				}
			}
			portConstraint = bestCandidate.ToPortConstraint();
			if (portConstraint.AtAnySide) {
				return null;
			}
			if (portConstraint.Strong) {
				if (atSource) {
					graph.SetSourcePointRel(edge, new YPoint(bestCandidate.XOffset, bestCandidate.YOffset));
				} else {
					graph.SetTargetPointRel(edge, new YPoint(bestCandidate.XOffset, bestCandidate.YOffset));
				}
			}
		}
		// A strong port returns its exact absolute point. A weak port returns the border point on
		// its side, keeping the reference's coordinate along that border. Any side other than the
		// three tested here falls through to the right border.
		if (portConstraint.Strong) {
			if (!atSource) {
				return graph.GetTargetPointAbs(edge);
			}
			return graph.GetSourcePointAbs(edge);
		}
		YRectangle boundingBox = graph.GetBoundingBox(node);
		if (portConstraint.AtNorth) {
			return new YPoint(reference.X, boundingBox.Y);
		}
		if (portConstraint.AtSouth) {
			return new YPoint(reference.X, boundingBox.Y + boundingBox.Height);
		}
		if (portConstraint.AtWest) {
			return new YPoint(boundingBox.X, reference.Y);
		}
		return new YPoint(boundingBox.X + boundingBox.Width, reference.Y);
	}

	/// <summary>
	/// Group nodes get a fixed 30 (or 5 when secondary). Other nodes start at 50 (or 5) and shrink
	/// to the smallest gap from the node to each edge's nearest routing point or to the opposite
	/// node's box, so the box never reaches past a close neighbour.
	/// </summary>
	private double GetMinimumDistance(NodeRoutingState state, LayoutGraph graph, PolylineRoutingContext context) {
		Node node = state.OwnerNode();
		if (this.IsGroupNode(node)) {
			return state.IsSecondary() ? 5.0 : 30.0;
		}
		double distance = state.IsSecondary() ? 5.0 : 50.0;
		YRectangle boundingBox = graph.GetBoundingBox(node);
		IEdgeCursor edgeCursor = state.Edges().Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			IList<Object> routingPoints = context.GetEdgeLayoutDescriptor(edge).IntermediateRoutingPoints;
			if (routingPoints != null && !CollectionExtensions.IsEmptyCollection<Object>(routingPoints)) {
				YPoint routingPoint;
				if (edge.Source == node) {
					routingPoint = (YPoint)routingPoints[0];
				} else {
					routingPoint = (YPoint)routingPoints[routingPoints.Count - 1];
				}
				distance = Math.Min(distance, NodeRoutePlanner.PointDistance(boundingBox, routingPoint));
			} else {
				YRectangle oppositeBox = graph.GetBoundingBox(edge.Opposite(node));
				distance = Math.Min(distance, NodeRoutePlanner.RectangleDistance(boundingBox, oppositeBox));
			}
			edgeCursor.Next();
		}
		return distance;
	}

	/// <summary>
	/// Gives the larger of the two axis gaps, with 0 for an axis where the boxes overlap. Example:
	/// a horizontal gap of 20 with overlapping Y ranges gives 20.
	/// </summary>
	private static double RectangleDistance(YRectangle first, YRectangle second) {
		double x = first.X;
		double y = first.Y;
		double maxX = first.X + first.Width;
		double maxY = first.Y + first.Height;
		double x2 = second.X;
		double y2 = second.Y;
		double maxX2 = second.X + second.Width;
		double maxY2 = second.Y + second.Height;
		double dx = 0.0;
		if (maxX < x2) {
			dx += Math.Abs(x2 - maxX);
		} else if (x > maxX2) {
			dx += Math.Abs(maxX2 - x);
		}
		double dy = 0.0;
		if (maxY < y2) {
			dy += Math.Abs(y2 - maxY);
		} else if (y > maxY2) {
			dy += Math.Abs(maxY2 - y);
		}
		return Math.Max(dx, dy);
	}

	/// <summary>
	/// Same larger-axis-gap measure as RectangleDistance, taken between a box and a point; a point
	/// inside the box gives 0.
	/// </summary>
	private static double PointDistance(YRectangle rectangle, YPoint point) {
		double dx = 0.0;
		if (rectangle.X > point.X) {
			dx = rectangle.X - point.X;
		} else if (rectangle.X + rectangle.Width < point.X) {
			dx = point.X - rectangle.X - rectangle.Width;
		}
		double dy = 0.0;
		if (rectangle.Y > point.Y) {
			dy = rectangle.Y - point.Y;
		} else if (rectangle.Y + rectangle.Height < point.Y) {
			dy = point.Y - rectangle.Y - rectangle.Height;
		}
		return Math.Max(dx, dy);
	}

	/// <summary>
	/// Edges that only touch count as overlapping, because every comparison is inclusive.
	/// </summary>
	private static bool Overlaps(YRectangle first, YRectangle second) {
		return first.Y <= second.Y + second.Height && first.Y + first.Height >= second.Y && first.X <= second.X + second.Width && first.X + first.Width >= second.X;
	}

	/// <summary>
	/// Grows the box by margin on every side, so the width and height each grow by twice the
	/// margin.
	/// </summary>
	private static YRectangle Enlarge(YRectangle rectangle, double margin) {
		YPoint location = rectangle.Location;
		return new YRectangle(location.X - margin, location.Y - margin, rectangle.Width + 2.0 * margin, rectangle.Height + 2.0 * margin);
	}

	/// <summary>
	/// Hard obstacles are the node boxes enlarged by 1 and the edge label boxes; soft obstacles are
	/// halos, padded halos and edge segments. The owner node adds its own rings only when routing
	/// outside a group, since inside a group the candidates lie within the node itself.
	/// </summary>
	private IList<Object> CollectObstacles(NodeRoutingState state, LayoutGraph graph, PolylineRoutingContext context, double minDistance, YRectangle searchBox) {
		double margin = 1.0;
		Node node = state.OwnerNode();
		IList<Object> list = new ObjectArrayList();
		if (!this.RoutesInsideGroup(state, context, graph)) {
			YRectangle haloBox = NodeHalo.GetHaloBox(graph, node);
			double distance = Math.Max(minDistance, this.GetMinimumDistance(state, graph, context));
			YRectangle distanceBox = new YRectangle(haloBox.X - distance, haloBox.Y - distance, haloBox.Width + 2.0 * distance, haloBox.Height + 2.0 * distance);
			// The owner's own enlarged box is hard, so any candidate cell overlapping the node
			// scores negative.
			list.Add(new NodeRoutePlanner.RouteObstacle(NodeRoutePlanner.Enlarge(graph.GetBoundingBox(node), margin), true));
			list.Add(new NodeRoutePlanner.RouteObstacle(haloBox, false));
			list.Add(new NodeRoutePlanner.RouteObstacle(distanceBox, false));
		}
		double haloMargin = 10.0;
		// Ancestors are skipped because the candidates lie inside them; counting their boxes would
		// give every candidate a hard hit.
		IObjectSet ancestors = this.GetAncestors(node);
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node other = nodeCursor.Node;
			if (other != node && !ancestors.Contains(other)) {
				YRectangle otherHalo = NodeHalo.GetHaloBox(graph, other);
				// Only nodes whose halo touches the search box are added, so obstacles far away
				// from the box never enter the intersection pass.
				if (NodeRoutePlanner.Overlaps(otherHalo, searchBox)) {
					list.Add(new NodeRoutePlanner.RouteObstacle(NodeRoutePlanner.Enlarge(graph.GetBoundingBox(other), margin), true));
					list.Add(new NodeRoutePlanner.RouteObstacle(otherHalo, false));
					list.Add(new NodeRoutePlanner.RouteObstacle(NodeRoutePlanner.Enlarge(otherHalo, haloMargin), false));
				}
			}
			nodeCursor.Next();
		}
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			// Flagged edges contribute nothing; the others add only their axis-aligned segments,
			// each widened by 1 into a thin soft rectangle.
			if (!context.IsEdgeFlagged(edge)) {
				ILineSegmentCursor lineSegmentCursor = graph.GetPath(edge).LineSegments();
				while (lineSegmentCursor.Ok) {
					LineSegment lineSegment = lineSegmentCursor.LineSegment;
					if (EdgeRouter.IsAxisAlignedSegment(lineSegment)) {
						YPoint firstEndPoint = lineSegment.FirstEndPoint;
						YPoint secondEndPoint = lineSegment.SecondEndPoint;
						double x = Math.Min(firstEndPoint.X, secondEndPoint.X);
						double maxX = Math.Max(firstEndPoint.X, secondEndPoint.X);
						double min = Math.Min(firstEndPoint.Y, secondEndPoint.Y);
						double maxY = Math.Max(firstEndPoint.Y, secondEndPoint.Y);
						list.Add(new NodeRoutePlanner.RouteObstacle(new YRectangle(x - margin, min - margin, maxX - x + 2.0 * margin, maxY - min + 2.0 * margin), false));
					}
					lineSegmentCursor.Next();
				}
				// Label boxes are added as hard obstacles only when the router considers edge
				// labels or places them itself.
				if (this.router.ConsiderEdgeLabels || this.router.IntegratedEdgeLabeling) {
					IEdgeLabelLayout[] edgeLabelLayout = graph.GetEdgeLabelLayout(edge);
					if (edgeLabelLayout != null) {
						IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
						INodeLayout sourceLayout = graph.GetNodeLayout(edge.Source);
						INodeLayout targetLayout = graph.GetNodeLayout(edge.Target);
						for (int i = 0; i < edgeLabelLayout.Length; i++) {
							YRectangle labelBox = EdgeLabelBounds.CalculateLabelBounds(edgeLabelLayout[i], edgeLayout, sourceLayout, targetLayout, margin);
							list.Add(new NodeRoutePlanner.RouteObstacle(labelBox, true));
						}
					}
				}
			}
			edgeCursor.Next();
		}
		return list;
	}

	/// <summary>
	/// Returns true only for a group node in a grouped graph where every edge stays inside the
	/// group and allows direct routing to the group's content. A group node with no edges also
	/// gives true.
	/// </summary>
	private bool RoutesInsideGroup(NodeRoutingState state, PolylineRoutingContext context, LayoutGraph graph) {
		if (!GroupingSupport.IsGrouped(graph)) {
			return false;
		}
		Node node = state.OwnerNode();
		if (!this.IsGroupNode(node)) {
			return false;
		}
		HashSet descendants = new HashSet(this.GetDescendants(node));
		IEdgeCursor edgeCursor = state.Edges().Edges();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			Node other = edge.Opposite(node);
			bool outside;
			// An obstacle-only opposite node has no grouping data, so geometric containment in the
			// group's box stands in for descendant membership.
			if (this.obstacleNodes.GetBool(other)) {
				outside = !graph.GetBoundingBox(node).Contains(graph.GetBoundingBox(other));
			} else {
				outside = !descendants.Contains(other);
			}
			if (outside || !context.GetEdgeLayoutDescriptor(edge).DirectGroupContentEdgeRouting) {
				return false;
			}
			edgeCursor.Next();
		}
		return true;
	}

	/// <summary>
	/// Collects every parent up the chain, stopping at a top-level node or at an obstacle-only
	/// node.
	/// </summary>
	private IObjectSet GetAncestors(Node node) {
		HashSet ancestors = new HashSet();
		for (Node parent = this.GetParent(node); parent != null; parent = this.GetParent(parent)) {
			ancestors.TryAdd(parent);
		}
		return ancestors;
	}

	/// <summary>
	/// Updates the counters on the candidate side of each reported pair. Pairs of two candidates or
	/// two non-candidates are ignored.
	/// </summary>
	private class ObstacleIntersectionHandler : IntersectionAlgorithm.IIntersectionHandler {
		public virtual void CheckIntersection(Object first, Object second) {
			NodeRoutePlanner.RouteObstacle firstObstacle = (NodeRoutePlanner.RouteObstacle)first;
			NodeRoutePlanner.RouteObstacle secondObstacle = (NodeRoutePlanner.RouteObstacle)second;
			// A hard obstacle raises hardHits and a soft one raises softHits. Any other
			// non-candidate (a path cell, kind 0) raises overlapCount, which Score rewards.
			if (NodeRoutePlanner.ObstacleIntersectionHandler.IsCandidate(firstObstacle) != NodeRoutePlanner.ObstacleIntersectionHandler.IsCandidate(secondObstacle)) {
				NodeRoutePlanner.RouteObstacle candidate = NodeRoutePlanner.ObstacleIntersectionHandler.IsCandidate(firstObstacle) ? firstObstacle : secondObstacle;
				NodeRoutePlanner.RouteObstacle other = NodeRoutePlanner.ObstacleIntersectionHandler.IsCandidate(firstObstacle) ? secondObstacle : firstObstacle;
				if (NodeRoutePlanner.ObstacleIntersectionHandler.IsHard(other)) {
					candidate.hardHits++;
					return;
				}
				if (NodeRoutePlanner.ObstacleIntersectionHandler.IsSoft(other)) {
					candidate.softHits++;
					return;
				}
				candidate.overlapCount++;
			}
		}

		private static bool IsHard(NodeRoutePlanner.RouteObstacle obstacle) {
			return obstacle.Kind() == 3;
		}

		private static bool IsSoft(NodeRoutePlanner.RouteObstacle obstacle) {
			return obstacle.Kind() == 2;
		}

		private static bool IsCandidate(NodeRoutePlanner.RouteObstacle obstacle) {
			return obstacle.Kind() == 1;
		}
	}

	/// <summary>
	/// One rectangle in the intersection pass. Its kind is fixed by the constructor that built it:
	/// 0 for a path cell, 1 for a candidate grid cell, 2 for a soft obstacle and 3 for a hard
	/// obstacle.
	/// </summary>
	private class RouteObstacle : IPlaneObject {
		internal const int CellKind = 0;

		internal const int NodeKind = 1;

		internal const int SoftKind = 2;

		internal const int HardKind = 3;

		private readonly int kind;

		private readonly YRectangle bounds;

		/// <summary>
		/// Only candidates accumulate overlapCount, hardHits and softHits, through
		/// ObstacleIntersectionHandler, and Score reads them afterwards.
		/// </summary>
		internal int overlapCount;

		internal int hardHits;

		internal int softHits;

		/// <summary>
		/// Holds the CandidateBox cost of a candidate cell; Score subtracts it, so a higher cost
		/// means a lower score.
		/// </summary>
		internal double clearance;

		internal RouteObstacle(PartitionCell partitionCell) {
			this.kind = 0;
			this.bounds = partitionCell.Bounds;
		}

		internal RouteObstacle(YRectangle rectangle, bool hard) {
			this.kind = (hard ? 3 : 2);
			this.bounds = rectangle;
		}

		internal RouteObstacle(YRectangle rectangle, double cost) {
			this.kind = 1;
			this.bounds = rectangle;
			this.clearance = cost;
		}

		public virtual YRectangle BoundingBox {
			get {
				return this.bounds;
			}
		}

		[SpecialName]
		public virtual int Kind() {
			return this.kind;
		}
	}

	/// <summary>
	/// The search rectangle, which also prices candidate cells against the anchor and the node's
	/// own box and center.
	/// </summary>
	private class CandidateBox : YRectangle {
		private const double DistanceRange = 1000.0;

		private const double DistanceWeight = 5.0;

		private const double OffAxisCost = 10.0;

		private const double OutsideCost = 500.0;

		private const double OffGridCost = 100.0;

		private const double WrongSideCost = 25.0;

		internal const double CellSize = 15.0;

		private readonly YPoint anchor;

		private readonly YRectangle nodeBounds;

		private readonly YPoint nodeCenter;

		private readonly NodeRoutePlanner planner;

		/// <summary>
		/// Copies the location and size of bounds; the node center is derived from nodeBounds, not
		/// from this box.
		/// </summary>
		internal CandidateBox(NodeRoutePlanner planner, YRectangle bounds, YPoint anchor, YRectangle nodeBounds) : base(bounds.Location, bounds) {
			this.planner = planner;
			this.anchor = anchor;
			this.nodeBounds = nodeBounds;
			this.nodeCenter = new YPoint(nodeBounds.X + nodeBounds.Width * 0.5, nodeBounds.Y + nodeBounds.Height * 0.5);
		}

		internal CandidateBox(NodeRoutePlanner planner, double x, double y, double width, double height, YPoint anchor, YRectangle nodeBounds) : base(x, y, width, height) {
			this.planner = planner;
			this.anchor = anchor;
			this.nodeBounds = nodeBounds;
			this.nodeCenter = new YPoint(nodeBounds.X + nodeBounds.Width * 0.5, nodeBounds.Y + nodeBounds.Height * 0.5);
		}

		/// <summary>
		/// Sums penalties, where lower is better. Example: a cell that is aligned, on the correct
		/// side, with no grid penalty, 200 units from the anchor costs 5 - (800 * 5 / 1000) = 1.
		/// </summary>
		internal virtual double GetCost(YRectangle cell) {
			double cost = 0.0;
			Grid grid = this.planner.router.Grid;
			// The off-grid charge applies only when grid lines are farther apart than the 15-unit
			// cell, since only then can a cell contain no grid point.
			if (grid != null && grid.Spacing > 15.0 && this.planner.SnapToGrid(cell.Location, cell) == null) {
				cost += 100.0;
			}
			// Each axis adds 25 when the anchor lies beyond one side of the node but the cell
			// begins short of that side.
			if (this.anchor.X > this.nodeBounds.X + this.nodeBounds.Width && cell.X < this.nodeBounds.X + this.nodeBounds.Width) {
				cost += 25.0;
			} else if (this.anchor.X < this.nodeBounds.X && cell.X > this.nodeBounds.X) {
				cost += 25.0;
			}
			if (this.anchor.Y > this.nodeBounds.Y + this.nodeBounds.Height && cell.Y < this.nodeBounds.Y + this.nodeBounds.Height) {
				cost += 25.0;
			} else if (this.anchor.Y < this.nodeBounds.Y && cell.Y > this.nodeBounds.Y) {
				cost += 25.0;
			}
			// A cell crossing neither center line costs 10. If it also lies outside both the
			// node's X and Y spans, which is a diagonal corner position, it costs another 500.
			if (!this.IsAligned(cell)) {
				cost += 10.0;
				if (!this.IsWithinNode(cell)) {
					cost += 500.0;
				}
			}
			YPoint clamped = this.planner.ClampToRectangle(cell, this.anchor, this.nodeCenter);
			double distance = YPoint.Distance(this.anchor, clamped);
			// The distance term runs from 0 at the anchor up to 5 at 1000 units or more.
			cost += 5.0;
			if (distance < 1000.0) {
				cost -= (1000.0 - distance) * 5.0 / 1000.0;
			}
			return cost;
		}

		/// <summary>
		/// True when the cell crosses the node center's vertical or horizontal line.
		/// </summary>
		private bool IsAligned(YRectangle cell) {
			return (cell.X <= this.nodeCenter.X && cell.X + cell.Width >= this.nodeCenter.X) || (cell.Y <= this.nodeCenter.Y && cell.Y + cell.Height >= this.nodeCenter.Y);
		}

		/// <summary>
		/// True when the cell lies entirely within the node's horizontal span or entirely within
		/// its vertical span.
		/// </summary>
		private bool IsWithinNode(YRectangle cell) {
			return (cell.X >= this.nodeBounds.X && cell.X + cell.Width <= this.nodeBounds.X + this.nodeBounds.Width) || (cell.Y >= this.nodeBounds.Y && cell.Y + cell.Height <= this.nodeBounds.Y + this.nodeBounds.Height);
		}

		internal virtual YPoint GetAnchorPoint() {
			return this.anchor;
		}

		/// <summary>
		/// Tiles the box column by column into cells of at most 15x15, trimming the last row and
		/// column to the box edge. Example: a width of 40 gives 3 columns of width 15, 15 and 10.
		/// </summary>
		internal virtual IList<Object> GetGridCells() {
			double maxX = this.X + this.Width;
			double maxY = this.Y + this.Height;
			ObjectArrayList cells = new ObjectArrayList();
			// Ceiling rounding adds a partial final cell, so the tiles cover the whole box; a zero
			// width or height gives no cells.
			int columns = LangSupport.TruncateToInt(Math.Ceiling(this.Width / 15.0));
			int rows = LangSupport.TruncateToInt(Math.Ceiling(this.Height / 15.0));
			double x = this.X;
			for (int i = 0; i < columns; i++) {
				double y = this.Y;
				for (int j = 0; j < rows; j++) {
					double width = Math.Min(15.0, maxX - x);
					double height = Math.Min(15.0, maxY - y);
					cells.Add(new YRectangle(x, y, width, height));
					y += 15.0;
				}
				x += 15.0;
			}
			return cells;
		}
	}
}
