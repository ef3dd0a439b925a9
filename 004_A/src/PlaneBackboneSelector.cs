/*
 * Chooses a bus backbone of one, two or three axis-parallel segments by scoring candidate segments
 * produced by the routing of BusRouterBase. SelectBackbone routes candidates and removes the
 * helper nodes they placed in the graph. When crossings are penalized, it also routes a second set
 * with routing disabled and counts, in one sweep of IntersectionAlgorithm, how often candidates
 * overlap the horizontal and vertical pieces of existing edge paths. EvaluateCandidates then
 * scores single candidates, overlapping pairs and triples around a shared segment with
 * ComputePenalty and keeps the cheapest. Grid, spacing and node distance settings are read from
 * the EdgeRouter.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Router.Polyline;

internal class PlaneBackboneSelector : BusRouterBase {
	/// <summary>
	/// This is the plane object handed to the sweep. It is either a candidate with its
	/// BackboneSegment, or a bare line taken from an existing edge path, in which case segment is
	/// null.
	/// </summary>
	private class PlaneLineSegment : IPlaneObject {
		internal readonly BackboneSegment segment;

		internal readonly LineSegment lineSegment;

		/// <summary>
		/// Counts the pairs reported with a bare edge line; CrossingCounter fills it and
		/// ComputePenalty multiplies it by the crossing penalty.
		/// </summary>
		internal int crossingCount;

		/// <summary>
		/// Node of this candidate in the intersection graph built by EvaluateCandidates;
		/// EdgeCreator reads it, so it must be set before that sweep runs.
		/// </summary>
		internal zaldaNia.Algorithms.Node node;

		internal PlaneLineSegment(BackboneSegment backboneSegment) {
			segment = backboneSegment;
			DirectedSegment bounds = backboneSegment.GetSegment();
			lineSegment = new LineSegment(bounds.Start(), bounds.End());
		}

		internal PlaneLineSegment(LineSegment line) {
			lineSegment = line;
			segment = null;
		}

		internal virtual bool HasSegment() {
			return segment != null;
		}

		public virtual YRectangle BoundingBox {
			get {
				return lineSegment.BoundingBox;
			}
		}
	}

	/// <summary>
	/// Only a pair with at least one bare edge line counts, so two candidates overlapping each
	/// other add nothing; both sides of a counted pair are incremented.
	/// </summary>
	private class CrossingCounter : IntersectionAlgorithm.IIntersectionHandler {
		public virtual void CheckIntersection(object object1, object object2) {
			PlaneLineSegment first = (PlaneLineSegment)object1;
			PlaneLineSegment second = (PlaneLineSegment)object2;
			if (!first.HasSegment() || !second.HasSegment()) {
				first.crossingCount++;
				second.crossingCount++;
			}
		}
	}

	private class EdgeCreator : IntersectionAlgorithm.IIntersectionHandler {
		private readonly Graph graph;

		internal EdgeCreator(Graph intersectionGraph) {
			graph = intersectionGraph;
		}

		public virtual void CheckIntersection(object object1, object object2) {
			PlaneLineSegment first = (PlaneLineSegment)object1;
			PlaneLineSegment second = (PlaneLineSegment)object2;
			// The check avoids a second edge from first to second if the same pair is reported
			// again.
			if (first.node.GetEdge(second.node) == null) {
				graph.CreateEdge(first.node, second.node);
			}
		}
	}

	/// <summary>
	/// Fixed part of the charge for each segment shorter than the minimum segment length;
	/// ComputePenalty adds the shortfall on top.
	/// </summary>
	private const double ShortSegmentPenalty = 5d;

	private readonly EdgeRouter edgeRouter;

	private readonly double edgeDistance;

	private readonly YPoint gridOrigin;

	private readonly double gridSpacing;

	public PlaneBackboneSelector(EdgeRouter router, double minimumSegmentLength, int maxPathCount, double edgeToEdgeDistance) {
		edgeRouter = router;
		edgeDistance = edgeToEdgeDistance;
		SetMinimumSegmentLength(minimumSegmentLength);
		SetMaxPathCount(maxPathCount);
		Grid grid = router.Grid;
		// Without a grid, the pivot point is null and the spacing is 0, matching UsesGridRouting
		// returning false.
		if (grid != null) {
			gridOrigin = new YPoint(grid.OriginX, grid.OriginY);
			gridSpacing = grid.Spacing;
		}
		else {
			gridOrigin = null;
			gridSpacing = 0d;
		}
	}

	internal override YPoint GetPivotPoint() {
		return gridOrigin;
	}

	internal override bool UsesGridRouting() {
		return edgeRouter.Grid != null;
	}

	internal override double GetGridSpacing() {
		return gridSpacing;
	}

	internal override double GetNodeDistance() {
		return edgeRouter.MinimumNodeToEdgeDistance;
	}

	internal override double GetEdgeDistance() {
		return edgeDistance;
	}

	/// <summary>
	/// Takes out of the graph the nodes that routing attached to the segments, skipping any node
	/// the graph does not contain.
	/// </summary>
	private static void RemoveSegmentNodes(IList<object> segments, LayoutGraph graph) {
		IToggleable iterator = CollectionExtensions.AsIterator<object>(segments);
		while (iterator.IsEnabled()) {
			BackboneSegment backboneSegment = (BackboneSegment)iterator.GetValue();
			if (graph.Contains(backboneSegment.GetNode())) {
				graph.RemoveNode(backboneSegment.GetNode());
			}
		}
	}

	public virtual IList<object> SelectBackbone(LayoutGraph graph, INodeCursor nodes, PenaltySettings penaltySettings) {
		// Crossings matter only with a positive crossing penalty; otherwise only one candidate set
		// is routed and no sweep runs.
		bool considerCrossings = penaltySettings.EdgeCrossingPenalty > 0d;
		int maxPathCount = GetMaxPathCount();
		// Routing asks for two paths more than the final count, which yields extra candidates; the
		// stored count is restored before evaluation on both branches.
		SetMaxPathCount(maxPathCount + 2);
		SetRoutingEnabled(true);
		// The same cursor is passed to routing and later walked by ComputePenalty, so it is
		// rewound before each use.
		nodes.ToFirst();
		IList<object> routedSegments = base.RouteBusSegments(graph, nodes);
		RemoveSegmentNodes(routedSegments, graph);
		YList candidates = CreatePlaneSegments(routedSegments);
		if (considerCrossings) {
			nodes.ToFirst();
			SetRoutingEnabled(false);
			// This second candidate set, routed with routing disabled, competes with the first,
			// and the cheaper set wins.
			IList<object> alternativeSegments = base.RouteBusSegments(graph, nodes);
			RemoveSegmentNodes(alternativeSegments, graph);
			SetMaxPathCount(maxPathCount);
			YList allObjects = new YList();
			YList alternativeCandidates = CreatePlaneSegments(alternativeSegments);
			allObjects.AddAll(alternativeCandidates);
			allObjects.AddAll(candidates);
			// Horizontal and vertical pieces of every edge path join the sweep as bare lines so
			// candidates can count overlaps with them; sloped pieces are left out.
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok) {
				ILineSegmentCursor segmentCursor = graph.GetPath(edgeCursor.Edge).LineSegments();
				while (segmentCursor.Ok) {
					LineSegment line = segmentCursor.LineSegment;
					if (line.IsHorizontal || line.IsVertical) {
						allObjects.Add(new PlaneLineSegment(line));
					}
					segmentCursor.Next();
				}
				edgeCursor.Next();
			}
			// One sweep over both candidate sets and the edge lines fills crossingCount, which
			// EvaluateCandidates reads, so the sweep must run first.
			IntersectionAlgorithm.Intersect(allObjects, new CrossingCounter());
			YList bestAlternative = new YList();
			double alternativePenalty = EvaluateCandidates(bestAlternative, alternativeCandidates, maxPathCount, nodes, graph, penaltySettings);
			YList best = new YList();
			double penalty = EvaluateCandidates(best, candidates, maxPathCount, nodes, graph, penaltySettings);
			// Ties, and a NaN on either side, go to the alternative set; for example, penalties of
			// 3.0 and 3.0 return bestAlternative.
			if (!(alternativePenalty > penalty)) {
				return bestAlternative;
			}
			return best;
		}
		SetMaxPathCount(maxPathCount);
		YList result = new YList();
		EvaluateCandidates(result, candidates, maxPathCount, nodes, graph, penaltySettings);
		return result;
	}

	/// <summary>
	/// Fills result with the line segments of the cheapest combination and returns its penalty.
	/// Singles are always tried. Pairs come only from candidates the sweep reports as overlapping,
	/// and triples only as a segment plus two of its overlapping neighbours, which need not overlap
	/// each other. A maxPathCount of 1 stops after singles, and 2 stops after pairs.
	/// </summary>
	private double EvaluateCandidates(IList<object> result, YList candidates, int maxPathCount, INodeCursor nodes, LayoutGraph graph, PenaltySettings penaltySettings) {
		if (candidates.IsEmpty()) {
			throw new InvalidOperationException("Plane backbone objects list is empty.");
		}
		Rectangle2D bounds = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor());
		// Dividing the node distance sum by the width plus the height of the whole graph's bounds
		// keeps the distance part independent of drawing scale.
		double normalization = bounds.Width + bounds.Height;
		double bestPenalty = double.MaxValue;
		IToggleable singleIterator = candidates.GetForwardIterator();
		while (singleIterator.IsEnabled()) {
			PlaneLineSegment candidate = (PlaneLineSegment)singleIterator.GetValue();
			double penalty = EvaluateSingle(candidate, nodes, graph, penaltySettings, normalization);
			// The strict comparison keeps the earliest of equally cheap candidates; pairs and
			// triples below use the same rule.
			if (penalty < bestPenalty) {
				result.Clear();
				result.Add(candidate.lineSegment);
				bestPenalty = penalty;
			}
		}
		if (maxPathCount == 1) {
			return bestPenalty;
		}
		Graph intersectionGraph = new Graph();
		INodeMap segmentMap = intersectionGraph.CreateNodeMap();
		IToggleable nodeIterator = candidates.GetForwardIterator();
		while (nodeIterator.IsEnabled()) {
			PlaneLineSegment candidate = (PlaneLineSegment)nodeIterator.GetValue();
			candidate.node = intersectionGraph.CreateNode();
			segmentMap.Set(candidate.node, candidate);
		}
		// Adds an intersection graph edge for each pair of candidates the sweep reports as
		// overlapping.
		IntersectionAlgorithm.Intersect(candidates, new EdgeCreator(intersectionGraph));
		IEdgeCursor edgeCursor = intersectionGraph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			PlaneLineSegment first = (PlaneLineSegment)segmentMap.Get(edge.Source);
			PlaneLineSegment second = (PlaneLineSegment)segmentMap.Get(edge.Target);
			double penalty = EvaluatePair(first, second, nodes, graph, penaltySettings, normalization);
			if (penalty < bestPenalty) {
				result.Clear();
				result.Add(first.lineSegment);
				result.Add(second.lineSegment);
				bestPenalty = penalty;
			}
			edgeCursor.Next();
		}
		if (maxPathCount == 2) {
			intersectionGraph.DisposeNodeMap(segmentMap);
			return bestPenalty;
		}
		INodeCursor nodeCursor = intersectionGraph.GetNodeCursor();
		while (nodeCursor.Ok) {
			Node center = nodeCursor.Node;
			// A triple needs a center with at least two neighbours; a center of degree 3 yields 3
			// triples, one for each unordered neighbour pair.
			if (center.Degree >= 2) {
				PlaneLineSegment centerSegment = (PlaneLineSegment)segmentMap.Get(center);
				Node[] neighbors = new NodeList(center.GetNeighborCursor()).ToNodeArray();
				for (int i = 0; i < neighbors.Length - 1; i++) {
					PlaneLineSegment firstNeighbor = (PlaneLineSegment)segmentMap.Get(neighbors[i]);
					for (int j = i + 1; j < neighbors.Length; j++) {
						PlaneLineSegment secondNeighbor = (PlaneLineSegment)segmentMap.Get(neighbors[j]);
						ObjectArrayList triple = new ObjectArrayList();
						triple.Add(centerSegment);
						triple.Add(firstNeighbor);
						triple.Add(secondNeighbor);
						double penalty = ComputePenalty(triple, nodes, graph, penaltySettings, normalization);
						if (penalty < bestPenalty) {
							result.Clear();
							IToggleable tripleIterator = triple.GetIterator();
							while (tripleIterator.IsEnabled()) {
								PlaneLineSegment member = (PlaneLineSegment)tripleIterator.GetValue();
								result.Add(member.lineSegment);
							}
							bestPenalty = penalty;
						}
					}
				}
			}
			nodeCursor.Next();
		}
		intersectionGraph.DisposeNodeMap(segmentMap);
		return bestPenalty;
	}

	/// <summary>
	/// Wraps each BackboneSegment as a PlaneLineSegment that starts with a crossing count of zero.
	/// </summary>
	private static YList CreatePlaneSegments(IList<object> segments) {
		YList result = new YList();
		IToggleable iterator = CollectionExtensions.AsIterator<object>(segments);
		while (iterator.IsEnabled()) {
			BackboneSegment backboneSegment = (BackboneSegment)iterator.GetValue();
			result.Add(new PlaneLineSegment(backboneSegment));
		}
		return result;
	}

	private double EvaluateSingle(PlaneLineSegment segment, INodeCursor nodes, LayoutGraph graph, PenaltySettings penaltySettings, double normalization) {
		ObjectArrayList list = new ObjectArrayList();
		list.Add(segment);
		return ComputePenalty(list, nodes, graph, penaltySettings, normalization);
	}

	private double EvaluatePair(PlaneLineSegment first, PlaneLineSegment second, INodeCursor nodes, LayoutGraph graph, PenaltySettings penaltySettings, double normalization) {
		ObjectArrayList list = new ObjectArrayList();
		list.Add(first);
		list.Add(second);
		return ComputePenalty(list, nodes, graph, penaltySettings, normalization);
	}

	/// <summary>
	/// For each segment, sums a short-segment charge and crossingCount times the crossing penalty.
	/// Then, for each node, it adds the Manhattan distance to the nearest segment box, divided by
	/// normalization and multiplied by the edge length penalty. Example: with a minimum length of
	/// 30, a segment of length 20 costs 5 + 30 - 20 = 15. Every entry must carry a BackboneSegment,
	/// because GetLength is called on it.
	/// </summary>
	private double ComputePenalty(IList<object> segments, INodeCursor nodes, LayoutGraph graph, PenaltySettings penaltySettings, double normalization) {
		double penalty = 0d;
		double distanceSum = 0d;
		ObjectArrayList boxes = new ObjectArrayList();
		IToggleable iterator = CollectionExtensions.AsIterator<object>(segments);
		while (iterator.IsEnabled()) {
			PlaneLineSegment planeSegment = (PlaneLineSegment)iterator.GetValue();
			double length = planeSegment.segment.GetLength();
			if (length < GetMinimumSegmentLength()) {
				penalty += ShortSegmentPenalty + GetMinimumSegmentLength() - length;
			}
			penalty += planeSegment.crossingCount * penaltySettings.EdgeCrossingPenalty;
			boxes.Add(planeSegment.BoundingBox);
		}
		// The same cursor is walked on every call, so it is rewound first.
		nodes.ToFirst();
		while (nodes.Ok) {
			YRectangle nodeBox = graph.GetBoundingBox(nodes.Node);
			double minDistance = double.MaxValue;
			IToggleable boxIterator = boxes.GetIterator();
			while (boxIterator.IsEnabled()) {
				YRectangle box = (YRectangle)boxIterator.GetValue();
				minDistance = Math.Min(minDistance, nodeBox.GetManhattanDistance(box));
			}
			distanceSum += minDistance;
			nodes.Next();
		}
		penalty += distanceSum / normalization * penaltySettings.EdgeLengthPenalty;
		return penalty;
	}

	/// <summary>
	/// Converts the BackboneSegments returned by the base class into plain LineSegments and removes
	/// their graph nodes.
	/// </summary>
	public override IList<object> ExtractSegments(LayoutGraph graph, IList<object>[] paths) {
		return ToLineSegments(graph, base.ExtractSegments(graph, paths));
	}

	private YList ToLineSegments(LayoutGraph graph, IList<object> segments) {
		YList result = new YList();
		IToggleable iterator = CollectionExtensions.AsIterator<object>(segments);
		while (iterator.IsEnabled()) {
			BackboneSegment backboneSegment = (BackboneSegment)iterator.GetValue();
			// A segment whose node was never created is converted without touching the graph.
			if (backboneSegment.GetNode() != null) {
				graph.RemoveNode(backboneSegment.GetNode());
			}
			DirectedSegment segment = backboneSegment.GetSegment();
			result.Add(new LineSegment(segment.Start(), segment.End()));
		}
		return result;
	}
}
