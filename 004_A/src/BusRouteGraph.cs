/*
 * Turns a set of orthogonal bus segments into a graph of bus nodes, and uses that graph to route a
 * group of edges onto a shared bus. BuildBusGraph splits the segments where they cross each other
 * and where they cross group-node borders. It creates one bus-graph node per distinct endpoint and
 * places a one-unit-thick virtual layout node over each bus edge. AssignBusNodes then splits those
 * bus edges wherever routed edges leave the virtual nodes, and FindBusPath finds the shortest bus
 * path between an edge's two attachment nodes. CollectBusPaths prunes unused branches, stores the
 * computed bus points on the descriptor and returns the remaining pieces as walks. The bus graph,
 * its coordinate maps and the edge-to-bus-node map are shared across these steps, so the calls
 * depend on that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router.Polyline;

internal class BusRouteGraph {
	// Fields

	internal const double UnitLength = 1.0;
	private BusDescriptor busDescriptor;
	private EdgeList edges;
	/// <summary>
	/// Distinct endpoints of the constructor's edges, in the order they are first met.
	/// </summary>
	private NodeList nodes;
	/// <summary>
	/// This map and the next one hold, per edge, the edge it is mapped to on its source side or its
	/// target side. FindBusPath reads both to find where the edge meets the bus.
	/// </summary>
	private IEdgeMap sourceMappedEdges;
	private IEdgeMap targetMappedEdges;
	/// <summary>
	/// Built by BuildBusGraph. Dispose dereferences it, so Dispose needs BuildBusGraph to have run
	/// first.
	/// </summary>
	private Graph busGraph;
	/// <summary>
	/// Coordinates of each bus-graph node, written through SetCoordinates. They feed edge lengths,
	/// the ordering along a segment and the computed bus points.
	/// </summary>
	private INodeMap xCoordinates;
	private INodeMap yCoordinates;
	/// <summary>
	/// One BusEdgeInfo per distinct bus edge. It holds the split segment, its virtual layout node
	/// and the segment that piece was cut from.
	/// </summary>
	private ObjectArrayList busSegments;
	private int routingLevel;
	/// <summary>
	/// Filled by AssignBusNodes. Maps each marked edge leaving a virtual bus node to the bus-graph
	/// node where it attaches.
	/// </summary>
	private IEdgeMap edgeToBusNode;
	/// <summary>
	/// Euclidean length per bus-graph edge index. It is computed on the first FindBusPath call and
	/// reused after that.
	/// </summary>
	private double[] edgeLengths;

	// Constructors

	internal BusRouteGraph(EdgeList edgeList, BusDescriptor descriptor) {
		busDescriptor = descriptor;
		edges = edgeList;
		sourceMappedEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
		targetMappedEdges = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
		routingLevel = 1;
		// A node that appears in several edges, or at both ends of one, is added once, because
		// TryAdd succeeds only for a node not yet in the set.
		HashSet set = new HashSet();
		nodes = new NodeList();
		IEdgeCursor ic = edges.Edges();
		while (ic.Ok) {
			Edge edge = ic.Edge;
			if (set.TryAdd(edge.Source)) {
				nodes.Add(edge.Source);
			}
			if (set.TryAdd(edge.Target)) {
				nodes.Add(edge.Target);
			}
			ic.Next();
		}
	}

	// Methods

	internal virtual int GetRoutingLevel() {
		return routingLevel;
	}
	internal virtual void SetRoutingLevel(int level) {
		routingLevel = level;
	}
	internal virtual BusDescriptor GetBusDescriptor() {
		return busDescriptor;
	}
	internal virtual YPointPath GetBusPoints() {
		return busDescriptor.BusPoints;
	}
	internal virtual EdgeList GetEdgeList() {
		return edges;
	}
	internal virtual NodeList GetNodeList() {
		return nodes;
	}
	internal virtual void SetMappedEdge(Edge edge, Edge mappedEdge, bool source) {
		if (source) {
			sourceMappedEdges.Set(edge, mappedEdge);
		} else {
			targetMappedEdges.Set(edge, mappedEdge);
		}
	}
	internal virtual Edge GetMappedEdge(Edge edge, bool source) {
		return source ? (Edge)sourceMappedEdges.Get(edge) : (Edge)targetMappedEdges.Get(edge);
	}
	/// <summary>
	/// Calls DisposeNodeMap on busGraph, so BuildBusGraph must have been called before this.
	/// </summary>
	internal virtual void Dispose() {
		sourceMappedEdges = null;
		targetMappedEdges = null;
		busGraph.DisposeNodeMap(xCoordinates);
		busGraph.DisposeNodeMap(yCoordinates);
		busGraph = null;
		edgeToBusNode = null;
		edgeLengths = null;
	}
	/// <summary>
	/// The hashMap records, for each piece cut from a segment, the segment it came from. Both split
	/// steps share this map, so a piece that is cut twice still maps back to the first-generation
	/// segment.
	/// </summary>
	internal virtual void BuildBusGraph(LayoutGraph layoutGraph, YList segments, PolylineRoutingContext context) {
		HashMap hashMap = new HashMap();
		segments = SplitAtIntersections(segments, hashMap);
		segments = SplitAtGroupBorders(layoutGraph, segments, hashMap);
		busGraph = new Graph();
		xCoordinates = busGraph.CreateNodeMap();
		yCoordinates = busGraph.CreateNodeMap();
		busSegments = new ObjectArrayList();
		// Maps each endpoint to its bus node, so segments meeting at the same point are joined
		// through one node.
		HashMap hashMap2 = new HashMap();
		IToggleable interface2 = segments.GetForwardIterator();
		while (interface2.IsEnabled()) {
			LineSegment segment = (LineSegment)interface2.GetValue();
			YPoint point = segment.FirstEndPoint;
			Node node;
			if (!hashMap2.ContainsKey(point)) {
				node = busGraph.CreateNode();
				hashMap2[point] = node;
				SetCoordinates(node, point.X, point.Y);
			} else {
				node = (Node)hashMap2[point];
			}
			YPoint point2 = segment.SecondEndPoint;
			Node node2;
			if (!hashMap2.ContainsKey(point2)) {
				node2 = busGraph.CreateNode();
				hashMap2[point2] = node2;
				SetCoordinates(node2, point2.X, point2.Y);
			} else {
				node2 = (Node)hashMap2[point2];
			}
			// When node already has an edge to node2, a repeated segment adds no edge, no virtual
			// node and no BusEdgeInfo.
			if (node.GetEdge(node2) == null) {
				Edge edge = busGraph.CreateEdge(node, node2);
				// The virtual node is created at the origin and gets its real size and center
				// below, from a box of thickness 1 around the segment. For example, segment
				// (2,5)-(10,5) gives a box at x 2, y 4.5 with width 8 and height 1, centered at
				// (6,5).
				Node node3 = context.CreateVirtualNode(zaldaNia.Algorithms.Geometry.YPoint.Origin);
				LineSegment segment6 = GetOriginalSegment(segment, hashMap);
				BusEdgeInfo item = new BusEdgeInfo(edge, segment, node3, segment6);
				busSegments.Add(item);
				YRectangle rectangle = CreateSegmentBox(segment.FirstEndPoint, segment.SecondEndPoint, 1.0);
				YPoint point3 = new YPoint(rectangle.X + (rectangle.Width * 0.5), rectangle.Y + (rectangle.Height * 0.5));
				layoutGraph.SetSize(node3, rectangle.Width, rectangle.Height);
				layoutGraph.SetCenter(node3, point3);
			}
		}
		// Disconnected pieces stop the build with an exception. FindBusPath relies on a path
		// existing between any two bus nodes.
		if (!GraphConnectivity.IsConnected(busGraph)) {
			throw new InvalidOperationException("Bus graph is not connected!");
		}
	}
	internal virtual bool HasBusPoints() {
		return ((GetBusPoints() != null) && (GetBusPoints().Length() > 0));
	}
	private void SetCoordinates(Node node, double x, double y) {
		xCoordinates.SetDouble(node, x);
		yCoordinates.SetDouble(node, y);
	}
	private double GetX(Node node) {
		return xCoordinates.GetDouble(node);
	}
	private double GetY(Node node) {
		return yCoordinates.GetDouble(node);
	}
	private YList SplitAtIntersections(YList segments, HashMap originalSegments) {
		// Zero or one segment cannot intersect anything, so the list is returned unchanged.
		if (segments.Count < 2) {
			return segments;
		}
		// With given bus points, overlapping collinear pieces are merged first, horizontal lines
		// and then vertical ones, before intersections are searched.
		if (HasBusPoints()) {
			segments = MergeOverlappingSegments(segments, true);
			segments = MergeOverlappingSegments(segments, false);
		}
		HashMap hashMap = new HashMap();
		IntersectionCollector intersectionHandler = new IntersectionCollector(hashMap);
		zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.Intersect(segments, intersectionHandler);
		// With no crossings and no given bus points, only the longest segment is kept. Pop takes
		// the first segment out of the input list, and the rest are scanned. For lengths 3, 7 and
		// 5, the 7 segment remains; on a tie the earlier one stays, because the test is strict.
		if (!intersectionHandler.HasIntersections() && !HasBusPoints()) {
			YList list = new YList();
			list.Add(segments.Pop());
			double num = ((LineSegment)list.First).Length();
			IToggleable interface2 = segments.GetForwardIterator();
			while (interface2.IsEnabled()) {
				LineSegment segment = (LineSegment)interface2.GetValue();
				if (segment.Length() > num) {
					list.Pop();
					list.Add(segment);
					num = segment.Length();
				}
			}
			return list;
		}
		// Each segment with hit points is cut at them. The hits are sorted along the segment's own
		// direction, its endpoints are added at both ends, and each consecutive pair becomes a
		// piece mapped to its original. For example, (0,0)-(10,0) hit at x 6 and x 3 gives pieces
		// 0-3, 3-6 and 6-10. Pieces go to the front of the result, and unhit segments go to the
		// back.
		if (intersectionHandler.HasIntersections()) {
			YList list2 = new YList();
			IToggleable interface3 = segments.GetForwardIterator();
			while (interface3.IsEnabled()) {
				LineSegment segment2 = (LineSegment)interface3.GetValue();
				YList list3 = (YList)hashMap[segment2];
				if (list3 != null) {
					ListUtilities.SortWithComparer(list3, new SegmentDirectionComparer(segment2));
					list3.AddFirst(segment2.FirstEndPoint);
					list3.Add(segment2.SecondEndPoint);
					YPoint point = null;
					IToggleable interface4 = list3.GetForwardIterator();
					while (interface4.IsEnabled()) {
						YPoint point2 = (YPoint)interface4.GetValue();
						if (point != null) {
							LineSegment segment3 = new LineSegment(point, point2);
							originalSegments[segment3] = GetOriginalSegment(segment2, originalSegments);
							list2.AddFirst(segment3);
						}
						point = point2;
					}
				} else {
					list2.Add(segment2);
				}
			}
			return list2;
		}
		// Reached only when bus points are given but nothing crosses; the merged list is returned
		// as is.
		return segments;
	}
	/// <summary>
	/// Merges overlapping segments that lie on the same horizontal line (or on the same vertical
	/// line when horizontal is false). Segments of the other orientation are left untouched.
	/// </summary>
	private YList MergeOverlappingSegments(YList segments, bool horizontal) {
		ObjectArrayList arraylist = new ObjectArrayList();
		IToggleable interface2 = segments.GetForwardIterator();
		while (interface2.IsEnabled()) {
			LineSegment segment = (LineSegment)interface2.GetValue();
			YPoint firstEndPoint = segment.FirstEndPoint;
			YPoint secondEndPoint = segment.SecondEndPoint;
			if (horizontal) {
				if (segment.IsHorizontal) {
					arraylist.Add(new OrthogonalInterval(firstEndPoint.X, secondEndPoint.X, firstEndPoint.Y, false));
				}
			} else if (segment.IsVertical) {
				arraylist.Add(new OrthogonalInterval(firstEndPoint.Y, secondEndPoint.Y, firstEndPoint.X, true));
			}
		}
		if (arraylist.IsEmpty()) {
			return segments;
		}
		// Intervals are grouped by their shared coordinate. A location enters arraylist2 when its
		// second interval arrives, so only lines holding two or more segments are rebuilt.
		ObjectArrayList arraylist2 = new ObjectArrayList();
		HashMap hashMap = new HashMap();
		IToggleable interface3 = arraylist.GetIterator();
		while (interface3.IsEnabled()) {
			OrthogonalInterval interval = (OrthogonalInterval)interface3.GetValue();
			Nullable<double> double2 = (Nullable<double>)interval.Location;
			if (!hashMap.ContainsKey(double2)) {
				hashMap[double2] = new ObjectArrayList();
			}
			ObjectArrayList arraylist3 = (ObjectArrayList)hashMap[double2];
			if (arraylist3.Count == 1) {
				arraylist2.Add(double2);
			}
			arraylist3.Add(interval);
		}
		if (arraylist2.IsEmpty()) {
			return segments;
		}
		YList list = new YList();
		IToggleable interface4 = arraylist2.GetIterator();
		while (interface4.IsEnabled()) {
			Nullable<double> key = (Nullable<double>)interface4.GetValue();
			ObjectArrayList arraylist4 = (ObjectArrayList)hashMap[key];
			// Sweep in order of lower end, keeping a running union. For y 5 with [0,4], [3,8] and
			// [10,12]: [3,8] intersects [0,4], so the union becomes [0,8]. [10,12] does not
			// intersect, so [0,8] is emitted, and since [10,12] is last it is emitted as well.
			ListUtilities.SortWithComparer(arraylist4, new IntervalMinComparer());
			Interval union = ((OrthogonalInterval)arraylist4[0]).Range;
			for (int i = 1; i < arraylist4.Count; i++) {
				OrthogonalInterval interval3 = (OrthogonalInterval)arraylist4[i];
				if (interval3.Range.Intersects(union, 0.0)) {
					union = Interval.CalculateUnion(interval3.Range, union);
					if (i == (arraylist4.Count - 1)) {
						if (horizontal) {
							list.Add(new LineSegment(new YPoint(union.Min, interval3.Location), new YPoint(union.Max, interval3.Location)));
						} else {
							list.Add(new LineSegment(new YPoint(interval3.Location, union.Min), new YPoint(interval3.Location, union.Max)));
						}
					}
					continue;
				}
				if (horizontal) {
					list.Add(new LineSegment(new YPoint(union.Min, interval3.Location), new YPoint(union.Max, interval3.Location)));
				} else {
					list.Add(new LineSegment(new YPoint(interval3.Location, union.Min), new YPoint(interval3.Location, union.Max)));
				}
				union = interval3.Range;
				if (i == (arraylist4.Count - 1)) {
					if (horizontal) {
						list.Add(new LineSegment(new YPoint(union.Min, interval3.Location), new YPoint(union.Max, interval3.Location)));
					} else {
						list.Add(new LineSegment(new YPoint(interval3.Location, union.Min), new YPoint(interval3.Location, union.Max)));
					}
				}
			}
		}
		// Each original segment on a rebuilt line gets Toggle on its iterator. The merged segments
		// are then spliced into the list.
		IToggleable interface5 = segments.GetForwardIterator();
		while (interface5.IsEnabled()) {
			LineSegment segment2 = (LineSegment)interface5.GetValue();
			Nullable<double> nullable2 = new Nullable<double>();
			if (horizontal && segment2.IsHorizontal) {
				nullable2 = new Nullable<double>(segment2.FirstEndPoint.Y);
			} else if (!horizontal && segment2.IsVertical) {
				nullable2 = new Nullable<double>(segment2.FirstEndPoint.X);
			}
			if (nullable2 != null) {
				IList<object> list2 = (IList<object>)hashMap[nullable2];
				if ((list2 != null) && (list2.Count > 1)) {
					interface5.Toggle();
				}
			}
		}
		segments.Splice(list);
		return segments;
	}
	/// <summary>
	/// A segment horizontal within 1e-6 gives a box that starts at its left end, spans its x range
	/// and is thickness tall, centered on its y. Vertical segments are handled the same way with
	/// the axes swapped, and any other slope throws.
	/// </summary>
	private static YRectangle CreateSegmentBox(YPoint start, YPoint end, double thickness) {
		YRectangle rectangle;
		if (Math.Abs((double)(end.Y - start.Y)) < 1E-06) {
			YPoint point = (end.X < start.X) ? end : start;
			YPoint point2 = (point == end) ? start : end;
			rectangle = new YRectangle(point.X, point.Y - (thickness * 0.5), point2.X - point.X, thickness);
		} else {
			if (Math.Abs((double)(end.X - start.X)) >= 1E-06) {
				throw new InvalidOperationException("Non-orthogonal bus segment");
			}
			YPoint point3 = (end.Y < start.Y) ? end : start;
			YPoint point4 = (point3 == end) ? start : end;
			rectangle = new YRectangle(point3.X - (thickness * 0.5), point3.Y, thickness, point4.Y - point3.Y);
		}
		return rectangle;
	}
	internal virtual IList<object> GetBusSegments() {
		return busSegments;
	}
	/// <summary>
	/// Needs SetMappedEdge for both sides of edge and a prior AssignBusNodes. When both sides
	/// attach to the same bus node, the path is that single node.
	/// </summary>
	internal virtual NodeList FindBusPath(Edge edge, EdgeList pathEdges, INodeMap nodeToEdge) {
		Node node = (Node)edgeToBusNode.Get(GetMappedEdge(edge, true));
		Node node2 = (Node)edgeToBusNode.Get(GetMappedEdge(edge, false));
		if (node == node2) {
			nodeToEdge.Set(node, edge);
			return new NodeList(node);
		}
		// Runs a shortest-path search over bus edges weighted by Euclidean length, treating the
		// graph as undirected (false). dpredPArray holds, per node index, the edge by which that
		// node was reached.
		Edge[] dpredPArray = new Edge[busGraph.NodeCount];
		ShortestPaths.SingleSourceSingleSink(busGraph, node, node2, false, GetEdgeLengths(), dpredPArray);
		NodeList list = new NodeList();
		// The path is walked back from the sink through predecessor edges and built front-first,
		// so the result runs from the source-side bus node to the target-side one. Every node on
		// it is tagged with edge in nodeToEdge, and every path edge is added to pathEdges when
		// that list is given.
		Node node3 = dpredPArray[node2.Index].Opposite(node2);
		if (pathEdges != null) {
			pathEdges.Add(dpredPArray[node2.Index]);
		}
		nodeToEdge.Set(node2, edge);
		list.Add(node2);
		while (node3 != node) {
			list.AddFirst(node3);
			nodeToEdge.Set(node3, edge);
			Edge predecessor = dpredPArray[node3.Index];
			node3 = predecessor.Opposite(node3);
			if (pathEdges != null) {
				pathEdges.Add(predecessor);
			}
		}
		list.AddFirst(node);
		nodeToEdge.Set(node, edge);
		return list;
	}
	private double[] GetEdgeLengths() {
		if (edgeLengths == null) {
			edgeLengths = new double[busGraph.EdgeCount];
			IEdgeCursor cursor = busGraph.GetEdgeCursor();
			while (cursor.Ok) {
				Edge edge = cursor.Edge;
				YPoint point = new YPoint(GetX(edge.Source), GetY(edge.Source));
				YPoint point2 = new YPoint(GetX(edge.Target), GetY(edge.Target));
				// Straight distance between the stored end coordinates; for example, (0,0) to
				// (3,4) gives 5.
				edgeLengths[edge.Index] = point.DistanceTo(point2);
				cursor.Next();
			}
		}
		return edgeLengths;
	}
	internal virtual YList GetNodePoints(NodeList nodeList) {
		YList list = new YList();
		INodeCursor cursor = nodeList.Nodes();
		while (cursor.Ok) {
			list.Add(new YPoint(GetX(cursor.Node), GetY(cursor.Node)));
			cursor.Next();
		}
		return list;
	}
	/// <summary>
	/// Removes from the layout graph the virtual node of each BusEdgeInfo created by BuildBusGraph.
	/// </summary>
	internal virtual void RemoveBusNodes(LayoutGraph layoutGraph) {
		IToggleable interface2 = CollectionExtensions.AsIterator<object>(GetBusSegments());
		while (interface2.IsEnabled()) {
			BusEdgeInfo item = (BusEdgeInfo)interface2.GetValue();
			layoutGraph.RemoveNode(item.GetBusNode());
		}
	}
	/// <summary>
	/// For each bus segment, attaches every marked edge leaving its virtual node to a bus-graph
	/// node. It splits the bus edge at each new attachment coordinate and records the result in
	/// edgeToBusNode.
	/// </summary>
	internal virtual void AssignBusNodes(LayoutGraph layoutGraph, PolylineRoutingContext context) {
		edgeToBusNode = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
		IToggleable interface2 = CollectionExtensions.AsIterator<object>(GetBusSegments());
		while (interface2.IsEnabled()) {
			BusEdgeInfo item = (BusEdgeInfo)interface2.GetValue();
			Node node = item.GetBusNode();
			bool flag = item.IsHorizontal();
			IEdgeCursor cursor2 = node.GetOutEdgeCursor(null);
			while (cursor2.Ok) {
				Edge edge2 = cursor2.Edge;
				if (context.IsMarked(edge2)) {
					// Ports are aligned before the sort, so the sort uses the adjusted source
					// points.
					AdjustSourcePort(layoutGraph, edge2, node, flag);
				}
				cursor2.Next();
			}
			// Out-edges are sorted by source point along the segment axis, so the sweep below
			// meets attachment points from the low end to the high end.
			node.SortOutEdges(new SourcePointComparer(layoutGraph, flag));
			Edge edge3 = item.GetBusEdge();
			Node n = edge3.Source;
			Node node3 = edge3.Target;
			Node node4;
			// node4 is the end of the bus edge with the smaller coordinate along the axis, and
			// node5 is the other end. num is node5's coordinate, and dH is the last coordinate
			// seen, starting at node4.
			if (flag) {
				node4 = (GetX(n) < GetX(node3)) ? n : node3;
			} else {
				node4 = (GetY(n) < GetY(node3)) ? n : node3;
			}
			Node node5 = (node4 == n) ? node3 : n;
			double num = (!flag) ? GetY(node5) : GetX(node5);
			Node node6 = node4;
			double dH = !flag ? GetY(node4) : GetX(node4);
			IEdgeCursor cursor3 = node.GetOutEdgeCursor(null);
			while (cursor3.Ok) {
				Edge edge4 = cursor3.Edge;
				if (context.IsMarked(edge4)) {
					YPoint absolutePoint = layoutGraph.GetSourcePointAbs(edge4);
					double num3 = !flag ? absolutePoint.Y : absolutePoint.X;
					Node node8;
					// For a horizontal edge from x 0 to x 10 with sources at 0, 4, 4 and 10: 0 is
					// at or below dH, so it takes node4. The first 4 creates a new node; the
					// second 4 equals dH, so it reuses that node. 10 equals num, so it takes
					// node5.
					if (num3 <= dH) {
						node8 = node6;
					} else {
						if (num3 == num) {
							node8 = node5;
						} else {
							// An interior point gets a new bus node joined to the previous one.
							// The original bus edge is moved to run from the new node to node5, so
							// edge3 keeps covering the remaining stretch.
							node8 = busGraph.CreateNode();
							SetCoordinates(node8, absolutePoint.X, absolutePoint.Y);
							busGraph.CreateEdge(node6, node8);
							busGraph.ChangeEdge(edge3, node8, node5);
						}
						node6 = node8;
					}
					edgeToBusNode.Set(edge4, node8);
					dH = num3;
				}
				cursor3.Next();
			}
		}
	}
	private void ComputeBusPoints() {
		BusDescriptor descriptor = GetBusDescriptor();
		// Bus points that were given are stored as the computed ones unchanged.
		if (descriptor.BusPoints != null) {
			descriptor.SetComputedBusPoints(descriptor.BusPoints);
			return;
		}
		NodeList list3 = new NodeList();
		// Otherwise a walk through the bus graph is recorded. With two nodes, both are taken
		// directly. With more, a DFS starts from the node of highest degree, and the first such
		// node wins a tie.
		if (busGraph.NodeCount == 2) {
			list3.AddAll(busGraph.GetNodeCursor());
		} else {
			Node node = null;
			INodeCursor cursor = busGraph.GetNodeCursor();
			while (cursor.Ok) {
				Node node2 = cursor.Node;
				if ((node == null) || (node2.Degree > node.Degree)) {
					node = node2;
				}
				cursor.Next();
			}
			new PathNodeCollector(list3)
			{
			LookFurtherMode = false
			}.Start(busGraph, node);
		}
		// The walk is rotated to start at the leftmost node (smallest x, then smallest y) by
		// moving head nodes to the tail until that node is first. The node is then appended again
		// to close the walk.
		Node node3 = list3.FirstNode();
		double single = double.MaxValue;
		double num2 = double.MaxValue;
		INodeCursor ic = list3.Nodes();
		while (ic.Ok) {
			Node node5 = ic.Node;
			double num3 = xCoordinates.GetDouble(node5);
			double num4 = yCoordinates.GetDouble(node5);
			if ((num3 < single) || ((num3 == single) && (num4 < num2))) {
				node3 = node5;
				single = num3;
				num2 = num4;
			}
			ic.Next();
		}
		Node node6 = list3.FirstNode();
		while (node6 != node3) {
			list3.AddLast(list3.PopNode());
			node6 = list3.FirstNode();
		}
		list3.AddLast(node3);
		YList ylist = new YList();
		INodeCursor cursor3 = list3.Nodes();
		while (cursor3.Ok) {
			Node node7 = cursor3.Node;
			ylist.Add(new YPoint(xCoordinates.GetDouble(node7), yCoordinates.GetDouble(node7)));
			cursor3.Next();
		}
		// Straight runs are reduced to their end points, then a tail that retraces the start in
		// reverse is cut off.
		RemoveCollinearPoints(ylist);
		RemoveMirroredTail(ylist);
		descriptor.SetComputedBusPoints(new YPointPath(ylist));
	}
	/// <summary>
	/// Counts how many leading points equal their mirror from the end, then drops that many from
	/// the tail. For A, B, C, B, A: positions 0 and 1 match their mirrors, so two are dropped,
	/// leaving A, B, C.
	/// </summary>
	private static void RemoveMirroredTail(YList points) {
		int cellCount = points.Count;
		YPoint[] pointArray = (YPoint[])points.ToArray(new YPoint[cellCount]);
		int num2 = 0;
		for (int i = 0; i < cellCount / 2; i++) {
			if (!pointArray[i].Equals(pointArray[(cellCount - i) - 1])) {
				break;
			}
			num2++;
		}
		for (int j = 0; j < num2; j++) {
			points.RemoveCell(points.LastCell);
		}
	}
	/// <summary>
	/// Reads the first two cells without checks, so the list must hold at least two points. lhs is
	/// always the last kept point, so a run of collinear points collapses to its ends.
	/// </summary>
	private static void RemoveCollinearPoints(YList points) {
		ListCell firstCell = points.FirstCell;
		YPoint lhs = (YPoint)firstCell.Info;
		ListCell cell2 = firstCell.Succ();
		YPoint point2 = (YPoint)cell2.Info;
		ListCell cell3 = cell2.Succ();
		while (cell3 != null) {
			YPoint rhs = (YPoint)cell3.Info;
			ListCell next = cell3.Succ();
			if (IsRedundantBend(lhs, point2, rhs)) {
				points.RemoveCell(cell2);
			} else {
				lhs = point2;
			}
			cell2 = cell3;
			point2 = rhs;
			cell3 = next;
		}
	}
	/// <summary>
	/// A middle point is redundant only if the three points are collinear and the middle one lies
	/// between the others. (0,0), (2,0), (5,0) drops (2,0), but (0,0), (5,0), (2,0) keeps (5,0)
	/// because the path turns back.
	/// </summary>
	private static bool IsRedundantBend(YPoint first, YPoint middle, YPoint last) {
		return (zaldaNia.Algorithms.Geometry.Geom.Collinear(first, middle, last) && IsMonotone(first, middle, last));
	}
	/// <summary>
	/// Each axis must keep one direction. For (0,0), (0,5), (0,9), x never grows (false equals
	/// false) and y grows both times, so the result is true.
	/// </summary>
	private static bool IsMonotone(YPoint first, YPoint middle, YPoint last) {
		return (((first.X > middle.X) == (middle.X > last.X)) && ((first.Y > middle.Y) == (middle.Y > last.Y)));
	}
	internal virtual IList<object> CollectBusPaths(EdgeList pathEdges, INodeMap nodeToEdge) {
		zaldaNia.Algorithms.Util.LayoutGraphHider hider = new zaldaNia.Algorithms.Util.LayoutGraphHider(busGraph);
		ObjectArrayList arraylist = null;
		INodeCursor ic = busGraph.GetNodeCursor();
		while (ic.Ok) {
			Node node = ic.Node;
			// Dead-end chains are hidden. Starting from a leaf that no bus path tagged in
			// nodeToEdge, edges are hidden node by node inward until a node of another degree, or
			// a tagged node, is reached.
			while (node.Degree == 1) {
				if (nodeToEdge.Get(node) != null) {
					break;
				}
				Edge edge = node.GetEdgeCursor().Edge;
				hider.Hide(edge);
				node = edge.Opposite(node);
			}
			ic.Next();
		}
		// Bus points are computed on the pruned graph, before the path edges are hidden below.
		ComputeBusPoints();
		HashSet set2 = new HashSet();
		// Edges used by bus paths are hidden and their end nodes remembered. Only those nodes that
		// keep other edges start the remaining pieces.
		IEdgeCursor cursor2 = pathEdges.Edges();
		while (cursor2.Ok) {
			Edge edge2 = cursor2.Edge;
			if (busGraph.Contains(edge2)) {
				set2.TryAdd(edge2.Source);
				set2.TryAdd(edge2.Target);
				hider.Hide(edge2);
			}
			cursor2.Next();
		}
		NodeList list = new NodeList();
		INodeCursor cursor3 = busGraph.GetNodeCursor();
		while (cursor3.Ok) {
			Node node2 = cursor3.Node;
			if ((node2.Degree > 0) && set2.Contains(node2)) {
				list.Add(node2);
			}
			cursor3.Next();
		}
		// Each start node with edges left yields one walk of its remaining component. Edges
		// between consecutive walk nodes are hidden, so later start nodes do not collect them
		// again, and the walk is framed by the start node at both ends.
		while (busGraph.EdgeCount > 0) {
			if (list.IsEmpty()) {
				break;
			}
			Node startNode = list.PopNode();
			if (startNode.Degree == 0) {
				continue;
			}
			NodeList list2 = new NodeList();
			new ComponentNodeCollector(list2)
			{
			LookFurtherMode = false
			}.Start(busGraph, startNode);
			if (!list2.IsEmpty()) {
				Node node4 = null;
				INodeCursor cursor5 = list2.Nodes();
				while (cursor5.Ok) {
					Node node5 = cursor5.Node;
					if (node4 != null) {
						Edge edge3 = node5.GetEdge(node4);
						if (edge3 != null) {
							hider.Hide(edge3);
						}
					}
					node4 = node5;
					cursor5.Next();
				}
			}
			if (!list2.IsEmpty()) {
				list2.AddFirst(startNode);
				list2.Add(startNode);
				if (arraylist == null) {
					arraylist = new ObjectArrayList();
				}
				arraylist.Add(list2);
			}
		}
		// Restores all hidden edges, leaving the bus graph whole. The result is null when no piece
		// was collected.
		hider.UnhideAll();
		return arraylist;
	}
	/// <summary>
	/// The edge must start at busNode. When its first leg runs along the bus but off the bus's
	/// center line, two bends are added so the edge starts on the center line and then steps 1 unit
	/// toward its original first leg.
	/// </summary>
	private static void AdjustSourcePort(LayoutGraph layoutGraph, Edge edge, Node busNode, bool horizontal) {
		if (edge.Source != busNode) {
			throw new InvalidOperationException("Bus node not at source side!");
		}
		YList pathList = layoutGraph.GetPathList(edge);
		YPoint point = (YPoint)pathList.FirstCell.Succ().Info;
		YPoint point2 = (YPoint)pathList.First;
		bool flag;
		// flag tells whether the first leg is horizontal.
		if ((flag = Math.Abs((double)(point2.Y - point.Y)) < 1E-06) == horizontal) {
			double num = horizontal ? layoutGraph.GetCenterY(busNode) : layoutGraph.GetCenterX(busNode);
			double num2 = flag ? point2.Y : point2.X;
			if (Math.Abs((double)(num - num2)) > 1E-06) {
				YList list = layoutGraph.GetPointList(edge);
				// Horizontal bus, center y 20, first leg (30,25)-(40,25): the bends become (29,20)
				// and (29,25), and the source ends at (30,20).
				if (!horizontal) {
					double num3 = (point2.Y > point.Y) ? (point2.Y - 1.0) : (point2.Y + 1.0);
					list.AddFirst(new YPoint(point2.X, num3));
					list.AddFirst(new YPoint(num, num3));
					layoutGraph.SetSourcePointAbs(edge, new YPoint(num, point2.Y));
				} else {
					bool flag2;
					double num4 = (flag2 = point2.X > point.X) ? (point2.X - 1.0) : (point2.X + 1.0);
					list.AddFirst(new YPoint(num4, point2.Y));
					list.AddFirst(new YPoint(num4, num));
					layoutGraph.SetSourcePointAbs(edge, new YPoint(flag2 ? (point2.X + 1.0) : (point2.X - 1.0), num));
					layoutGraph.SetSourcePointAbs(edge, new YPoint(point2.X, num));
				}
				layoutGraph.SetPoints(edge, list);
			}
		} else {
			// When the first leg crosses the bus, the relative source point is set to 0 across the
			// bus, so the port sits on its center line while keeping its place along it.
			YPoint point3 = layoutGraph.GetSourcePointRel(edge);
			layoutGraph.SetSourcePointRel(edge, new YPoint(flag ? 0.0 : point3.X, flag ? point3.Y : 0.0));
		}
	}
	/// <summary>
	/// Exact comparisons without tolerance, used for the T-junction tests in IntersectionCollector.
	/// </summary>
	internal static bool PointsEqual(YPoint first, YPoint second) {
		return ((first.X == second.X) && (first.Y == second.Y));
	}
	internal static bool DoublesEqual(double first, double second) {
		return (first == second);
	}
	/// <summary>
	/// Splits segments where they cross the left or right sides (for horizontal segments) or the
	/// top or bottom (for vertical ones) of any node the group data provider marks true. Without a
	/// provider or such nodes, the list is returned unchanged.
	/// </summary>
	private YList SplitAtGroupBorders(LayoutGraph layoutGraph, YList segments, HashMap originalSegments) {
		IDataProvider dataProvider = layoutGraph.GetDataProvider(GroupingKeys.GroupDpKey);
		if (dataProvider == null) {
			return segments;
		}
		YList list3 = new YList();
		INodeCursor cursor = layoutGraph.GetNodeCursor();
		while (cursor.Ok) {
			Node node = cursor.Node;
			if (dataProvider.GetBool(node)) {
				list3.Add(new NodeBoundsObject(layoutGraph, node));
			}
			cursor.Next();
		}
		if (list3.IsEmpty()) {
			return segments;
		}
		ObjectArrayList arraylist = new ObjectArrayList(segments.Count);
		IToggleable interface3 = segments.GetForwardIterator();
		while (interface3.IsEnabled()) {
			SegmentPlaneObject item = new SegmentPlaneObject((LineSegment)interface3.GetValue());
			list3.Add(item);
			arraylist.Add(item);
		}
		// Node boxes and segments go into one intersection run; BoxSegmentIntersector ignores
		// box-box and segment-segment pairs.
		zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.Intersect(list3, new BoxSegmentIntersector());
		YList list4 = new YList();
		IToggleable interface4 = arraylist.GetIterator();
		while (interface4.IsEnabled()) {
			SegmentPlaneObject item2 = (SegmentPlaneObject)interface4.GetValue();
			LineSegment segment = item2.GetSegment();
			YList ylist3 = item2.GetHitPoints();
			// Cutting works as in SplitAtIntersections, using hits on group borders.
			if (ylist3 != null) {
				ListUtilities.SortWithComparer(ylist3, new SegmentDirectionComparer(segment));
				ylist3.AddFirst(segment.FirstEndPoint);
				ylist3.Add(segment.SecondEndPoint);
				YPoint point = null;
				IToggleable interface5 = ylist3.GetForwardIterator();
				while (interface5.IsEnabled()) {
					YPoint point2 = (YPoint)interface5.GetValue();
					if (point != null) {
						LineSegment segment2 = new LineSegment(point, point2);
						originalSegments[segment2] = GetOriginalSegment(segment, originalSegments);
						list4.AddFirst(segment2);
					}
					point = point2;
				}
				continue;
			}
			list4.Add(segment);
		}
		return list4;
	}
	/// <summary>
	/// Because new pieces are always mapped through this lookup, the map points to the
	/// first-generation segment. If S is cut into P and P into Q, Q maps to S.
	/// </summary>
	private static LineSegment GetOriginalSegment(LineSegment segment, HashMap originalSegments) {
		LineSegment original;
		return ((original = (LineSegment)originalSegments[segment]) != null) ? original : segment;
	}
	// Nested Types
	private sealed class IntervalMinComparer : IComparer<object> {
		public IntervalMinComparer() {
		}
		/// <summary>
		/// Orders intervals by lower end, which the merge sweep needs.
		/// </summary>
		public int Compare(object edge1, object edge2) {
			OrthogonalInterval interval = (OrthogonalInterval)edge1;
			OrthogonalInterval interval2 = (OrthogonalInterval)edge2;
			return zaldaNia.Algorithms.Util.Comparers.Compare(interval.Min, interval2.Min);
		}
	}

	/// <summary>
	/// Orders edges by absolute source x on a horizontal bus, or by source y on a vertical one.
	/// </summary>
	private sealed class SourcePointComparer : IComparer<object> {
		private readonly LayoutGraph layoutGraph;
		private readonly bool horizontal;

		public SourcePointComparer(LayoutGraph layoutGraph,bool horizontal)
		{
			this.layoutGraph = layoutGraph;
			this.horizontal = horizontal;
		}

		public int Compare(object edge1, object edge2) {
			YPoint absolutePoint = layoutGraph.GetSourcePointAbs((Edge)edge1);
			YPoint point2 = layoutGraph.GetSourcePointAbs((Edge)edge2);
			return horizontal ? zaldaNia.Algorithms.Util.Comparers.Compare(absolutePoint.X, point2.X) : zaldaNia.Algorithms.Util.Comparers.Compare(absolutePoint.Y, point2.Y);
		}
	}

	/// <summary>
	/// Records a DFS as a walk. A node is added when first visited, and the other end of a
	/// traversed edge is added after returning over it, skipping any entry equal to the one just
	/// added.
	/// </summary>
	private sealed class PathNodeCollector : Dfs {
		internal Node lastVisited;
		private readonly NodeList nodes;

		public PathNodeCollector(NodeList nodes) {
			this.nodes = nodes;
		}

		protected override void PreVisit(Node node, int dfsNumber) {
			nodes.Add(node);
			this.lastVisited = node;
		}

		protected override void PostVisit(Node node, int dfsNumber, int compNumber) {
			if (lastVisited != node) {
				nodes.Add(node);
			}
			this.lastVisited = node;
		}

		protected override void PostTraverse(Edge edge, Node node) {
			Node node2 = edge.Opposite(node);
			if (lastVisited != node2) {
				nodes.Add(node2);
			}
			this.lastVisited = node2;
		}
	}

	/// <summary>
	/// Same walk recording as PathNodeCollector; CollectBusPaths runs it on the graph with hidden
	/// edges.
	/// </summary>
	private sealed class ComponentNodeCollector : Dfs {
		internal Node lastVisited;
		private readonly NodeList nodes;

		public ComponentNodeCollector(NodeList nodes) {
			this.nodes = nodes;
		}

		protected override void PreVisit(Node node, int dfsNumber) {
			nodes.Add(node);
			this.lastVisited = node;
		}

		protected override void PostVisit(Node node, int dfsNumber, int compNumber) {
			if (lastVisited != node) {
				nodes.Add(node);
			}
			this.lastVisited = node;
		}

		protected override void PostTraverse(Edge edge, Node node) {
			Node node2 = edge.Opposite(node);
			if (lastVisited != node2) {
				nodes.Add(node2);
			}
			this.lastVisited = node2;
		}
	}

	/// <summary>
	/// Collects, per segment, the points where other segments cut it, and notes whether any were
	/// found.
	/// </summary>
	private class IntersectionCollector : zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.IIntersectionHandler {
		private readonly HashMap hitPoints;
		private bool found;

		internal IntersectionCollector(HashMap hitPoints) {
			this.hitPoints = hitPoints;
			found = false;
		}

		internal virtual bool HasIntersections() {
			return found;
		}
		public virtual void CheckIntersection(object first, object second) {
			LineSegment segment = (LineSegment)first;
			LineSegment segment2 = (LineSegment)second;
			YPoint point = LineSegment.GetIntersection(segment, segment2);
			// Only a horizontal against a vertical segment is accepted; two segments of the same
			// orientation throw.
			if (segment.IsHorizontal == segment2.IsHorizontal) {
				throw new InvalidOperationException("'Intersection' between segments of same orientation");
			}
			YPoint point2 = null;
			YPoint point3 = null;
			// With no proper crossing, T-junctions are checked. An end of the vertical lying at
			// the horizontal's y, and not an end of it, splits the horizontal at (vertical x,
			// horizontal y). An end of the horizontal lying at the vertical's x, and not an end of
			// it, splits the vertical there.
			if (point == null) {
				LineSegment segment3 = segment.IsVertical ? segment : segment2;
				LineSegment segment4 = (segment == segment3) ? segment2 : segment;
				YPoint point4 = segment4.FirstEndPoint;
				YPoint point5 = segment4.SecondEndPoint;
				double num = point4.Y;
				YPoint point6 = segment3.FirstEndPoint;
				YPoint point7 = segment3.SecondEndPoint;
				double num2 = point6.X;
				if (((BusRouteGraph.DoublesEqual(point6.Y, num) && !BusRouteGraph.PointsEqual(point6, point4)) && !BusRouteGraph.PointsEqual(point6, point5)) || ((BusRouteGraph.DoublesEqual(point7.Y, num) && !BusRouteGraph.PointsEqual(point7, point4)) && !BusRouteGraph.PointsEqual(point7, point5))) {
					if (segment == segment3) {
						point3 = new YPoint(num2, num);
					} else {
						point2 = new YPoint(num2, num);
					}
				} else if (((BusRouteGraph.DoublesEqual(point4.X, num2) && !BusRouteGraph.PointsEqual(point4, point6)) && !BusRouteGraph.PointsEqual(point4, point7)) || ((BusRouteGraph.DoublesEqual(point5.X, num2) && !BusRouteGraph.PointsEqual(point5, point6)) && !BusRouteGraph.PointsEqual(point5, point7))) {
					if (segment == segment3) {
						point2 = new YPoint(num2, num);
					} else {
						point3 = new YPoint(num2, num);
					}
				}
			} else {
				// A proper crossing splits both segments at the same point.
				point2 = point;
				point3 = point;
			}
			// point2 belongs to first and point3 to second; each is appended to that segment's
			// list, which is created on first use.
			if (point2 != null) {
				found = true;
				if (!hitPoints.ContainsKey(segment)) {
					hitPoints[segment] = new YList();
				}
				((IList<object>)hitPoints[segment]).Add(point2);
			}
			if (point3 != null) {
				found = true;
				if (!hitPoints.ContainsKey(segment2)) {
					hitPoints[segment2] = new YList();
				}
				((IList<object>)hitPoints[segment2]).Add(point3);
			}
		}
	}

	/// <summary>
	/// Plane object for a group node's bounding box.
	/// </summary>
	private class NodeBoundsObject : IPlaneObject {
		private readonly YRectangle bounds;

		internal NodeBoundsObject(LayoutGraph layoutGraph, Node node) {
			this.bounds = layoutGraph.GetBoundingBox(node);
		}

		public virtual YRectangle BoundingBox {
			get {
				return bounds;
			}
		}
	}
	/// <summary>
	/// Wraps a segment for the intersection run and collects where group borders cut it. hitPoints
	/// stays null while there are none, and SplitAtGroupBorders keeps such a segment whole.
	/// </summary>
	private class SegmentPlaneObject : IPlaneObject {
		private readonly LineSegment segment;
		private YList hitPoints;

		internal SegmentPlaneObject(LineSegment segment) {
			this.segment = segment;
		}

		public virtual YRectangle BoundingBox {
			get {
				return segment.BoundingBox;
			}
		}
		internal virtual LineSegment GetSegment() {
			return segment;
		}
		internal virtual void AddHitPoint(YPoint point) {
			if (point != null) {
				if (hitPoints == null) {
					hitPoints = new YList();
				}
				hitPoints.Add(point);
			}
		}
		internal virtual YList GetHitPoints() {
			return hitPoints;
		}
	}

	/// <summary>
	/// A horizontal segment is tested against the box's left and right sides, and a vertical one
	/// against its top and bottom. Each non-null intersection becomes a hit point, so sides
	/// parallel to the segment never split it.
	/// </summary>
	private class BoxSegmentIntersector : zaldaNia.Algorithms.Geometry.IntersectionAlgorithm.IIntersectionHandler {
		public virtual void CheckIntersection(object first, object second) {
			BusRouteGraph.NodeBoundsObject nodeBounds;
			BusRouteGraph.SegmentPlaneObject segmentObject;
			if ((first is BusRouteGraph.NodeBoundsObject) && (second is BusRouteGraph.SegmentPlaneObject)) {
				nodeBounds = (BusRouteGraph.NodeBoundsObject)first;
				segmentObject = (BusRouteGraph.SegmentPlaneObject)second;
			} else if ((first is BusRouteGraph.SegmentPlaneObject) && (second is BusRouteGraph.NodeBoundsObject)) {
				nodeBounds = (BusRouteGraph.NodeBoundsObject)second;
				segmentObject = (BusRouteGraph.SegmentPlaneObject)first;
			} else {
				return;
			}
			YRectangle boundingBox = nodeBounds.BoundingBox;
			LineSegment segment = segmentObject.GetSegment();
			if (segment.IsHorizontal) {
				LineSegment line = new LineSegment(new YPoint(boundingBox.X, boundingBox.Y), new YPoint(boundingBox.X, boundingBox.Y + boundingBox.Height));
				segmentObject.AddHitPoint(LineSegment.GetIntersection(line, segment));
				LineSegment segment3 = new LineSegment(new YPoint(boundingBox.X + boundingBox.Width, boundingBox.Y), new YPoint(boundingBox.X + boundingBox.Width, boundingBox.Y + boundingBox.Height));
				segmentObject.AddHitPoint(LineSegment.GetIntersection(segment3, segment));
			} else {
				LineSegment segment5 = new LineSegment(new YPoint(boundingBox.X, boundingBox.Y), new YPoint(boundingBox.X + boundingBox.Width, boundingBox.Y));
				segmentObject.AddHitPoint(LineSegment.GetIntersection(segment5, segment));
				LineSegment segment6 = new LineSegment(new YPoint(boundingBox.X, boundingBox.Y + boundingBox.Height), new YPoint(boundingBox.X + boundingBox.Width, boundingBox.Y + boundingBox.Height));
				segmentObject.AddHitPoint(LineSegment.GetIntersection(segment6, segment));
			}
		}
	}

	private class SegmentDirectionComparer : IComparer<object> {
		private readonly LineSegment segment;
		
		public SegmentDirectionComparer(LineSegment segment)
		{
			this.segment = segment;
		}

		/// <summary>
		/// Sorts points along the segment from its first to its second end. For a horizontal
		/// segment running right to left, larger x come first.
		/// </summary>
		public virtual int Compare(object edge1, object edge2) {
			YPoint point = (YPoint)edge1;
			YPoint point2 = (YPoint)edge2;
			if (segment.IsHorizontal) {
				return (segment.FirstEndPoint.X < segment.SecondEndPoint.X) ? zaldaNia.Algorithms.Util.Comparers.Compare(point.X, point2.X) : -zaldaNia.Algorithms.Util.Comparers.Compare(point.X, point2.X);
			}
			return (segment.FirstEndPoint.Y < segment.SecondEndPoint.Y) ? zaldaNia.Algorithms.Util.Comparers.Compare(point.Y, point2.Y) : -zaldaNia.Algorithms.Util.Comparers.Compare(point.Y, point2.Y);
		}
	}
}
