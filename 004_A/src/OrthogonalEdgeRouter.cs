/*
 * Reshapes a graph of orthogonal routing segments around a node, then drives the edge routing.
 * AdjustSegmentsAroundNode walks a segment's neighbors in sorted order and splits, clips or
 * collapses them against a limit set a given distance from the node. It uses CreateSegmentNodeCopy
 * to give split pieces their own segment-graph nodes and ClearSegmentLists to drop one-sided
 * adjacency links held in PortSideBuckets. CreateRouter builds the sweepline and, unless all edges
 * are routed, fills candidateEdges, which the later steps read. RouteEdges calls
 * SplitEdgesByPorts, which gathers port candidates per edge and per node and binds fixed ports to
 * the segments beside their nodes, and then routes the candidate edges in sorted order.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using static zaldaNia.Algorithms.Util.Maps;
using zaldaNia.Layout;
using IComparer = System.Collections.Generic.IComparer<object>;
using ICollection = System.Collections.Generic.ICollection<object>;

internal partial class OrthogonalEdgeRouter : LayoutStageBase {
	/// <summary>
	/// Walks the segment-graph neighbors of one routing segment, nearest first by the comparer, and
	/// shortens, splits or collapses each one so it stays clear of the node by the given distance.
	/// The vertical and horizontal branches mirror each other with X and Y swapped, and the
	/// west/east codes 8/4 of the first branch become north/south codes 1/2 in the second. The walk
	/// stops at the first neighbor wholly outside the limit, or right after the first neighbor that
	/// only partly reaches it.
	/// </summary>
	private void AdjustSegmentsAroundNode(Node node, RoutingPatch segment, EdgeDistanceComparer comparer, double distance) {
		abortHandler.Check();
		// The segment's node in the segment graph; its incident edges lead to the neighboring
		// segments that get adjusted.
		Node segmentNode = (Node) segmentNodeMap.Get(segment);
		comparer.SetNode(segmentNode);
		EdgeList edgeList = new EdgeList(segmentNode.GetEdgeCursor());
		// The comparer is bound to this node first, then orders its edges. The break below skips
		// all remaining neighbors once one is outside the limit, which relies on this order.
		edgeList.Sort(comparer);
		if (segment.IsVertical()) {
			// before is true when the segment's centre lies above the node's centre. The limit
			// then sits distance above the node's top, otherwise distance below its bottom; for
			// example, node Y 100, height 40 and distance 10 give limit 90 or 150.
			bool before = segment.GetCenterY() < this.layoutGraph.GetCenter(node).Y;
			double limit;
			if(before) {
				limit = this.layoutGraph.GetY(node) - distance;
			} else {
				limit = (this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node)) + distance;
			}
			bool done = false;
			// done ends the walk once a neighbor that straddles the limit has been clipped.
			for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = edgeList.Edges(); edgeCursor.Ok && !done; edgeCursor.Next()) {
				Edge edge = edgeCursor.Edge;
				RoutingPatch neighbor = (RoutingPatch)this.nodeSegments.Get(edge.Opposite(segmentNode));
				if (neighbor != null) {
					bool outside;
					if(before) {
						// A neighbor is outside when its whole range lies on the far side of the
						// limit from the node; with before and limit 90, a neighbor ending at 85
						// is outside.
						outside = neighbor.GetEndCoordinate() <= limit;
					} else {
						outside = neighbor.GetStartCoordinate() >= limit;
					}
					// Breaking here also skips the PruneNonIntersectingEdges call for this
					// neighbor.
					if (outside) break;
					bool covered;
					// covered means the neighbor's whole range lies on the node's side of the
					// limit; otherwise it straddles the limit and is clipped in the else branch
					// below.
					if (before) {
						covered = neighbor.GetStartCoordinate() >= limit;
					} else {
						covered = neighbor.GetEndCoordinate() <= limit;
					}
					// Corner coordinates for the split helpers: the X entries run from the
					// neighbor's start X over the node's left and right edge to its end X, and the
					// Y entries hold the neighbor's start Y twice, then its end Y twice.
					double[] xs = new double[4];
					double[] ys = new double[4];
					xs[0] = neighbor.startPoint.X;
					xs[1] = this.layoutGraph.GetX(node);
					xs[2] = this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node);
					xs[3] = neighbor.endPoint.X;
					ys[0] = neighbor.startPoint.Y;
					ys[1] = neighbor.startPoint.Y;
					ys[2] = neighbor.endPoint.Y;
					ys[3] = neighbor.endPoint.Y;
					if (covered) {
						bool crossesStart = false;
						bool crossesEnd = false;
						// crossesStart means the neighbor strictly spans the node's left edge, and
						// crossesEnd below means it strictly spans the right edge; touching an
						// edge exactly sets neither flag.
						if (neighbor.startPoint.X < this.layoutGraph.GetX(node) && neighbor.endPoint.X > this.layoutGraph.GetX(node)) {
							crossesStart = true;
						}
						if (neighbor.endPoint.X > this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node) && neighbor.startPoint.X < this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node)) {
							crossesEnd = true;
						}
						// In less-spacing mode the neighbor is cut in place. With both edges
						// spanned, CreateVerticalSplit gets the corner arrays before the neighbor
						// keeps only the part right of the node; with one edge spanned, the
						// neighbor is cut at that edge. The code passed to ClearSegmentLists names
						// the side whose links are dropped: 8 west, 4 east.
						if (this.lessSpacingEnabled) {
							if (crossesStart && crossesEnd) {
								this.CreateVerticalSplit(neighbor, xs, ys, neighbor.IsVertical());
								this.ClearSegmentLists(neighbor, 8);
								neighbor.startPoint = new YPoint(this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node), neighbor.startPoint.Y);
							} else if (crossesStart) {
								neighbor.endPoint = new YPoint(this.layoutGraph.GetX(node), neighbor.endPoint.Y);
								this.ClearSegmentLists(neighbor, 4);
							} else if (crossesEnd) {
								neighbor.startPoint = new YPoint(this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node), neighbor.startPoint.Y);
								this.ClearSegmentLists(neighbor, 8);
							} else if (this.collapseToNode) {
								neighbor.startPoint = new YPoint(this.layoutGraph.GetX(node), neighbor.startPoint.Y);
								neighbor.endPoint = new YPoint(this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node), neighbor.startPoint.Y);
							} else {
								neighbor.endPoint = new YPoint(neighbor.endPoint.X, neighbor.startPoint.Y);
							}
						} else {
							// Each spanned edge yields a new OrthogonalSegment for the part beyond
							// it. With both edges spanned, only the edges of the matching side
							// move to each piece (8 west for the left piece, 4 east for the
							// right); otherwise RedirectSegmentEdges is used.
							// CreateSegmentNodeCopy then links the piece into the segment graph
							// using its final coordinates.
							if (crossesStart) {
								OrthogonalSegment split = new OrthogonalSegment(neighbor.startPoint.X, neighbor.startPoint.Y, this.layoutGraph.GetX(node), neighbor.endPoint.Y, neighbor.IsVertical());
								if (!crossesEnd) {
									this.RedirectSegmentEdges(neighbor, split);
								} else {
									this.RedirectMatchingSegmentEdges(neighbor, split, 8);
								}
								this.TransferSegmentsToNode(neighbor, split, neighbor.IsVertical(), true);
								this.CreateSegmentNodeCopy(neighbor, split);
							}
							if (crossesEnd) {
								OrthogonalSegment split = new OrthogonalSegment(this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node), neighbor.startPoint.Y, neighbor.endPoint.X, neighbor.endPoint.Y, neighbor.IsVertical());
								if (!crossesStart) {
									this.RedirectSegmentEdges(neighbor, split);
								} else {
									this.RedirectMatchingSegmentEdges(neighbor, split, 4);
								}
								this.TransferSegmentsToNode(neighbor, split, neighbor.IsVertical(), false);
								this.CreateSegmentNodeCopy(neighbor, split);
							}
							// After the pieces are split off, the neighbor itself is reduced to
							// the node's X range or flattened, as in the less-spacing branch.
							if (this.collapseToNode) {
								neighbor.startPoint = new YPoint(this.layoutGraph.GetX(node), neighbor.startPoint.Y);
								neighbor.endPoint = new YPoint(this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node), neighbor.startPoint.Y);
							} else {
								neighbor.endPoint = new YPoint(neighbor.endPoint.X, neighbor.startPoint.Y);
							}
						}
					} else {
						double spanStart = 0.0;
						double spanEnd = 0.0;
						// A neighbor straddling the limit is clipped. In less-spacing mode Y
						// entries 1 and 2 of the corner arrays are moved to the limit; otherwise
						// spanStart and spanEnd give the Y range the split pieces cover. For
						// example, before, limit 90 and a neighbor from Y 80 to 120 give a span of
						// 90 to 120.
						if (this.lessSpacingEnabled) {
							if (before) {
								ys[1] = limit;
								ys[2] = neighbor.endPoint.Y;
							} else {
								ys[1] = neighbor.startPoint.Y;
								ys[2] = limit;
							}
						} else if (before) {
							spanStart = limit;
							spanEnd = neighbor.endPoint.Y;
						} else {
							spanStart = neighbor.startPoint.Y;
							spanEnd = limit;
						}
						bool crossesStart = false;
						bool crossesEnd = false;
						if (neighbor.startPoint.X < this.layoutGraph.GetX(node) && neighbor.endPoint.X > this.layoutGraph.GetX(node)) {
							crossesStart = true;
						}
						if (neighbor.endPoint.X > this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node) && neighbor.startPoint.X < this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node)) {
							crossesEnd = true;
						}
						if (this.lessSpacingEnabled) {
							if (crossesStart && crossesEnd) {
								this.CreateVerticalSplit(neighbor, xs, ys, neighbor.IsVertical());
								this.CreateHorizontalSplit(neighbor, xs, ys, neighbor.IsVertical());
							} else if (crossesStart) {
								this.CreateVerticalSplit(neighbor, xs, ys, neighbor.IsVertical());
							} else if (crossesEnd) {
								this.CreateHorizontalSplit(neighbor, xs, ys, neighbor.IsVertical());
							}
						} else {
							if (crossesStart) {
								OrthogonalSegment split = new OrthogonalSegment(neighbor.startPoint.X, spanStart, this.layoutGraph.GetX(node), spanEnd, neighbor.IsVertical());
								if (!crossesEnd) {
									this.RedirectSegmentEdges(neighbor, split);
								} else {
									this.RedirectMatchingSegmentEdges(neighbor, split, 8);
								}
								this.TransferSegmentsToNode(neighbor, split, neighbor.IsVertical(), true);
								this.CreateSegmentNodeCopy(neighbor, split);
							}
							if (crossesEnd) {
								OrthogonalSegment split = new OrthogonalSegment(this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node), spanStart, neighbor.endPoint.X, spanEnd, neighbor.IsVertical());
								if (!crossesStart) {
									this.RedirectSegmentEdges(neighbor, split);
								} else {
									this.RedirectMatchingSegmentEdges(neighbor, split, 4);
								}
								this.TransferSegmentsToNode(neighbor, split, neighbor.IsVertical(), false);
								this.CreateSegmentNodeCopy(neighbor, split);
							}
						}
						// The neighbor keeps only its part on the far side of the limit: in the
						// example above it becomes Y 80 to 90, while the pieces cover 90 to 120.
						if (this.lessSpacingEnabled) {
							if (before) {
								neighbor.endPoint = new YPoint(neighbor.endPoint.X, limit);
							} else {
								neighbor.startPoint = new YPoint(neighbor.startPoint.X, limit);
							}
						} else if (before) {
							neighbor.endPoint = new YPoint(neighbor.endPoint.X, spanStart);
						} else {
							neighbor.startPoint = new YPoint(neighbor.startPoint.X, spanEnd);
						}
						// Only one straddling neighbor is handled per call; the loop condition
						// then ends the walk.
						done = true;
					}
				}
				// Runs for every visited edge that was not broken out of, including edges whose
				// opposite node has no segment.
				this.PruneNonIntersectingEdges(edge.Opposite(segmentNode));
			}
		} else {
			// Horizontal case: the same steps with the axes swapped. The side of the node's centre
			// decides the limit in X, and the split codes become 1 north and 2 south.
			bool before = segment.GetCenterX() < this.layoutGraph.GetCenter(node).X;
			double limit;
			if(before) {
				limit = this.layoutGraph.GetX(node) - distance;
			} else {
				limit = (this.layoutGraph.GetX(node) + this.layoutGraph.GetWidth(node)) + distance;
			}
			bool done = false;
			
			for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = edgeList.Edges(); edgeCursor.Ok && !done; edgeCursor.Next()) {
				Edge edge = edgeCursor.Edge;
				RoutingPatch neighbor = (RoutingPatch)this.nodeSegments.Get(edge.Opposite(segmentNode));
				if (neighbor != null) {
					bool outside;
					if(before) {
						outside = neighbor.GetEndCoordinate() <= limit;
					} else {
						outside = neighbor.GetStartCoordinate() >= limit;
					}
					if (outside) break;
					bool covered;
					if (before) {
						covered = neighbor.GetStartCoordinate() >= limit;
					} else {
						covered = neighbor.GetEndCoordinate() <= limit;
					}
					// Here the X entries hold the neighbor's start X twice and end X twice, and
					// the Y entries run from the neighbor's start Y over the node's top and bottom
					// edge to its end Y.
					double[] xs = new double[4];
					double[] ys = new double[4];
					xs[0] = neighbor.startPoint.X;
					xs[1] = neighbor.startPoint.X;
					xs[2] = neighbor.endPoint.X;
					xs[3] = neighbor.endPoint.X;
					ys[0] = neighbor.startPoint.Y;
					ys[1] = this.layoutGraph.GetY(node);
					ys[2] = this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node);
					ys[3] = neighbor.endPoint.Y;
					if (covered) {
						bool crossesStart = false;
						bool crossesEnd = false;
						if (neighbor.startPoint.Y < this.layoutGraph.GetY(node) && neighbor.endPoint.Y > this.layoutGraph.GetY(node)) {
							crossesStart = true;
						}
						if (neighbor.endPoint.Y > this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node) && neighbor.startPoint.Y < this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node)) {
							crossesEnd = true;
						}
						if (this.lessSpacingEnabled) {
							if (crossesStart && crossesEnd) {
								this.CreateVerticalSplit(neighbor, xs, ys, neighbor.IsVertical());
								this.ClearSegmentLists(neighbor, 1);
								neighbor.startPoint = new YPoint(neighbor.startPoint.X, this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node));
							} else if (crossesStart) {
								neighbor.endPoint = new YPoint(neighbor.endPoint.X, this.layoutGraph.GetY(node));
								this.ClearSegmentLists(neighbor, 2);
							} else if (crossesEnd) {
								neighbor.startPoint = new YPoint(neighbor.startPoint.X, this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node));
								this.ClearSegmentLists(neighbor, 1);
							} else if (this.collapseToNode) {
								neighbor.startPoint = new YPoint(neighbor.startPoint.X, this.layoutGraph.GetY(node));
								neighbor.endPoint = new YPoint(neighbor.startPoint.X, this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node));
							} else {
								neighbor.endPoint = new YPoint(neighbor.startPoint.X, neighbor.endPoint.Y);
							}
						} else {
							if (crossesStart) {
								OrthogonalSegment split = new OrthogonalSegment(neighbor.startPoint.X, neighbor.startPoint.Y, neighbor.endPoint.X, this.layoutGraph.GetY(node), neighbor.IsVertical());
								if (!crossesEnd) {
									this.RedirectSegmentEdges(neighbor, split);
								} else {
									this.RedirectMatchingSegmentEdges(neighbor, split, 1);
								}
								this.TransferSegmentsToNode(neighbor, split, neighbor.IsVertical(), true);
								this.CreateSegmentNodeCopy(neighbor, split);
							}
							if (crossesEnd) {
								OrthogonalSegment split = new OrthogonalSegment(neighbor.startPoint.X, this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node), neighbor.endPoint.X, neighbor.endPoint.Y, neighbor.IsVertical());
								if (!crossesStart) {
									this.RedirectSegmentEdges(neighbor, split);
								} else {
									this.RedirectMatchingSegmentEdges(neighbor, split, 2);
								}
								this.TransferSegmentsToNode(neighbor, split, neighbor.IsVertical(), false);
								this.CreateSegmentNodeCopy(neighbor, split);
							}
							if (this.collapseToNode) {
								neighbor.startPoint = new YPoint(neighbor.startPoint.X, this.layoutGraph.GetY(node));
								neighbor.endPoint = new YPoint(neighbor.startPoint.X, this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node));
							} else {
								neighbor.endPoint = new YPoint(neighbor.startPoint.X, neighbor.endPoint.Y);
							}
						}
					} else {
						double spanStart = 0.0;
						double spanEnd = 0.0;
						if (this.lessSpacingEnabled) {
							if (before) {
								xs[1] = limit;
								xs[2] = neighbor.endPoint.X;
							} else {
								xs[1] = neighbor.startPoint.X;
								xs[2] = limit;
							}
						} else if (before) {
							spanStart = limit;
							spanEnd = neighbor.endPoint.X;
						} else {
							spanStart = neighbor.startPoint.X;
							spanEnd = limit;
						}
						bool crossesStart = false;
						bool crossesEnd = false;
						if (neighbor.startPoint.Y < this.layoutGraph.GetY(node) && neighbor.endPoint.Y > this.layoutGraph.GetY(node)) {
							crossesStart = true;
						}
						if (neighbor.endPoint.Y > this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node) && neighbor.startPoint.Y < this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node)) {
							crossesEnd = true;
						}
						if (this.lessSpacingEnabled) {
							if (crossesStart && crossesEnd) {
								this.CreateVerticalSplit(neighbor, xs, ys, neighbor.IsVertical());
								this.CreateHorizontalSplit(neighbor, xs, ys, neighbor.IsVertical());
							} else if (crossesStart) {
								this.CreateVerticalSplit(neighbor, xs, ys, neighbor.IsVertical());
							} else if (crossesEnd) {
								this.CreateHorizontalSplit(neighbor, xs, ys, neighbor.IsVertical());
							}
						} else {
							if (crossesStart) {
								// Pieces take the clipped X span and the Y range above or below
								// the node.
								OrthogonalSegment split = new OrthogonalSegment(spanStart, neighbor.startPoint.Y, spanEnd, this.layoutGraph.GetY(node), neighbor.IsVertical());
								if (!crossesEnd) {
									this.RedirectSegmentEdges(neighbor, split);
								} else {
									this.RedirectMatchingSegmentEdges(neighbor, split, 1);
								}
								this.TransferSegmentsToNode(neighbor, split, neighbor.IsVertical(), true);
								this.CreateSegmentNodeCopy(neighbor, split);
							}
							if (crossesEnd) {
								OrthogonalSegment split = new OrthogonalSegment(spanStart, this.layoutGraph.GetY(node) + this.layoutGraph.GetHeight(node), spanEnd, neighbor.endPoint.Y, neighbor.IsVertical());
								if (!crossesStart) {
									this.RedirectSegmentEdges(neighbor, split);
								} else {
									this.RedirectMatchingSegmentEdges(neighbor, split, 2);
								}
								this.TransferSegmentsToNode(neighbor, split, neighbor.IsVertical(), false);
								this.CreateSegmentNodeCopy(neighbor, split);
							}
						}
						if (this.lessSpacingEnabled) {
							if (before) {
								neighbor.endPoint = new YPoint(limit, neighbor.endPoint.Y);
							} else {
								neighbor.startPoint = new YPoint(limit, neighbor.startPoint.Y);
							}
						} else if (before) {
							neighbor.endPoint = new YPoint(spanStart, neighbor.endPoint.Y);
						} else {
							neighbor.startPoint = new YPoint(spanEnd, neighbor.startPoint.Y);
						}
						done = true;
					}
				}
				this.PruneNonIntersectingEdges(edge.Opposite(segmentNode));
			}
		}
	}
	/// <summary>
	/// Removes every entry that is the same object reference as segment.
	/// </summary>
	private void RemoveSegmentFromList(YList list, RoutingPatch segment) {
		for (ICursor cursor = list.Cursor(); cursor.Ok; cursor.Next()) {
			if (cursor.Current == segment) {
				list.RemoveAt(cursor);
			}
		}
	}
	/// <summary>
	/// Each entry of list is a node whose PortSideBuckets come from nodeAdjacencies, and segment is
	/// removed from the bucket named by direction. Codes are 1 north, 2 south, 4 east and 8 west,
	/// with 10, 20, 40 and 80 for the distant variants; 3 and any other code change nothing.
	/// </summary>
	private void RemoveSegmentFromAssignedLists(YList list, RoutingPatch segment, sbyte direction) {
		for (ICursor cursor = list.Cursor(); cursor.Ok; cursor.Next()) {
			PortSideBuckets buckets = (PortSideBuckets)this.nodeAdjacencies.Get((Node)cursor.Current);
			switch (direction) {
				case 1:
				this.RemoveSegmentFromList(buckets.north, segment);
				break;
				case 2:
				this.RemoveSegmentFromList(buckets.south, segment);
				break;
				case 10:
				this.RemoveSegmentFromList(buckets.northDistant, segment);
				break;
				case 8:
				this.RemoveSegmentFromList(buckets.west, segment);
				break;
				case 4:
				this.RemoveSegmentFromList(buckets.east, segment);
				break;
				case 3:
				break;
				case 80:
				this.RemoveSegmentFromList(buckets.westDistant, segment);
				break;
				case 40:
				this.RemoveSegmentFromList(buckets.eastDistant, segment);
				break;
				case 20:
				this.RemoveSegmentFromList(buckets.southDistant, segment);
				break;
			}
		}
	}
	/// <summary>
	/// Drops a segment's links on one side. Every node in that side's lists loses its
	/// back-reference in the opposite list, pairing north with south, east with west and distant
	/// with distant; then the segment's own lists are emptied. A segment without buckets in
	/// edgeFlags is left as is.
	/// </summary>
	private void ClearSegmentLists(RoutingPatch segment, sbyte direction) {
		PortSideBuckets buckets = (PortSideBuckets)this.edgeFlags.Get(segment);
		if (buckets == null) {
			return;
		}
		// For example, code 8 clears west and westDistant after removing the segment from each
		// listed node's east and eastDistant lists, codes 4 and 40.
		switch (direction) {
			case 1:
			this.RemoveSegmentFromAssignedLists(buckets.north, segment, 2);
			buckets.north.Clear();
			this.RemoveSegmentFromAssignedLists(buckets.northDistant, segment, 20);
			buckets.northDistant.Clear();
			break;
			case 2:
			this.RemoveSegmentFromAssignedLists(buckets.south, segment, 1);
			buckets.south.Clear();
			this.RemoveSegmentFromAssignedLists(buckets.southDistant, segment, 10);
			buckets.southDistant.Clear();
			break;
			case 4:
			this.RemoveSegmentFromAssignedLists(buckets.east, segment, 8);
			buckets.east.Clear();
			this.RemoveSegmentFromAssignedLists(buckets.eastDistant, segment, 80);
			buckets.eastDistant.Clear();
			break;
			case 8:
			this.RemoveSegmentFromAssignedLists(buckets.west, segment, 4);
			buckets.west.Clear();
			this.RemoveSegmentFromAssignedLists(buckets.westDistant, segment, 40);
			buckets.westDistant.Clear();
			break;
			case 3:
			break;
		}
	}
	/// <summary>
	/// Registers copy in both segment/node maps under a fresh working-graph node. It then links
	/// copy to those neighbors of original whose range overlaps the copy's cross range, carrying
	/// over each edge's edgeData.
	/// </summary>
	private void CreateSegmentNodeCopy(RoutingPatch original, RoutingPatch copy) {
		double[] range = new double[2];
		double crossStart = copy.GetCrossStartCoordinate();
		double crossEnd = copy.GetCrossEndCoordinate();
		Node originalNode = (Node)this.segmentNodeMap.Get(original);
		Node copyNode = this.workingGraph.CreateNode();
		this.nodeSegments.Set(copyNode, copy);
		this.segmentNodeMap.SetValue(copy, copyNode);
		for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = originalNode.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
			Edge edge = edgeCursor.Edge;
			Node neighborNode = edge.Opposite(originalNode);
			RoutingPatch neighbor = (RoutingPatch)this.nodeSegments.Get(neighborNode);
			if (neighbor != null) {
				// Neighbors are measured along the original's axis: Y for a vertical original, X
				// for a horizontal one.
				if (original.IsVertical()) {
					range[0] = neighbor.startPoint.Y;
					range[1] = neighbor.endPoint.Y;
				} else {
					range[0] = neighbor.startPoint.X;
					range[1] = neighbor.endPoint.X;
				}
				// Overlap must be strict: a neighbor range of 20 to 30 against a copy spanning 10
				// to 20 fails because 20 >= 20, so segments that only touch are not linked.
				if (!(range[0] >= crossEnd) && !(range[1] <= crossStart)) {
					Edge newEdge = this.workingGraph.CreateEdge(copyNode, neighborNode);
					this.edgeData.Set(newEdge, this.edgeData.Get(edge));
				}
			}
		}
	}
	/// <summary>
	/// Builds the sweepline used for routing, timed by leftPortTable, and sets its halos from the
	/// lane count and spacing.
	/// </summary>
	private OrthogonalSweepline CreateRouter() {
		this.leftPortTable = new ElapsedTimer();
		OrthogonalSweepline result;
		// When all edges are routed, the sweepline gets an empty edge list. Otherwise entry 0 of
		// the split becomes the edges to route, and entry 1 is passed to the sweepline unless
		// unselected edges are ignored.
		if (this.edgeMode == (sbyte) zaldaNia.Layout.Router.Scope.RouteAllEdges) {
			result = new OrthogonalSweepline(this.layoutGraph, new EdgeList());
		} else {
			EdgeList[] splitEdges = this.SplitEdgesByDirection();
			this.candidateEdges = splitEdges[0];
			EdgeList otherEdges = splitEdges[1];
			if (!this.ignoreUnselectedEdges) {
				result = new OrthogonalSweepline(this.layoutGraph, otherEdges);
			} else {
				result = new OrthogonalSweepline(this.layoutGraph, new EdgeList());
			}
		}
		this.leftPortTable.Stop();
		int laneCount;
		// Without a custom count, 5 lanes are used.
		if (this.hasCustomLaneCount) {
			laneCount = this.customLaneCount;
		} else {
			laneCount = 5;
		}
		double halo;
		// FixedHalo is the lane count times the base spacing on a grid, else twice the lane count
		// times the base distance; for example, 5 lanes and distance 3 give 30. Segment spacing is
		// added when nodes may not overlap.
		if (this.isGridRouting) {
			halo = (double) (laneCount * this.baseSpacing);
		} else {
			halo = (double) (laneCount * 2) * this.baseDistance;
		}
		if (!this.AllowNodeOverlap) {
			halo += this.SegmentSpacing;
		}
		result.FixedHalo = halo;
		// The plain halo is 0.5 on a grid and the base distance otherwise.
		result.Halo = this.isGridRouting ? 0.5 : this.baseDistance;
		result.TrackBends = true;
		result.Mode = 8;
		return result;
	}
	/// <summary>
	/// Stores each edge's source and target candidate collections in its route info. If a node
	/// candidate-set provider exists, unrestricted edge ends at the nodes it maps then get that
	/// node's full port set.
	/// </summary>
	private void CollectPortCandidates() {
		zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.layoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok) {
			Edge edge = edgeCursor.Edge;
			EdgeRouteInfo info = (EdgeRouteInfo)this.edgeInfoMap.Get(edge);
			ICollection sourceCandidates = PortCandidateHelper.GetPortCandidateList(this.layoutGraph, edge, true);
			sourceCandidates = PortCandidateHelper.AddPortConstraintCandidate(this.layoutGraph, edge, sourceCandidates, true);
			ICollection targetCandidates = PortCandidateHelper.GetPortCandidateList(this.layoutGraph, edge, false);
			targetCandidates = PortCandidateHelper.AddPortConstraintCandidate(this.layoutGraph, edge, targetCandidates, false);
			// Self-loops get non-null lists so ResolveSelfLoopPorts can work on both ends; other
			// edges may keep null candidate collections.
			if (edge.SelfLoop) {
				if (sourceCandidates == null) {
					sourceCandidates = new ObjectArrayList(1);
				}
				if (targetCandidates == null) {
					targetCandidates = new ObjectArrayList(1);
				}
				PortCandidateHelper.ResolveSelfLoopPorts(this.layoutGraph, edge, sourceCandidates, targetCandidates);
			}
			info.SetObjects(true, sourceCandidates);
			info.SetObjects(false, targetCandidates);
			edgeCursor.Next();
		}
		zaldaNia.Algorithms.IDataProvider dataProvider = this.layoutGraph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
		if (dataProvider != null) {
			zaldaNia.Algorithms.INodeCursor nodeCursor = this.layoutGraph.GetNodeCursor();
			while (nodeCursor.Ok) {
				Node node = nodeCursor.Node;
				if (dataProvider.Get(node) != null) {
					OrthogonalEdgeRouter.NodePortCandidates candidates = this.GetOrCreateNodePortCandidates(node);
					zaldaNia.Algorithms.IEdgeCursor edgeCursor2 = node.GetEdgeCursor();
					while (edgeCursor2.Ok) {
						Edge nodeEdge = edgeCursor2.Edge;
						EdgeRouteInfo nodeEdgeInfo = (EdgeRouteInfo)this.edgeInfoMap.Get(nodeEdge);
						// For a self-loop Source equals node, so only its source end is examined
						// here.
						bool isSource = nodeEdge.Source.Equals(node);
						// Ends whose candidates are fixed or direction-limited keep them; only
						// unrestricted, empty or null ends take the node's ports and the side
						// flag.
						if (!OrthogonalEdgeRouter.HasRestrictedPorts(nodeEdgeInfo.GetObjects(isSource))) {
							nodeEdgeInfo.SetObjects(isSource, candidates.AllPorts());
							nodeEdgeInfo.SetSideFlag(true, isSource);
						}
						edgeCursor2.Next();
					}
				}
				nodeCursor.Next();
			}
		}
	}
	/// <summary>
	/// Null or empty collections count as unrestricted. A candidate that is fixed or lacks one of
	/// the four directions makes the result true.
	/// </summary>
	private static bool HasRestrictedPorts(ICollection candidates) {
		if (candidates != null && !CollectionExtensions.IsEmptyCollection<object>(candidates)) {
			for (IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates); iterator.IsEnabled(); ) {
				PortCandidate current = (PortCandidate)iterator.GetValue();
				if (current.Fixed || !current.IsInDirection(PortDirections.North) || !current.IsInDirection(PortDirections.South) || !current.IsInDirection(PortDirections.East) || !current.IsInDirection(PortDirections.West)) {
					return true;
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// CollectPortCandidates must run first, because both loops below read the candidates it
	/// stores. Fixed ports are bound to segments only for the edges being routed, while single-port
	/// marking covers every edge that the affected-edges provider does not flag.
	/// </summary>
	private void SplitEdgesByPorts() {
		this.CollectPortCandidates();
		zaldaNia.Algorithms.IDataProvider dataProvider = this.layoutGraph.GetDataProvider(AffectedEdgesKey());
		for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.candidateEdges.Edges(); edgeCursor.Ok; edgeCursor.Next()) {
			Edge edge = edgeCursor.Edge;
			this.CreateFixedPortSegments(edge, true);
			this.CreateFixedPortSegments(edge, false);
		}
		for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.layoutGraph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next()) {
			Edge edge = edgeCursor.Edge;
			if (!dataProvider.GetBool(edge)) {
				this.MarkFixedSinglePort(edge, true);
				this.MarkFixedSinglePort(edge, false);
			}
		}
	}
	/// <summary>
	/// Binds the fixed candidates of one edge end to the segment next to the node on each side a
	/// candidate allows, recording the port coordinate on that segment.
	/// </summary>
	private void CreateFixedPortSegments(Edge edge, bool isSource) {
		EdgeRouteInfo info = (EdgeRouteInfo)this.edgeInfoMap.Get(edge);
		Node node = isSource ? edge.Source : edge.Target;
		ICollection candidates = info.GetObjects(isSource);
		YList bindings = new YList();
		// Ends without candidates get no bindings and are not added to sortedEdges.
		if (candidates == null || CollectionExtensions.IsEmptyCollection<object>(candidates)) {
			return;
		}
		bool allFixed = true;
		for (IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates); iterator.IsEnabled(); ) {
			PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
			if (portCandidate.Fixed) {
				if (portCandidate.IsInDirection(PortDirections.North)) {
					// The port coordinate is the node centre plus the candidate offset; for
					// example, centre X 100 with XOffset -20 gives 80. The side code given to
					// AddEdgeCoordinate is the opposite of the one used for the lookup: 1 with 2,
					// 2 with 1, 4 with 8 and 8 with 4.
					double coordinate = this.layoutGraph.GetCenterX(node) + portCandidate.XOffset;
					RoutingPatch segment = this.FindSegmentAt(node, coordinate, 1);
					if (segment != null) {
						((OrthogonalSegment)segment).AddEdgeCoordinate(edge, coordinate, 2, isSource);
						bindings.Add(new EdgeRouteInfo.PortBinding(segment, portCandidate));
					}
				}
				if (portCandidate.IsInDirection(PortDirections.South)) {
					double coordinate = this.layoutGraph.GetCenterX(node) + portCandidate.XOffset;
					RoutingPatch segment = this.FindSegmentAt(node, coordinate, 2);
					if (segment != null) {
						((OrthogonalSegment)segment).AddEdgeCoordinate(edge, coordinate, 1, isSource);
						bindings.Add(new EdgeRouteInfo.PortBinding(segment, portCandidate));
					}
				}
				if (portCandidate.IsInDirection(PortDirections.East)) {
					double coordinate = this.layoutGraph.GetCenterY(node) + portCandidate.YOffset;
					RoutingPatch segment = this.FindSegmentAt(node, coordinate, 4);
					if (segment != null) {
						((OrthogonalSegment)segment).AddEdgeCoordinate(edge, coordinate, 8, isSource);
						bindings.Add(new EdgeRouteInfo.PortBinding(segment, portCandidate));
					}
				}
				if (portCandidate.IsInDirection(PortDirections.West)) {
					double coordinate = this.layoutGraph.GetCenterY(node) + portCandidate.YOffset;
					RoutingPatch segment = this.FindSegmentAt(node, coordinate, 8);
					if (segment != null) {
						((OrthogonalSegment)segment).AddEdgeCoordinate(edge, coordinate, 4, isSource);
						bindings.Add(new EdgeRouteInfo.PortBinding(segment, portCandidate));
					}
				}
			} else {
				allFixed = false;
			}
		}
		// If all candidates are fixed but none found a segment, the edge goes into sortedEdges and
		// no points are stored. With a free candidate and no binding, nothing is recorded.
		if (allFixed && bindings.IsEmpty()) {
			this.sortedEdges.Add(edge);
			return;
		}
		if (!bindings.IsEmpty()) {
			info.SetPoints(isSource, bindings);
		}
	}
	/// <summary>
	/// Flags an edge end whose only candidate is fixed.
	/// </summary>
	private void MarkFixedSinglePort(Edge edge, bool isSource) {
		EdgeRouteInfo info = (EdgeRouteInfo)this.edgeInfoMap.Get(edge);
		ICollection candidates = info.GetObjects(isSource);
		if (candidates != null && candidates.Count == 1 && ((PortCandidate)CollectionExtensions.AsIterator<object>(candidates).GetValue()).Fixed) {
			info.SetSecondaryFlag(isSource, true);
		}
	}
	/// <summary>
	/// Resets the counters and timers, binds ports, then routes the candidate edges one by one in
	/// the order SortedEdgeListFactory gives, checking for abort before each edge.
	/// </summary>
	private void RouteEdges() {
		this.routedEdgeCount = 0;
		this.badEdgeCount = 0;
		this.dijkstraRunCount = 0;
		this.bottomPortTable = new ElapsedTimer(false);
		this.allEdgesTimer = new ElapsedTimer();
		// Runs before the edges are sorted and routed, so port candidates and bindings are in
		// place when each edge is routed.
		this.SplitEdgesByPorts();
		SortedEdgeListFactory factory = new SortedEdgeListFactory(this.layoutGraph, this.candidateEdges, this);
		for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = factory.GetSortedEdges().Edges(); edgeCursor.Ok; edgeCursor.Next()) {
			this.abortHandler.Check();
			Edge edge = edgeCursor.Edge;
			this.RouteEdge(edge);
		}
		this.allEdgesTimer.Stop();
	}
}
