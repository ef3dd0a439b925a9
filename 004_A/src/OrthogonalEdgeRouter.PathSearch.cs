/*
 * Finds a cheapest route for one edge with a bidirectional Dijkstra search: one queue grows from
 * the source and one from the target, each pass settles at most one node per side, and a meeting
 * of the two frontiers yields a candidate path. Shared node-state, distance and predecessor-edge
 * maps link the two sides, and CanExtendPath walks those predecessor chains to check that a joined
 * path keeps its coordinate ranges in order. When the bend cost is positive, SplitNodeEdges splits
 * nodes as the search reaches them, and RemoveSelfLoops then ReconnectEdges undo the splits.
 * ApplyRouting reruns the routing pipeline for a chosen edge set under a temporary data provider.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal partial class OrthogonalEdgeRouter : LayoutStageBase
{
	/// <summary>
	/// Returns the edges of the cheapest source-to-target path found, or an empty list when the
	/// frontiers never meet with an acceptable join. Node states in nodeDataMap: 0 is unvisited,
	/// FlagSixtyFour is queued from the source, FlagOneNinetyTwo is settled from the source,
	/// FlagSixteen is queued from the target and FlagOneFortyFour is settled from the target.
	/// </summary>
	private EdgeList FindBendPath(Graph graph, Node source, Node target, bool directed, IEdgeMap edgeCosts, EdgeRouteInfo routeInfo)
	{
		Edge edge = routeInfo.Edge;
		// Both flags compare top-left corners. Source y 100 and target y 0 gives sourceIsBelow
		// true, so the source's top and the target's bottom face each other.
		bool sourceIsBelow = layoutGraph.GetY(edge.Source) > layoutGraph.GetY(edge.Target);
		bool sourceIsRight = layoutGraph.GetX(edge.Source) > layoutGraph.GetX(edge.Target);
		// The facing sides of both nodes are always real bounds; a far side is a real bound only
		// when HasOnlyAllowedPorts holds for it, and otherwise it opens to MinValue or MaxValue.
		// With the source below, sourceTop is the source's y, while sourceBottom is y plus height
		// only if that check passes.
		double sourceTop = (sourceIsBelow || HasOnlyAllowedPorts(routeInfo, true, true, sourceIsBelow)) ? layoutGraph.GetY(edge.Source) : double.MinValue;
		double sourceBottom = (!sourceIsBelow || HasOnlyAllowedPorts(routeInfo, true, true, sourceIsBelow)) ? (layoutGraph.GetY(edge.Source) + layoutGraph.GetHeight(edge.Source)) : double.MaxValue;
		double targetTop = (!sourceIsBelow || HasOnlyAllowedPorts(routeInfo, false, true, sourceIsBelow)) ? layoutGraph.GetY(edge.Target) : double.MinValue;
		double targetBottom = (sourceIsBelow || HasOnlyAllowedPorts(routeInfo, false, true, sourceIsBelow)) ? (layoutGraph.GetY(edge.Target) + layoutGraph.GetHeight(edge.Target)) : double.MaxValue;
		double sourceLeft = (sourceIsRight || HasOnlyAllowedPorts(routeInfo, true, false, sourceIsRight)) ? layoutGraph.GetX(edge.Source) : double.MinValue;
		double sourceRightX = (!sourceIsRight || HasOnlyAllowedPorts(routeInfo, true, false, sourceIsRight)) ? (layoutGraph.GetX(edge.Source) + layoutGraph.GetWidth(edge.Source)) : double.MaxValue;
		double targetLeft = (!sourceIsRight || HasOnlyAllowedPorts(routeInfo, false, false, sourceIsRight)) ? layoutGraph.GetX(edge.Target) : double.MinValue;
		double targetRightX = (sourceIsRight || HasOnlyAllowedPorts(routeInfo, false, false, sourceIsRight)) ? (layoutGraph.GetX(edge.Target) + layoutGraph.GetWidth(edge.Target)) : double.MaxValue;
		EdgeList result = null;
		// These maps persist between calls, so resetting their defaults makes every node start
		// unvisited with infinite distances and no stored extra cost.
		nodeDataMap.SetDefault(0);
		distanceFromSource.SetDefault(double.PositiveInfinity);
		distanceFromTarget.SetDefault(double.PositiveInfinity);
		edgeCostMap.SetDefault(0.0);
		// Each weight is 1 unless both the centre and the extent terms are active; then they share
		// a total of 1, so a compactnessFactor of 0.25 gives 0.25 to the centre term and 0.75 to
		// the extent term.
		double centerWeight = 1.0;
		double extentWeight = 1.0;
		if (containsDistance && shortDistance)
		{
			centerWeight = compactnessFactor;
			extentWeight = 1.0 - centerWeight;
		}
		bool finished = false;
		bool stopped = false;
		double bestCost = double.PositiveInfinity;
		if (directed)
		{
			throw new InvalidOperationException("No logic for directed graphs.");
		}
		// Each side has its own priority queue keyed by path cost, sized to the node count so
		// every node can be queued once per side.
		INodeMap sourceQueueMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
		DoublePriorityMap sourceQueue = new DoublePriorityMap(graph.NodeCount, sourceQueueMap, sourceQueueMap);
		INodeMap targetQueueMap = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
		DoublePriorityMap targetQueue = new DoublePriorityMap(graph.NodeCount, targetQueueMap, targetQueueMap);
		sourceQueue.Insert(source, 0.0);
		nodeDataMap.SetInt(source, FlagSixtyFour);
		targetQueue.Insert(target, 0.0);
		nodeDataMap.SetInt(target, FlagSixteen);
		double targetDistance = 0.0;
		double sourceDistance = 0.0;
		if (flagTwentyFour)
		{
			AssignPortSpacing();
		}
		// The spans are the largest distances from the gap centre to the routing bounds per axis.
		// They normalise the centre term: a neighbour inside the bounds is at most span away, so
		// span 100 and offset 30 give 30 / 201, about 0.15, always below 0.5.
		YPoint center = GetNodeGapCenter(currentEdge);
		double horizontalSpan = Math.Max(Math.Abs(center.X - boundsLeft), Math.Abs(center.X - boundsRight));
		double verticalSpan = Math.Max(Math.Abs(center.Y - boundsTop), Math.Abs(center.Y - bottomBound));
		// Declared outside the loop, so a node without a segment leaves the span from the last
		// node that had one; the centre term is skipped for such nodes anyway.
		double span = 0.0;
		while (!finished)
		{
			bool sourceStepped = false;
			// The inner loop exits after at most one dequeue, so the two sides alternate one
			// settled node at a time.
			while (!sourceStepped && !sourceQueue.IsEmpty())
			{
				sourceStepped = true;
				sourceDistance = sourceQueue.MinKey();
				// Stops the whole search once the two cheapest open keys together exceed the best
				// joined path, since no later join can beat it. The negated form also stops on a
				// NaN sum.
				if (!(sourceDistance + targetDistance <= bestCost))
				{
					stopped = true;
					break;
				}
				Node node = (Node)sourceQueue.Dequeue();
				nodeDataMap.SetInt(node, FlagOneNinetyTwo);
				// Nodes without a segment keep the plain node bounds as limits and skip the
				// restriction walks below.
				RoutingPatch segment = (RoutingPatch)nodeSegments.Get(node);
				double verticalLimit = sourceIsBelow ? sourceBottom : sourceTop;
				// A vertical segment carries no usable limit for this check, so the walk follows
				// source-side predecessor edges back to the nearest non-vertical segment and takes
				// its start or end as the limit instead.
				if (IsHorizontalRouting() && segment != null && segment.IsVertical())
				{
					RoutingPatch current = segment;
					Node currentNode = node;
					while (current != null && current.IsVertical())
					{
						Edge chainEdge = (Edge)edgeOfNodeMap.Get(currentNode);
						currentNode = chainEdge == null ? null : chainEdge.Opposite(currentNode);
						current = currentNode == null ? null : (RoutingPatch)nodeSegments.Get(currentNode);
					}
					if (current != null)
					{
						verticalLimit = sourceIsBelow ? current.GetStartCoordinate() : current.GetEndCoordinate();
					}
				}
				double horizontalLimit = sourceIsRight ? sourceRightX : sourceLeft;
				if (IsVerticalRouting() && segment != null && !segment.IsVertical())
				{
					RoutingPatch current = segment;
					Node currentNode = node;
					while (current != null && !current.IsVertical())
					{
						Edge chainEdge = (Edge)edgeOfNodeMap.Get(currentNode);
						currentNode = chainEdge == null ? null : chainEdge.Opposite(currentNode);
						current = currentNode == null ? null : (RoutingPatch)nodeSegments.Get(currentNode);
					}
					if (current != null)
					{
						horizontalLimit = sourceIsRight ? current.GetStartCoordinate() : current.GetEndCoordinate();
					}
				}
				// span and maxExtent depend only on the dequeued node, so they are computed once
				// before its adjacent edges are scanned.
				if (containsDistance && segment != null)
				{
					span = segment.IsVertical() ? verticalSpan : horizontalSpan;
				}
				double maxExtent = 0.0;
				if (shortDistance && segment != null)
				{
					maxExtent = GetMaxNeighborExtent(node);
				}
				bool outgoing = true;
				// Walks outgoing edges first; when that list ends and the node has incoming edges,
				// adjacent is switched to the first incoming edge, so both directions are scanned
				// in one loop. A node with no outgoing edges switches on the first iteration.
				for (Edge adjacent = node.FirstOutEdge; adjacent != null || (outgoing && node.InDegree > 0); adjacent = outgoing ? adjacent.NextOutEdge : adjacent.NextInEdge)
				{
					if (adjacent == null)
					{
						outgoing = false;
						adjacent = node.FirstInEdge;
					}
					Node neighbor = adjacent.Opposite(node);
					int state = nodeDataMap.GetInt(neighbor);
					RoutingPatch neighborSegment = (RoutingPatch)nodeSegments.Get(neighbor);
					// With no restriction, or when the neighbour has no segment, the step is
					// always allowed; otherwise a restricted neighbour must fit between the
					// current limit and the target's far side.
					bool allowed = !HasRestriction() || neighborSegment == null;
					if (!allowed && IsHorizontalRouting())
					{
						if (neighborSegment.IsVertical())
						{
							allowed = !IsVerticalRouting();
						}
						else
						{
							// For a source above the target, the neighbour must start at or after
							// the limit and end by the target's bottom; for a source below, the
							// mirror holds against the target's top.
							allowed = (!sourceIsBelow && neighborSegment.GetStartCoordinate() >= verticalLimit && neighborSegment.GetEndCoordinate() <= targetBottom)
								|| (sourceIsBelow && neighborSegment.GetEndCoordinate() <= verticalLimit && neighborSegment.GetStartCoordinate() >= targetTop);
						}
					}
					if (!allowed && IsVerticalRouting())
					{
						if (!neighborSegment.IsVertical())
						{
							allowed = !IsHorizontalRouting();
						}
						else
						{
							allowed = (!sourceIsRight && neighborSegment.GetStartCoordinate() >= horizontalLimit && neighborSegment.GetEndCoordinate() <= targetRightX)
								|| (sourceIsRight && neighborSegment.GetEndCoordinate() <= horizontalLimit && neighborSegment.GetStartCoordinate() >= targetLeft);
						}
					}
					// Nodes already settled from this side are final and are never relaxed again.
					if (state == FlagOneNinetyTwo || !allowed)
					{
						continue;
					}
					double cost = sourceDistance + edgeCosts.GetDouble(adjacent);
					// The stored extra cost is reused only when no centre term is computed now and
					// the length and index terms are off. A centre term replaces it rather than
					// adding to it, and otherwise it restarts at zero, so the length and index
					// terms are always added to a fresh value.
					double extraCost = edgeCostMap.GetDouble(adjacent);
					// The centre term grows with the distance between the gap centre and the
					// neighbour's centre along the dequeued segment's axis.
					if (containsDistance && segment != null && neighborSegment != null)
					{
						bool segmentVertical = segment.IsVertical();
						double centerCoordinate = segmentVertical ? center.Y : center.X;
						double neighborCenter = segmentVertical ? neighborSegment.GetCenterY() : neighborSegment.GetCenterX();
						extraCost = centerWeight * (Math.Abs(centerCoordinate - neighborCenter) / (2.0 * span + 1.0));
					}
					else if (shortDistance || flagTwentyFour)
					{
						extraCost = 0.0;
					}
					// Shorter neighbour segments cost more. With maxExtent 40 and length 10 the
					// term is 30 / 81, about 0.37, before weighting; with length between 0 and
					// maxExtent it stays below 0.5.
					if (shortDistance && segment != null && neighborSegment != null)
					{
						double length = segment.IsVertical() ? (neighborSegment.endPoint.Y - neighborSegment.startPoint.Y) : (neighborSegment.endPoint.X - neighborSegment.startPoint.X);
						extraCost += extentWeight * ((maxExtent - length) / (2.0 * maxExtent + 1.0));
					}
					// The segment index is added whole, so with this term on it usually outweighs
					// the fractional centre and extent terms.
					if (flagTwentyFour)
					{
						OrthogonalSegment orthogonalSegment = (OrthogonalSegment)nodeSegments.Get(neighbor);
						if (orthogonalSegment != null)
						{
							extraCost += orthogonalSegment.GetIndex();
						}
					}
					cost += extraCost;
					// Storing the extra cost lets a later relaxation over the same edge reuse it
					// when no term is recomputed.
					edgeCostMap.SetDouble(adjacent, extraCost);
					switch (state)
					{
					// The neighbour has been reached from the target, so this edge joins the two
					// frontiers. The join is kept only if CanExtendPath accepts it and its total
					// beats the best so far.
					case FlagSixteen:
					case FlagOneFortyFour:
						if (CanExtendPath(node, segment, neighbor, neighborSegment, true, sourceIsBelow, sourceIsRight))
						{
							// Records the meeting edge as the neighbour's source-side edge before
							// CollectPathEdges builds the candidate through it.
							edgeOfNodeMap.Set(neighbor, adjacent);
							double total = cost + distanceFromTarget.GetDouble(neighbor);
							if (total < bestCost)
							{
								result = CollectPathEdges(source, neighbor, target);
								bestCost = total;
							}
						}
						break;
					// First contact. Splitting happens before queueing; the edge group that
					// contains node stays on neighbour, so adjacent still ends at the queued node,
					// and any new parts start unvisited with infinite distances.
					case 0:
						if (HasPositiveBendCost())
						{
							SplitNodeEdges(neighbor, node, dummyOwnerMap, source, target, edgeCosts);
						}
						sourceQueue.Insert(neighbor, cost);
						distanceFromSource.SetDouble(neighbor, cost);
						nodeDataMap.SetInt(neighbor, FlagSixtyFour);
						edgeOfNodeMap.Set(neighbor, adjacent);
						break;
					// Standard decrease-key relaxation for a node still queued on this side.
					case FlagSixtyFour:
						if (cost < sourceQueue.GetKey(neighbor))
						{
							sourceQueue.DecreaseKey(neighbor, cost);
							distanceFromSource.SetDouble(neighbor, cost);
							edgeOfNodeMap.Set(neighbor, adjacent);
						}
						break;
					}
				}
			}
			// If the source side already hit the cutoff, the target side is skipped and the loop
			// ends below.
			bool targetStepped = stopped;
			while (!targetStepped && !targetQueue.IsEmpty())
			{
				targetStepped = true;
				targetDistance = targetQueue.MinKey();
				if (!(targetDistance + sourceDistance <= bestCost))
				{
					stopped = true;
					break;
				}
				Node node = (Node)targetQueue.Dequeue();
				nodeDataMap.SetInt(node, FlagOneFortyFour);
				RoutingPatch segment = (RoutingPatch)nodeSegments.Get(node);
				// Mirrors the source side: limits start at the target's facing sides, and the
				// walks follow nodeEdgeAfter, the target-side predecessor edges, instead of
				// edgeOfNodeMap.
				double verticalLimit = sourceIsBelow ? targetTop : targetBottom;
				if (IsHorizontalRouting() && segment != null && segment.IsVertical())
				{
					RoutingPatch current = segment;
					Node currentNode = node;
					while (current != null && current.IsVertical())
					{
						Edge chainEdge = (Edge)nodeEdgeAfter.Get(currentNode);
						currentNode = chainEdge == null ? null : chainEdge.Opposite(currentNode);
						current = currentNode == null ? null : (RoutingPatch)nodeSegments.Get(currentNode);
					}
					if (current != null)
					{
						verticalLimit = sourceIsBelow ? current.GetEndCoordinate() : current.GetStartCoordinate();
					}
				}
				double horizontalLimit = sourceIsRight ? targetLeft : targetRightX;
				if (IsVerticalRouting() && segment != null && !segment.IsVertical())
				{
					RoutingPatch current = segment;
					Node currentNode = node;
					while (current != null && !current.IsVertical())
					{
						Edge chainEdge = (Edge)nodeEdgeAfter.Get(currentNode);
						currentNode = chainEdge == null ? null : chainEdge.Opposite(currentNode);
						current = currentNode == null ? null : (RoutingPatch)nodeSegments.Get(currentNode);
					}
					if (current != null)
					{
						horizontalLimit = sourceIsRight ? current.GetEndCoordinate() : current.GetStartCoordinate();
					}
				}
				if (containsDistance && segment != null)
				{
					span = segment.IsVertical() ? verticalSpan : horizontalSpan;
				}
				double maxExtent = 0.0;
				if (shortDistance && segment != null)
				{
					maxExtent = GetMaxNeighborExtent(node);
				}
				bool outgoing = true;
				for (Edge adjacent = node.FirstOutEdge; adjacent != null || (outgoing && node.InDegree > 0); adjacent = outgoing ? adjacent.NextOutEdge : adjacent.NextInEdge)
				{
					if (adjacent == null)
					{
						outgoing = false;
						adjacent = node.FirstInEdge;
					}
					Node neighbor = adjacent.Opposite(node);
					int state = nodeDataMap.GetInt(neighbor);
					RoutingPatch neighborSegment = (RoutingPatch)nodeSegments.Get(neighbor);
					bool allowed = !HasRestriction() || neighborSegment == null;
					if (!allowed && IsHorizontalRouting())
					{
						if (neighborSegment.IsVertical())
						{
							allowed = !IsVerticalRouting();
						}
						else
						{
							// A restricted neighbour must lie between the target-side limit and
							// the source's far side.
							allowed = (!sourceIsBelow && neighborSegment.GetEndCoordinate() <= verticalLimit && neighborSegment.GetStartCoordinate() >= sourceTop)
								|| (sourceIsBelow && neighborSegment.GetStartCoordinate() >= verticalLimit && neighborSegment.GetEndCoordinate() <= sourceBottom);
						}
					}
					if (!allowed && IsVerticalRouting())
					{
						if (!neighborSegment.IsVertical())
						{
							allowed = !IsHorizontalRouting();
						}
						else
						{
							allowed = (!sourceIsRight && neighborSegment.GetEndCoordinate() <= horizontalLimit && neighborSegment.GetStartCoordinate() >= sourceLeft)
								|| (sourceIsRight && neighborSegment.GetStartCoordinate() >= horizontalLimit && neighborSegment.GetEndCoordinate() <= sourceRightX);
						}
					}
					if (state == FlagOneFortyFour || !allowed)
					{
						continue;
					}
					double cost = targetDistance + edgeCosts.GetDouble(adjacent);
					double extraCost = edgeCostMap.GetDouble(adjacent);
					if (containsDistance && segment != null && neighborSegment != null)
					{
						bool segmentVertical = segment.IsVertical();
						double centerCoordinate = segmentVertical ? center.Y : center.X;
						double neighborCenter = segmentVertical ? neighborSegment.GetCenterY() : neighborSegment.GetCenterX();
						extraCost = centerWeight * (Math.Abs(centerCoordinate - neighborCenter) / (2.0 * span + 1.0));
					}
					else if (shortDistance || flagTwentyFour)
					{
						extraCost = 0.0;
					}
					if (shortDistance && segment != null && neighborSegment != null)
					{
						double length = segment.IsVertical() ? (neighborSegment.endPoint.Y - neighborSegment.startPoint.Y) : (neighborSegment.endPoint.X - neighborSegment.startPoint.X);
						extraCost += extentWeight * ((maxExtent - length) / (2.0 * maxExtent + 1.0));
					}
					if (flagTwentyFour)
					{
						OrthogonalSegment orthogonalSegment = (OrthogonalSegment)nodeSegments.Get(neighbor);
						if (orthogonalSegment != null)
						{
							extraCost += orthogonalSegment.GetIndex();
						}
					}
					cost += extraCost;
					edgeCostMap.SetDouble(adjacent, extraCost);
					// Same transitions as the source side with the roles reversed; FlagSixtyFour
					// or FlagOneNinetyTwo marks a source-side node, so reaching one is a join.
					switch (state)
					{
					case FlagSixteen:
						if (cost < targetQueue.GetKey(neighbor))
						{
							targetQueue.DecreaseKey(neighbor, cost);
							distanceFromTarget.SetDouble(neighbor, cost);
							nodeEdgeAfter.Set(neighbor, adjacent);
						}
						break;
					case 0:
						if (HasPositiveBendCost())
						{
							SplitNodeEdges(neighbor, node, dummyOwnerMap, source, target, edgeCosts);
						}
						targetQueue.Insert(neighbor, cost);
						distanceFromTarget.SetDouble(neighbor, cost);
						nodeDataMap.SetInt(neighbor, FlagSixteen);
						nodeEdgeAfter.Set(neighbor, adjacent);
						break;
					case FlagSixtyFour:
					case FlagOneNinetyTwo:
						if (CanExtendPath(node, segment, neighbor, neighborSegment, false, sourceIsBelow, sourceIsRight))
						{
							nodeEdgeAfter.Set(neighbor, adjacent);
							double total = cost + distanceFromSource.GetDouble(neighbor);
							if (total < bestCost)
							{
								result = CollectPathEdges(source, neighbor, target);
								bestCost = total;
							}
						}
						break;
					}
				}
			}
			// The search ends when both queues are empty or a side hit the cost cutoff.
			finished = (sourceQueue.IsEmpty() && targetQueue.IsEmpty()) | stopped;
		}
		if (result == null)
		{
			result = new EdgeList();
		}
		// Split nodes are merged back on every call with a positive bend cost, whether or not a
		// path was found; connector edges inside one split node are first dropped from the path.
		if (HasPositiveBendCost())
		{
			RemoveSelfLoops(result, dummyOwnerMap);
			ReconnectEdges(graph, dummyOwnerMap);
		}
		return result;
	}

	/// <summary>
	/// Checks whether joining the source-side and target-side chains at node and neighbor keeps the
	/// ranges in order. The source-side end walks edgeOfNodeMap to its nearest limiting segment,
	/// the target-side end walks nodeEdgeAfter, and the target-side coordinate must lie strictly
	/// beyond the source-side limit. fromSource selects which of the two nodes belongs to the
	/// source side.
	/// </summary>
	private bool CanExtendPath(Node node, RoutingPatch segment, Node neighbor, RoutingPatch neighborSegment, bool fromSource, bool sourceIsBelow, bool sourceIsRight)
	{
		if (!HasRestriction())
		{
			return true;
		}
		// Without both segments there is nothing to compare, so the join is accepted.
		if (neighborSegment == null || segment == null)
		{
			return true;
		}
		if (IsHorizontalRouting())
		{
			double limit = double.MaxValue;
			RoutingPatch ownSegment = fromSource ? segment : neighborSegment;
			Node ownNode = fromSource ? node : neighbor;
			while (ownSegment != null && ownSegment.IsVertical())
			{
				Edge pathEdge = (Edge)edgeOfNodeMap.Get(ownNode);
				ownNode = pathEdge == null ? null : pathEdge.Opposite(ownNode);
				ownSegment = ownNode == null ? null : (RoutingPatch)nodeSegments.Get(ownNode);
			}
			if (ownSegment != null)
			{
				limit = sourceIsBelow ? ownSegment.GetStartCoordinate() : ownSegment.GetEndCoordinate();
			}
			// MaxValue means the source-side walk found no non-vertical segment, so no horizontal
			// check applies.
			if (limit != double.MaxValue)
			{
				RoutingPatch otherSegment = fromSource ? neighborSegment : segment;
				Node otherNode = fromSource ? neighbor : node;
				while (otherSegment != null && otherSegment.IsVertical())
				{
					Edge pathEdge = (Edge)nodeEdgeAfter.Get(otherNode);
					otherNode = pathEdge == null ? null : pathEdge.Opposite(otherNode);
					otherSegment = otherNode == null ? null : (RoutingPatch)nodeSegments.Get(otherNode);
				}
				// When both walks end on the same segment no ordering is needed. For a source
				// below, the target-side segment must end before the source-side limit; with end
				// 40 and limit 50 the join passes, with end 50 it fails.
				if (otherSegment != null && otherSegment != ownSegment)
				{
					double coordinate = sourceIsBelow ? otherSegment.GetEndCoordinate() : otherSegment.GetStartCoordinate();
					if (!(sourceIsBelow ? (coordinate < limit) : (coordinate > limit)))
					{
						return false;
					}
				}
			}
		}
		// Same test on the other axis, skipping horizontal segments instead; both checks can apply
		// when both routing directions are active.
		if (IsVerticalRouting())
		{
			double limit = double.MaxValue;
			RoutingPatch ownSegment = fromSource ? segment : neighborSegment;
			Node ownNode = fromSource ? node : neighbor;
			while (ownSegment != null && !ownSegment.IsVertical())
			{
				Edge pathEdge = (Edge)edgeOfNodeMap.Get(ownNode);
				ownNode = pathEdge == null ? null : pathEdge.Opposite(ownNode);
				ownSegment = ownNode == null ? null : (RoutingPatch)nodeSegments.Get(ownNode);
			}
			if (ownSegment != null)
			{
				limit = sourceIsRight ? ownSegment.GetStartCoordinate() : ownSegment.GetEndCoordinate();
			}
			if (limit != double.MaxValue)
			{
				RoutingPatch otherSegment = fromSource ? neighborSegment : segment;
				Node otherNode = fromSource ? neighbor : node;
				while (otherSegment != null && !otherSegment.IsVertical())
				{
					Edge pathEdge = (Edge)nodeEdgeAfter.Get(otherNode);
					otherNode = pathEdge == null ? null : pathEdge.Opposite(otherNode);
					otherSegment = otherNode == null ? null : (RoutingPatch)nodeSegments.Get(otherNode);
				}
				if (otherSegment != null && otherSegment != ownSegment)
				{
					double coordinate = sourceIsRight ? otherSegment.GetEndCoordinate() : otherSegment.GetStartCoordinate();
					if (!(sourceIsRight ? (coordinate < limit) : (coordinate > limit)))
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Zero is accepted and turns node splitting off, since HasPositiveBendCost requires a value
	/// above zero.
	/// </summary>
	public virtual double BendCost
	{
		get
		{
			return bendCost;
		}
		set
		{
			if (value < 0.0)
			{
				throw new ArgumentException("Negative Cost Value: " + value);
			}
			bendCost = value;
		}
	}

	public virtual bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	internal virtual bool HasPositiveBendCost()
	{
		return bendCost > 0.0;
	}

	/// <summary>
	/// Compares by reference; a null source group never matches, even when the target's group is
	/// also null.
	/// </summary>
	internal virtual bool HasSameGroup(Edge edge, IDataProvider groupProvider)
	{
		object sourceGroup = groupProvider.Get(edge.Source);
		object targetGroup = groupProvider.Get(edge.Target);
		if (sourceGroup != null)
		{
			return sourceGroup == targetGroup;
		}
		return false;
	}

	/// <summary>
	/// Merges every split part back into its owner: the part's edges are moved to the owner unless
	/// both ends share an owner, the part is recycled, and finally all owner entries are cleared,
	/// so the map is empty for the next search.
	/// </summary>
	internal virtual void ReconnectEdges(Graph graph, INodeMap ownerMap)
	{
		// Twice the edge count bounds one node's in-list plus out-list even when self-loops appear
		// in both.
		Edge[] buffer = GetEdgeBuffer(2 * graph.E);
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			Node owner = (Node)ownerMap.Get(node);
			// Original nodes are their own owners and are left in place; only extra parts move
			// their edges.
			if (owner != null && owner != node)
			{
				int count = 0;
				for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
				{
					buffer[count++] = inEdge;
				}
				for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
				{
					buffer[count++] = outEdge;
				}
				for (int i = 0; i < count; i++)
				{
					Edge edge = buffer[i];
					// Connector edges between two parts of the same node are not reattached.
					if (HasSameGroup(edge, ownerMap))
					{
						continue;
					}
					if (edge.Source == node)
					{
						graph.ChangeEdge(edge, owner, edge.Target);
					}
					else
					{
						graph.ChangeEdge(edge, edge.Source, owner);
					}
				}
				geometry.RecycleNode(node);
			}
			nodeCursor.Next();
		}
		INodeCursor resetCursor = graph.GetNodeCursor();
		while (resetCursor.Ok)
		{
			ownerMap.Set(resetCursor.Node, null);
			resetCursor.Next();
		}
	}

	/// <summary>
	/// Drops path edges whose two ends share a non-null owner, which are the bend connectors inside
	/// one split node.
	/// </summary>
	internal virtual void RemoveSelfLoops(EdgeList path, INodeMap ownerMap)
	{
		ListCell cell = path.FirstCell;
		while (cell != null)
		{
			Edge edge = (Edge)cell.Info;
			Node sourceOwner = (Node)ownerMap.Get(edge.Source);
			Node targetOwner = (Node)ownerMap.Get(edge.Target);
			if (sourceOwner != null && sourceOwner == targetOwner)
			{
				path.RemoveCell(cell);
			}
			cell = cell.Succ();
		}
	}

	/// <summary>
	/// Splits a node into parts so that passing between separated edge groups costs a bend.
	/// Incident edges are sorted with CostComparer and grouped consecutively; the group containing
	/// the edge from predecessor stays on the node, each other group moves to a new part, and
	/// consecutive parts are joined by a connector whose cost is bendCost. For edges e0..e3 with a
	/// break after e1 and predecessor at e3, e0 and e1 move to a new part P, and P links to the
	/// node.
	/// </summary>
	internal virtual void SplitNodeEdges(Node node, Node predecessor, INodeMap ownerMap, Node source, Node target, IEdgeMap edgeCosts)
	{
		RoutingPatch segment = (RoutingPatch)nodeSegments.Get(node);
		// A non-null owner means the node was already split during this search, since the node
		// itself is marked as its own owner.
		if (segment == null || ownerMap.Get(node) != null)
		{
			return;
		}
		IComparer<object> comparer = new CostComparer(this, node, source, segment);
		Edge[] edges = GetEdgeBuffer(node.Degree);
		int count = 0;
		for (Edge inEdge = node.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
		{
			edges[count++] = inEdge;
		}
		for (Edge outEdge = node.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
		{
			edges[count++] = outEdge;
		}
		ArrayUtilities.SortArrayRange(edges, 0, count, comparer);
		Node previousPart = null;
		int nextIndex = 0;
		bool containsPredecessor = false;
		for (int i = 0; i < count; i++)
		{
			Node opposite = edges[i].Opposite(node);
			RoutingPatch oppositeSegment = (RoutingPatch)nodeSegments.Get(opposite);
			bool split;
			// The last edge always closes a group, so every edge ends up in some part.
			if (!(split = i == count - 1))
			{
				Node nextOpposite = edges[i + 1].Opposite(node);
				RoutingPatch nextSegment = (RoutingPatch)nodeSegments.Get(nextOpposite);
				// A gap larger than MinGapTolerance between consecutive neighbour segments starts
				// a new group.
				if (nextSegment != null && oppositeSegment != null && nextSegment.GetStartCoordinate() - oppositeSegment.GetEndCoordinate() > MinGapTolerance)
				{
					split = true;
				}
				// A selected next segment that overlaps this segment's range and has a blocking
				// node other than the edge's own endpoints also forces a break.
				if (nextSegment != null && nextSegment.isSelected && segment.GetStartCoordinate() < nextSegment.highestCoordinate && segment.GetEndCoordinate() > nextSegment.lowestCoordinate)
				{
					Node blockingNode = (Node)blockingNodeMap[nextSegment];
					if (blockingNode != null && blockingNode != sourceNode && blockingNode != targetNode)
					{
						split = true;
					}
				}
			}
			if (opposite == predecessor)
			{
				containsPredecessor = true;
			}
			if (!split)
			{
				continue;
			}
			Node part = null;
			// Fresh parts get the same segment and start unvisited with infinite distances, so the
			// running search can reach them later through connectors.
			if (!containsPredecessor)
			{
				part = geometry.CreateOrReuseNode();
				nodeSegments.Set(part, segment);
				ownerMap.Set(part, node);
				nodeDataMap.SetInt(part, 0);
				distanceFromSource.SetDouble(part, double.PositiveInfinity);
				distanceFromTarget.SetDouble(part, double.PositiveInfinity);
				while (nextIndex <= i)
				{
					Edge moved = edges[nextIndex++];
					if (moved.Source == node)
					{
						workingGraph.ChangeEdge(moved, part, moved.Target);
					}
					else
					{
						workingGraph.ChangeEdge(moved, moved.Source, part);
					}
				}
			}
			else
			{
				// The predecessor's group keeps the node itself, so the edge the search arrived on
				// stays attached to the queued node.
				part = node;
				ownerMap.Set(part, node);
			}
			// Edges from nextIndex onward belong to the next group.
			nextIndex = i + 1;
			if (previousPart != null)
			{
				// Each connector joins a part to the previous one in sorted order, so moving
				// across k groups costs k times bendCost.
				Edge connector = geometry.CreateOrReuseEdge(previousPart, part);
				edgeCosts.SetDouble(connector, bendCost);
			}
			previousPart = part;
			containsPredecessor = false;
		}
	}

	/// <summary>
	/// Marks the selected edges plus every edge at an endpoint for which HasEdgeDataKey holds,
	/// installs that mark map under AffectedEdgesKey in place of any earlier provider, reruns map
	/// disposal, info creation, preparation and routing with edgeMode 1, then restores the earlier
	/// mode and provider.
	/// </summary>
	internal virtual void ApplyRouting()
	{
		EdgeList edgeList = SelectEdgesToReroute();
		if (edgeList.IsEmpty())
		{
			return;
		}
		IEdgeMap edgeMap = layoutGraph.CreateEdgeMap();
		IEdgeCursor edgeCursor = edgeList.Edges();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			edgeMap.SetBool(edge, true);
			// Ports are released only for visible edges and only when occupied ports are observed.
			if (observeOccupiedPorts && !edgeHidden.GetBool(edge))
			{
				ReleaseEdgePorts(edge, layoutGraph);
			}
			edgeCursor.Next();
		}
		// Edges marked in this pass that the cursor has not yet reached are expanded too, so the
		// marking can spread beyond direct neighbours.
		IEdgeCursor allEdges = layoutGraph.GetEdgeCursor();
		while (allEdges.Ok)
		{
			Edge edge = allEdges.Edge;
			if (edgeMap.GetBool(edge))
			{
				foreach (Node end in new Node[] { edge.Source, edge.Target })
				{
					if (HasEdgeDataKey(end))
					{
						IEdgeCursor adjacentEdges = end.GetEdgeCursor();
						while (adjacentEdges.Ok)
						{
							edgeMap.SetBool(adjacentEdges.Edge, true);
							adjacentEdges.Next();
						}
					}
				}
			}
			allEdges.Next();
		}
		object key = AffectedEdgesKey();
		IDataProvider previousProvider = layoutGraph.GetDataProvider(key);
		sbyte previousMode = edgeMode;
		edgeMode = 1;
		layoutGraph.AddDataProvider(key, edgeMap);
		// The order matters: maps are disposed before edge infos are rebuilt, and routing runs
		// only after preparation.
		DisposeMaps();
		CreateEdgeInfos();
		PrepareRouting();
		RouteEdges();
		edgeMode = previousMode;
		layoutGraph.RemoveDataProvider(key);
		if (previousProvider != null)
		{
			layoutGraph.AddDataProvider(key, previousProvider);
		}
		layoutGraph.DisposeEdgeMap(edgeMap);
	}
}
