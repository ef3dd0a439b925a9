using System;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grouping;
using Point2D=zaldaNia.Algorithms.Geometry.Point2D;
using Rectangle2D=zaldaNia.Algorithms.Geometry.Rectangle2D;
using zaldaNia.Utils.Annotations;

namespace zaldaNia.Layout 
{
	
	/// <summary>
	/// <see cref="LayoutGraphUtilities" /> provides useful methods for operating with 
	/// an instance of <see cref="LayoutGraph" />, mainly for calculating offsets and bounding boxes.
	/// </summary>
	public static class LayoutGraphUtilities
	{

		/// <summary>
		/// Shared empty path used to clear bends. It is passed to SetPoints for every edge, so it
		/// must stay empty.
		/// </summary>
		private static
		readonly YPointPath EmptyPath = new YPointPath();
		
		private static
		readonly YPoint OriginPoint = YPoint.Origin;

		/// <summary>
		/// Tolerance used when comparing coordinates.
		/// </summary>
		private const double Epsilon = 0.0001;

		/// <summary>
		/// Factor used to round coordinates to two decimal places.
		/// </summary>
		private const double RoundingFactor = 100d;

		/// <summary>
		/// Factory method for getting an implementation for ILabelLayoutFactory.
		/// </summary>
		/// <returns>a label layout factory specialized for the given graph</returns>
		public static ILabelLayoutFactory GetLabelFactory(LayoutGraph graph)
		{
			return graph.GetLabelFactory();
		}

		/// <summary> Determine the current edge flow direction in a given layout graph.</summary>
		/// <param name="graph">The layout graph containing the current edge layout.</param>
		/// <param name="considerEdges">An optional data provider, which can be used to specify those edges
		/// whose layout is taken into account.
		/// If not given, all edges are considered.</param>
		/// <returns>
		/// The dominating direction of the edge segments. A direction only dominates if it holds more
		/// than 30 percent of all segments and more than five times as many segments as the competing
		/// direction.
		/// </returns>
		public static EdgeFlow DetermineEdgeFlowDirection(LayoutGraph graph, IDataProvider considerEdges)
		{
		    // Counts segments as path points minus one, summed over all considered edges. This is
		    // the base for the 30 percent share.
		    var edgeCount = 0;
		    var subEdgeCounter = new int[4];
		    var edgeCursor = graph.GetEdgeCursor();
		    while (edgeCursor.Ok)
		    {
		        var edge = edgeCursor.Edge;
		        if (considerEdges == null || considerEdges.GetBool(edge))
		        {
		            var path = graph.GetPath(edge);
		            edgeCount += path.Length() - 1;
		            var lineSegmentCursor = path.LineSegments();
		            while (lineSegmentCursor.Ok)
		            {
		                SetSubEdgeCount(lineSegmentCursor.LineSegment, subEdgeCounter);
		                lineSegmentCursor.Next();
		            }
		        }
		        edgeCursor.Next();
		    }
		    // A result of -1 means no direction dominates.
		    return (EdgeFlow) determineEdgeFlow(subEdgeCounter, edgeCount);
		}

		/// <summary>
		/// Determine whether the given layout uses orthogonal edge routes.
		/// </summary>
		/// <remarks>
		/// An edge is orthogonal if none of its segments has a delta of more than 0.0001 in both X and Y.
		/// The layout is orthogonal if all considered edges are orthogonal, or if the orthogonal edges
		/// outnumber both the edges with a single segment and half of all considered edges.
		/// </remarks>
		/// <param name="graph">The <code>LayoutGraph</code> in question.</param>
		/// <param name="considerEdges">An optional data provider, which can be used to specify those edges
		/// whose layout is taken into account.
		/// If not given, all edges are considered.
		/// </param>
		/// <returns>
		/// <c>true</c> if the given <code>LayoutGraph</code> is orthogonal; <c>false</c> otherwise.
		/// </returns>
		public static bool IsUsingOrthogonalEdgeRoutes(LayoutGraph graph, IDataProvider considerEdges)
		{
			return IntEdgeRouteStyle(graph, considerEdges, OrthogonalStyle);
		}

		/// <summary>
		/// Determine whether the given layout uses octilinear edge routes, i.e. segments that are
		/// horizontal, vertical or diagonal at 45 degrees.
		/// </summary>
		public static bool IsUsingOctilinearEdgeRoutes(LayoutGraph graph, IDataProvider considerEdges)
		{
			return IntEdgeRouteStyle(graph, considerEdges, OctilinearStyle);
		}

		/// <summary>
		/// <c>0</c> indicates octilinear routes,
		/// <c>1</c> indicates orthogonal routes.
		/// </summary>
		private const sbyte OctilinearStyle = 0;

		private const sbyte OrthogonalStyle = 1;

		private static bool IntEdgeRouteStyle(LayoutGraph graph, IDataProvider considerEdges, sbyte routeStyle)
		{
		    var edgeCount = 0;
		    var straightEdgeCount = 0;
		    var singleSegmentEdgeCount = 0;
		    var edgeCursor = graph.GetEdgeCursor();
		    while (edgeCursor.Ok)
		    {
		        var edge = edgeCursor.Edge;
		        if (considerEdges == null || considerEdges.GetBool(edge))
		        {
		            edgeCount++;

		            var path = graph.GetPath(edge);
		            if (path.Length() == 2)
		            {
		                singleSegmentEdgeCount++;
		            }

		            var isStraightEdge = true;
		            var lineSegmentCursor = path.LineSegments();
		            while (lineSegmentCursor.Ok)
		            {
		                var lineSegment = lineSegmentCursor.LineSegment;
		                var xDistance = System.Math.Abs(lineSegment.DeltaX);
		                var yDistance = System.Math.Abs(lineSegment.DeltaY);
		                // A segment breaks the style only if it moves more than 0.0001 on both
		                // axes. In octilinear mode, a segment whose two deltas are equal within
		                // that tolerance is still allowed.
		                if (xDistance > 0.0001 && yDistance > 0.0001 &&
                            (routeStyle == OrthogonalStyle || !(System.Math.Abs(xDistance - yDistance) <= 0.0001)))
                        {
                            isStraightEdge = false;
                            break;
                        }
                        lineSegmentCursor.Next();
		            }
		            if (isStraightEdge)
		            {
		                straightEdgeCount++;
		            }
		        }
		        edgeCursor.Next();
		    }

		    if (straightEdgeCount != edgeCount)
		    {
		        // Mixed layouts count as the style only if conforming edges outnumber both the
		        // single-segment edges and half of all considered edges. For example, 6 of 10
		        // conforming edges with 2 single-segment edges pass; 5 of 10 fail.
		        if (straightEdgeCount <= singleSegmentEdgeCount || straightEdgeCount <= 0.5 * edgeCount)
                {
		            return false;
		        }
		    }
		    // With no considered edges both counts are zero, so the result is true.
		    return true;
		}


		/// <summary> Determines the current edge flow direction using sub edge
		/// frequency counters calculated for the edge segments of a graph.</summary>
		/// <param name="subEdgeCounter">A four element frequency array, i.e.
		/// <c>int[4]</c>, providing the number of segments pointing downwards in <c>subEdgeCounter[0]</c>,
		/// to the right in <c>subEdgeCounter[1]</c>, upwards in <c>subEdgeCounter[2]</c> and
		/// to the left in <c>subEdgeCounter[3]</c>.
		/// </param>
		/// <param name="edgeCount">The overall count of all edge segments.
		/// </param>
		/// <returns> The index of the dominating direction, or <c>-1</c> if no direction dominates.
		/// </returns>
		private static sbyte determineEdgeFlow(int[] subEdgeCounter, int edgeCount)
		{
			// The candidate is the larger of the down/up counts, and the larger horizontal count
			// replaces it if it beats the current candidate. Each index keeps its opposite
			// direction as the competitor. In the end the candidate must exceed 30 percent of all
			// segments and five times its competitor.
			sbyte competitor = 2;
			sbyte candidate = 0;
			if (subEdgeCounter[2] > subEdgeCounter[0])
			{
				competitor = 0;
				candidate = 2;
			}
			if (subEdgeCounter[1] > subEdgeCounter[candidate])
			{
				competitor = 3;
				candidate = 1;
			}
			if (subEdgeCounter[3] > subEdgeCounter[candidate])
			{
				competitor = 1;
				candidate = 3;
			}
			if (subEdgeCounter[candidate] > 0.3 * edgeCount && subEdgeCounter[candidate] > 5*subEdgeCounter[competitor])
			{
				return candidate;
			}
			return -1;
		}

		private static void SetSubEdgeCount(LineSegment lineSegment, int[] subEdgeCounter)
		{
			var firstEndPoint = lineSegment.FirstEndPoint;
			var secondEndPoint = lineSegment.SecondEndPoint;
			// A diagonal segment counts once horizontally and once vertically. A segment of zero
			// length counts nowhere.
			if (firstEndPoint.X < secondEndPoint.X)
			{
				subEdgeCounter[1]++;
			}
			else if (firstEndPoint.X > secondEndPoint.X)
			{
				subEdgeCounter[3]++;
			}
			if (firstEndPoint.Y < secondEndPoint.Y)
			{
				subEdgeCounter[0]++;
			}
			else
			{
				if (firstEndPoint.Y <= secondEndPoint.Y)
					return;
				subEdgeCounter[2]++;
			}
		}
		
		/// <summary>
		/// Returns the distance between the centers of the two given nodes.
		/// </summary>
		public static double GetNodeDistance(LayoutGraph graph, Node node1, Node node2)
		{
			var x1 = graph.GetCenterX(node1);
			var y1 = graph.GetCenterY(node1);
			var x2 = graph.GetCenterX(node2);
			var y2 = graph.GetCenterY(node2);
			return YPoint.Distance(x1, y1, x2, y2);
		}

		/// <summary>
		/// Calculates the path length of a given edge.
		/// </summary>
		/// <param name="graph">The graph the edge belongs to.</param>
		/// <param name="edge">The instance of Edge to calculate the path length for.</param>
		/// <returns>The path length of the given edge.</returns>
		public static double GetPathLength(LayoutGraph graph, Edge edge)
		{
			var ypoint = graph.GetSourcePointAbs(edge);
			var x1 = ypoint.X;
			var y1 = ypoint.Y;
			var edgeLayout = graph.GetLayout(edge);
			double x2, y2;
			var num = 0.0;
			// The length sums the straight distances from the source point through every bend to
			// the target point.
			for (var index = 0; index < edgeLayout.PointCount(); ++index)
			{
				var point = edgeLayout.GetPoint(index);
				x2 = point.X;
				y2 = point.Y;
				num += YPoint.Distance(x1, y1, x2, y2);
				x1 = x2;
				y1 = y2;
			}
			var ypoint2 = graph.GetTargetPointAbs(edge);
			x2 = ypoint2.X;
			y2 = ypoint2.Y;
			return num + YPoint.Distance(x1, y1, x2, y2);
		}

		/// <summary>
		/// Reverses the edge layout of the specified <see cref="IEdgeLayout" />.
		/// </summary>
		/// <param name="edgeLayout">The <see cref="IEdgeLayout" /> whose edge layout is to be reversed.</param>
		public static void ReverseEdgeLayout(IEdgeLayout edgeLayout)
		{
			YPoint ypoint;
			if (edgeLayout.PointCount() > 0)
			{
				// Bends are copied before ClearPoints, because they are needed again afterwards.
				var list = new List<object>(edgeLayout.PointCount());
				for (var index = edgeLayout.PointCount() - 1; index >= 0; --index)
				{
					list.Add(edgeLayout.GetPoint(index));
				}
				edgeLayout.ClearPoints();
				for (var index = 0; index < list.Count; ++index)
				{
					var ypoint2 = (YPoint)list[index];
					edgeLayout.AddPoint(ypoint2.X, ypoint2.Y);
				}
			}
			// The ports are swapped even when there are no bends.
			ypoint = edgeLayout.SourcePoint;
			edgeLayout.SourcePoint = edgeLayout.TargetPoint;
			edgeLayout.TargetPoint = ypoint;
		}

		/// <summary>
		/// Removes all bends of the edges of the given graph. If resetPorts is true, the ports
		/// are moved to the centers of the source and target nodes as well.
		/// </summary>
		/// <param name="graph">The graph whose edge layout is to be reset.</param>
		/// <param name="resetPorts">When true the ports are reset, when false only the path is reset</param>
		public static void ResetPaths(LayoutGraph graph, bool resetPorts = true)
		{
			IEdgeCursor edgeCursor;
			Edge edge;
			if (resetPorts)
			{
				edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					edge = edgeCursor.Edge;
					graph.SetSourcePointRel(edge, LayoutGraphUtilities.OriginPoint);
					graph.SetTargetPointRel(edge, LayoutGraphUtilities.OriginPoint);
					graph.SetPoints(edge, LayoutGraphUtilities.EmptyPath);
					edgeCursor.Next();
				}
			}
			else
			{
				var edgeCursor2 = graph.GetEdgeCursor();
				while (edgeCursor2.Ok)
				{
					graph.SetPoints(edgeCursor2.Edge, LayoutGraphUtilities.EmptyPath);
					edgeCursor2.Next();
				}
			}
		}

		/// <summary>
		/// Removes all bends of the given edge. If resetPorts is true, the ports
		/// are moved to the centers of the source and target nodes as well.
		/// </summary>
		/// <param name="graph">The graph containing the edge.</param>
		/// <param name="edge">The edge whose layout is to be reset.</param>
		/// <param name="resetPorts">When true the ports are reset, when false only the path is reset</param>
		public static void ResetPath(LayoutGraph graph, Edge edge, bool resetPorts = true)
		{
			if (resetPorts)
			{
				graph.SetSourcePointRel(edge, OriginPoint);
				graph.SetTargetPointRel(edge, OriginPoint);
			}
			graph.SetPoints(edge, EmptyPath);
		}

		/// <summary>
		/// Removes all possible duplicate bend coordinates from the layouts of the edges of the graph.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the edges.</param>
		public static void RemoveDuplicateBends(LayoutGraph graph)
		{
			var edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				RemoveDuplicateBends(graph, edgeCursor.Edge);
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Removes all possible duplicate bend coordinates from the layout of the specified Edge.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the edge.</param>
		/// <param name="edge">The Edge whose layout is to be checked for duplicate bend coordinates.</param>
		public static void RemoveDuplicateBends(LayoutGraph graph, Edge edge)
		{
			var edgeLayout = graph.GetEdgeLayout(edge);
			var flag = false;
			var previousPoint = graph.GetSourcePointAbs(edge);
			if (edgeLayout.PointCount() > 0)
			{
				for (var index = 0; index < edgeLayout.PointCount(); ++index)
				{
					var point = edgeLayout.GetPoint(index);
					// A pass that only detects duplicates runs first, so that the path list is
					// built and replaced only when a duplicate exists. The last bend is compared
					// with the target point as well.
					if (previousPoint.Equals(point))
					{
						flag = true;
						break;
					}
					previousPoint = point;
				}
				if (flag || previousPoint.Equals(graph.GetTargetPointAbs(edge)))
				{
					var pathList = graph.GetPathList(edge);
					var previousInfo = pathList.FirstCell.Info;
					// The last cell is checked too, so a last bend equal to the target point goes;
					// two end points always stay. Because previousInfo is taken from the removed
					// cell, a run of equal points is reduced to one.
					for (var listCell = pathList.FirstCell.Succ(); listCell != null; listCell = listCell.Succ())
					{
						if (listCell.Info.Equals(previousInfo) && pathList.Count > 2)
						{
							pathList.RemoveCell(listCell);
						}
						previousInfo = listCell.Info;
					}
					graph.SetPath(edge, pathList);
				}
			}
		}

		/// <summary>
		/// Moves the bends of the specified Edge by the specified offset.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the edge.</param>
		/// <param name="edge">The edge to move.</param>
		/// <param name="dx">The offset in the x-axis.</param>
		/// <param name="dy">The offset in the y-axis.</param>
		public static void MoveEdge(LayoutGraph graph, Edge edge, double dx, double dy)
		{
			var edgeLayout = graph.GetEdgeLayout(edge);
			for (var index = edgeLayout.PointCount() - 1; index >= 0; --index)
			{
				var point = edgeLayout.GetPoint(index);
				edgeLayout.SetPoint(index, point.X + dx, point.Y + dy);
			}
		}

		/// <summary>
		/// Moves the bends of the edges of the specified cursor by the specified offset.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the edges.</param>
		/// <param name="edges">The cursor containing the edges to move.</param>
		/// <param name="dx">The offset in the x-axis.</param>
		/// <param name="dy">The offset in the y-axis.</param>
		public static void MoveEdges(LayoutGraph graph, IEdgeCursor edges, double dx, double dy)
		{
			while (edges.Ok)
			{
				var edgeLayout = graph.GetEdgeLayout(edges.Edge);
				for (var index = edgeLayout.PointCount() - 1; index >= 0; --index)
				{
					var point = edgeLayout.GetPoint(index);
					edgeLayout.SetPoint(index, point.X + dx, point.Y + dy);
				}
				edges.Next();
			}
		}

		/// <summary>
		/// Moves the specified Node by the specified offset.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the node.</param>
		/// <param name="node">The node to move.</param>
		/// <param name="dx">The offset in the x-axis.</param>
		/// <param name="dy">The offset in the y-axis.</param>
		public static void MoveNode(LayoutGraph graph, Node node, double dx, double dy)
		{
			var nodeLayout = graph.GetNodeLayout(node);
			nodeLayout.SetLocation(nodeLayout.X + dx, nodeLayout.Y + dy);
		}

		/// <summary>
		/// Moves the nodes of the specified cursor by the specified offset.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the nodes.</param>
		/// <param name="nodes">The cursor containing the nodes to move.</param>
		/// <param name="dx">The offset in the x-axis.</param>
		/// <param name="dy">The offset in the y-axis.</param>
		public static void MoveNodes(LayoutGraph graph, INodeCursor nodes, double dx, double dy)
		{
			while (nodes.Ok)
			{
				var nodeLayout = graph.GetNodeLayout(nodes.Node);
				nodeLayout.SetLocation(nodeLayout.X + dx, nodeLayout.Y + dy);
				nodes.Next();
			}
		}

		/// <summary>
		/// Moves the subgraph induced by the given edges by the specified offset.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the subgraph.</param>
		/// <param name="edges">The cursor containing the edges of the subgraph.</param>
		/// <param name="dx">The offset in the x-axis.</param>
		/// <param name="dy">The offset in the y-axis.</param>
		public static void MoveSubgraph(LayoutGraph graph, IEdgeCursor edges, double dx, double dy)
		{
		    // Each node touched by more than one edge is moved only once, because it is collected
		    // in a set.
		    IObjectSet nodeSet = new HashSet();
			Edge edge;
			while (edges.Ok)
			{
				edge = edges.Edge;
				nodeSet.TryAdd(edge.Source);
				nodeSet.TryAdd(edge.Target);
				MoveEdge(graph, edge, dx, dy);
				edges.Next();
			}
			var nodeIterator = CollectionExtensions.AsIterator<object>(nodeSet);
			while (nodeIterator.IsEnabled())
			{
				MoveNode(graph, (Node) nodeIterator.GetValue(), dx, dy);
			}
		}

		/// <summary>
		/// Moves the subgraph induced by the given nodes by the specified offset.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the subgraph.</param>
		/// <param name="nodes">The cursor containing the nodes of the subgraph.</param>
		/// <param name="dx">The offset in the x-axis.</param>
		/// <param name="dy">The offset in the y-axis.</param>
		public static void MoveSubgraph(LayoutGraph graph, INodeCursor nodes, double dx, double dy)
		{
		    IObjectSet nodeSet = new HashSet();
			Node node;
			while (nodes.Ok)
			{
				node = nodes.Node;
				MoveNode(graph, node, dx, dy);
				nodeSet.TryAdd(node);
				nodes.Next();
			}
			var edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				// Only edges with both ends in the set are moved. Edges leaving the set keep their
				// bends.
				if (nodeSet.Contains(edge.Source) && nodeSet.Contains(edge.Target))
				{
					MoveEdge(graph, edge, dx, dy);
				}
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Calculates and returns the bounding box covering the given nodes and edges.
		/// </summary>
		/// <param name="graph">The LayoutGraph whose bounding box shall be calculated.</param>
		/// <param name="nodes">The cursor containing the nodes to consider.</param>
		/// <param name="edges">The cursor containing the edges to consider.</param>
		/// <returns>The bounding box covering the given nodes and edges.</returns>
		public static Rectangle2D GetBoundingBox(LayoutGraph graph, INodeCursor nodes, IEdgeCursor edges)
		{
			var boundingBox = GetBoundingBox(graph, nodes);
			var boundingBox2 = GetBoundingBox(graph, edges);
			// A negative width marks an empty cursor, so an empty side does not add the point
			// (0,0) to the union.
			if (boundingBox.Width < 0.0)
			{
				return boundingBox2;
			}
			if (boundingBox2.Width < 0.0)
			{
				return boundingBox;
			}
			boundingBox.Add(boundingBox2);
			return boundingBox;
		}

		/// <summary>
		/// Calculates and returns the bounding box of the specified Node.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the node.</param>
		/// <param name="node">The Node to calculate the bounding box for.</param>
		/// <returns>A Rectangle2D covering the specified node.</returns>
		public static Rectangle2D GetBoundingBox([NotNull] LayoutGraph graph, [NotNull] Node node)
		{
			var nodeLayout = graph.GetLayout(node);
			return new Rectangle2D(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
		}

		/// <summary>
		/// Calculates and returns the bounding box covering the nodes of the given cursor.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the nodes.</param>
		/// <param name="nodes">The cursor containing the nodes.</param>
		/// <returns>
		/// A Rectangle2D covering the specified nodes. Returns [0,0,-1,-1] if the cursor is
		/// not valid.
		/// </returns>
		public static Rectangle2D GetBoundingBox([NotNull] LayoutGraph graph, INodeCursor nodes)
		{
			if (!nodes.Ok)
			{
				return new Rectangle2D(0.0, 0.0, -1.0, -1.0);
			}
			// The names do not match their roles. Here maximum and minimum hold the smallest X and
			// Y, and minimum2 and minimum3 hold the largest right and bottom.
			var maximum = double.MaxValue;
			var minimum = double.MaxValue;
			var minimum2 = double.MinValue;
			var minimum3 = double.MinValue;
			while (nodes.Ok)
			{
				var nodeLayout = graph.GetLayout(nodes.Node);
				maximum = System.Math.Min(maximum, nodeLayout.X);
				minimum = System.Math.Min(minimum, nodeLayout.Y);
				minimum2 = System.Math.Max(minimum2, nodeLayout.X + nodeLayout.Width);
				minimum3 = System.Math.Max(minimum3, nodeLayout.Y + nodeLayout.Height);
				nodes.Next();
			}
			return new Rectangle2D(maximum, minimum, minimum2 - maximum, minimum3 - minimum);
		}

		/// <summary>
		/// Returns the bounding box of the specified Edge.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the edge.</param>
		/// <param name="edge">The Edge to calculate the bounding box for.</param>
		/// <returns>A Rectangle2D covering the specified edge.</returns>
		public static Rectangle2D GetBoundingBox([NotNull] LayoutGraph graph, [NotNull] Edge edge)
		{
			var ypoint = graph.GetSourcePointAbs(edge);
			var maximum = ypoint.X;
			var maximum2 = ypoint.X;
			var minimum = ypoint.Y;
			var minimum2 = ypoint.Y;
			ypoint = graph.GetTargetPointAbs(edge);
			maximum = System.Math.Min(maximum, ypoint.X);
			maximum2 = System.Math.Max(maximum2, ypoint.X);
			minimum = System.Math.Min(minimum, ypoint.Y);
			minimum2 = System.Math.Max(minimum2, ypoint.Y);
			var edgeLayout = graph.GetLayout(edge);
			for (var index = edgeLayout.PointCount() - 1; index >= 0; --index)
			{
				ypoint = edgeLayout.GetPoint(index);
				maximum = System.Math.Min(maximum, ypoint.X);
				maximum2 = System.Math.Max(maximum2, ypoint.X);
				minimum = System.Math.Min(minimum, ypoint.Y);
				minimum2 = System.Math.Max(minimum2, ypoint.Y);
			}
			return new Rectangle2D(maximum, minimum, maximum2 - maximum, minimum2 - minimum);
		}

		/// <summary>
		/// Returns the bounding box of all edges covered by the provided cursor.
		/// </summary>
		/// <param name="graph">The LayoutGraph containing the edges.</param>
		/// <param name="edges">The cursor containing the edges.</param>
		/// <returns>
		/// A Rectangle2D covering the edges. Returns [0,0,-1,-1] if the cursor is not valid.
		/// </returns>
		public static Rectangle2D GetBoundingBox([NotNull] LayoutGraph graph, IEdgeCursor edges)
		{
			if (!edges.Ok)
			{
				return new Rectangle2D(0.0, 0.0, -1.0, -1.0);
			}
			// The box starts at the first source point. Each edge then adds its bends, source
			// point and target point.
			var ypoint = graph.GetSourcePointAbs(edges.Edge);
			var maximum = ypoint.X;
			var maximum2 = ypoint.X;
			var minimum = ypoint.Y;
			var minimum2 = ypoint.Y;
			while (edges.Ok)
			{
				var edge = edges.Edge;
				var edgeLayout = graph.GetLayout(edge);
				for (var index = edgeLayout.PointCount() - 1; index >= 0; --index)
				{
					ypoint = edgeLayout.GetPoint(index);
					maximum = System.Math.Min(maximum, ypoint.X);
					maximum2 = System.Math.Max(maximum2, ypoint.X);
					minimum = System.Math.Min(minimum, ypoint.Y);
					minimum2 = System.Math.Max(minimum2, ypoint.Y);
				}
				ypoint = graph.GetSourcePointAbs(edge);
				maximum = System.Math.Min(maximum, ypoint.X);
				maximum2 = System.Math.Max(maximum2, ypoint.X);
				minimum = System.Math.Min(minimum, ypoint.Y);
				minimum2 = System.Math.Max(minimum2, ypoint.Y);
				ypoint = graph.GetTargetPointAbs(edge);
				maximum = System.Math.Min(maximum, ypoint.X);
				maximum2 = System.Math.Max(maximum2, ypoint.X);
				minimum = System.Math.Min(minimum, ypoint.Y);
				minimum2 = System.Math.Max(minimum2, ypoint.Y);
				edges.Next();
			}
			return new Rectangle2D(maximum, minimum, maximum2 - maximum, minimum2 - minimum);
		}

		/// <summary>
		/// Retrieves the bounding box of the given nodes and edges, optionally including their labels.
		/// </summary>
		/// <param name="graph">The LayoutGraph to calculate the bounding box for.</param>
		/// <param name="nodes">The cursor containing the nodes to consider.</param>
		/// <param name="edges">The cursor containing the edges to consider.</param>
		/// <param name="includeLabels">Determines if node and edge labels are included in the bounding box calculation.</param>
		/// <returns>A Rectangle2D covering the given nodes and edges.</returns>
		public static Rectangle2D GetBoundingBox(LayoutGraph graph, INodeCursor nodes, IEdgeCursor edges, bool includeLabels)
		{
			return GetBoundingBox(graph, nodes, edges, includeLabels, includeLabels);
		}

		private static Rectangle2D GetBoundingBox(LayoutGraph graph, INodeCursor nodes, IEdgeCursor edges, bool includeNodeLabels, bool includeEdgeLabels)
		{
			var boundingBox = GetBoundingBox(graph, nodes, edges);
			if (includeNodeLabels)
			{
				// The cursors were used up by the box calculation above, so each is rewound before
				// the labels are added.
				nodes.ToFirst();
				while (nodes.Ok)
				{
					var nodeLabelLayout = graph.GetNodeLabelLayout(nodes.Node);
					var getLayout = graph.GetLayout(nodes.Node);
					if (nodeLabelLayout != null && nodeLabelLayout.Length > 0)
					{
						for (var index = 0; index < nodeLabelLayout.Length; ++index)
						{
							var boundingBox2 = nodeLabelLayout[index].LabelModel.GetLabelPlacement(nodeLabelLayout[index].OrientedBox.Size, getLayout, nodeLabelLayout[index].ModelParameter).BoundingBox;
							boundingBox.Add(boundingBox2.X, boundingBox2.Y);
							boundingBox.Add(boundingBox2.X + boundingBox2.Width, boundingBox2.Y + boundingBox2.Height);
						}
					}
					nodes.Next();
				}
			}
			if (includeEdgeLabels)
			{
				edges.ToFirst();
				while (edges.Ok)
				{
					var edgeLabelLayout = graph.GetEdgeLabelLayout(edges.Edge);
					var getLayout2 = graph.GetEdgeLayout(edges.Edge);
					var getLayout3 = graph.GetNodeLayout(edges.Edge.Source);
					var getLayout4 = graph.GetNodeLayout(edges.Edge.Target);
					if (edgeLabelLayout != null && edgeLabelLayout.Length > 0)
					{
						for (var index = 0; index < edgeLabelLayout.Length; ++index)
						{
							var boundingBox2 = edgeLabelLayout[index].LabelModel.GetLabelPlacement(edgeLabelLayout[index].OrientedBox.Size, getLayout2, getLayout3, getLayout4, edgeLabelLayout[index].ModelParameter).BoundingBox;
							boundingBox.Add(boundingBox2.X, boundingBox2.Y);
							boundingBox.Add(boundingBox2.X + boundingBox2.Width, boundingBox2.Y + boundingBox2.Height);
						}
					}
					edges.Next();
				}
			}
			return boundingBox;
		}

		/// <summary>
		/// Retrieves the bounding box of the given nodes and edges, optionally including their labels
		/// and the node halos.
		/// </summary>
		/// <param name="graph">The LayoutGraph to calculate the bounding box for.</param>
		/// <param name="nodes">The cursor containing the nodes to consider.</param>
		/// <param name="edges">The cursor containing the edges to consider.</param>
		/// <param name="includeNodeLabels">Determines if node labels are included.</param>
		/// <param name="includeEdgeLabels">Determines if edge labels are included.</param>
		/// <param name="includeHalos">Determines if node halos are included.</param>
		/// <returns>A Rectangle2D covering the given nodes and edges.</returns>
		public static Rectangle2D GetBoundingBox(LayoutGraph graph, INodeCursor nodes, IEdgeCursor edges,
			bool includeNodeLabels, bool includeEdgeLabels, bool includeHalos = false)
		{
			var boundingBox = GetBoundingBox(graph, nodes, edges, includeNodeLabels, includeEdgeLabels);
		    
			if (includeHalos && NodeHalo.HasHalos(graph))
			{
			    nodes.ToFirst();
			    while (nodes.Ok)
				{
				    var node = nodes.Node;
				    var halo = NodeHalo.GetHalo(graph, node);
					// Nodes with a zero halo add nothing beyond their layout.
					if (!NodeHalo.ZeroHalo.Equals(halo))
					{
						var nodeLayout = graph.GetLayout(node);
						boundingBox.Add(nodeLayout.X - halo.left, nodeLayout.Y - halo.Top);
						boundingBox.Add(nodeLayout.X + nodeLayout.Width + halo.right, nodeLayout.Y + nodeLayout.Height + halo.bottom);
					}
					nodes.Next();
				}
			}
			return boundingBox;
		}
		
		/// <summary>
		/// Returns the topleft corner of the label placement as calculated
		/// from the given label size, node layout, and model specific parameter under
		/// the provided <code>INodeLabelLayoutModel</code> instance.
		/// </summary>
		/// <param name="model">The instance of INodeLabelLayoutModel to use.</param>
		/// <param name="labelSize">The instance of YDimension specifying the size of the label.</param>
		/// <param name="nodeLayout">The instance of INodeLayout specifying the layout of the node the label is associated to.</param>
		/// <param name="param">The instance of some label model specific parameter.</param>
		/// <returns>
		/// A YPoint representing the placement of a label with respect to its associated node.
		/// </returns>
		public static YPoint GetLabelPlacement(INodeLabelLayoutModel model,
			YDimension labelSize, INodeLayout nodeLayout,
			object param)
		{
			return model.GetLabelPlacement(labelSize, nodeLayout, param).BoundingBox.Location;
		}

		/// <summary>
		/// Returns the topleft corner of the label placement as calculated
		/// from the given label size, edge layout, and model specific parameter under
		/// the provided <code>IEdgeLabelLayoutModel</code> instance.
		/// </summary>
		/// <param name="model">The instance of IEdgeLabelLayoutModel to use.</param>
		/// <param name="labelSize">The instance of YDimension specifying the size of the label.</param>
		/// <param name="edgeLayout">The instance of IEdgeLayout specifying the layout of the edge the label is associated to.</param>
		/// <param name="sourceLayout">The instance of INodeLayout specifying the layout of the edge's source node.</param>
		/// <param name="targetLayout">The instance of INodeLayout specifying the layout of the edge's target node.</param>
		/// <param name="param">The instance of some label model specific parameter.</param>
		/// <returns>A YPoint representing the placement of a label with respect to its associated edge.</returns>
		public static YPoint GetLabelPlacement(IEdgeLabelLayoutModel model,
			YDimension labelSize, IEdgeLayout edgeLayout,
			INodeLayout sourceLayout, INodeLayout targetLayout,
			object param)
		{
			return model.GetLabelPlacement(labelSize, edgeLayout, sourceLayout,
				targetLayout, param).BoundingBox.Location;
		}

		/// <summary>
		/// Resets the ports of the edges in the given graph to <code>(0,0)</code>, thereby
		/// making the connection point the centers of the source and target node.
		/// </summary>
		/// <param name="graph">
		/// The LayoutGraph whose edge ports shall be reset.
		/// </param>
		public static void ResetPorts(LayoutGraph graph)
		{
			var location = YPoint.Origin;
			var edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				graph.SetSourcePointRel(edge, location);
				graph.SetTargetPointRel(edge, location);
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Returns the edge path of the given edge clipped onto the bounds of its source and target
		/// node.
		/// </summary>
		/// <param name="graph">The graph the edge belongs to.</param>
		/// <param name="edge">The Edge whose edge path shall be clipped.</param>
		/// <returns>The clipped path of the edge.</returns>
		public static YPointPath ClipEdgePathOnBounds(LayoutGraph graph, Edge edge)
		{
			return ClipEdgePathOnBounds(graph.GetLayout(edge), graph.GetLayout(edge.Source),
				graph.GetLayout(edge.Target), 0.0);
		}

		/// <summary>
		/// Returns the edge path of the given edge clipped onto the bounds of its source and target
		/// node enlarged by the specified inset.
		/// </summary>
		/// <param name="edge">The edge path to clip.</param>
		/// <param name="source">The source node.</param>
		/// <param name="target">The target node.</param>
		/// <param name="inset">The amount to enlarge the bounds of the nodes.</param>
		/// <returns>
		/// A path which results from clipping the edge path with the source and target node bound
		/// rectangles.
		/// </returns>
		public static YPointPath ClipEdgePathOnBounds(IEdgeLayout edge, INodeLayout source, INodeLayout target, double inset = 0.0)
		{
			var v1 = new YPoint(source.X - inset, source.Y - inset);
		    var dim1 = new YDimension(source.Width + 2.0 * inset, source.Height + 2.0 * inset);
			var v2 = new YPoint(target.X - inset, target.Y - inset);
		    var dim2 = new YDimension(target.Width + 2.0 * inset, target.Height + 2.0 * inset);
			var list = new List<object>(edge.PointCount() + 2);
			
		    // Ports are relative to the node center, so each absolute end point is the port plus
		    // the center of the enlarged box.
		    var v3 = new YPoint(edge.SourcePoint.X + v1.X + dim1.Width / 2.0,
						  edge.SourcePoint.Y + v1.Y + dim1.Height / 2.0);
			list.Add(v3);
			for (var index = 0; index < edge.PointCount(); ++index)
			{
				list.Add(edge.GetPoint(index));
			}
			var ypoint = new YPoint(edge.TargetPoint.X + v2.X + dim2.Width / 2.0,
							  edge.TargetPoint.Y + v2.Y + dim2.Height / 2.0);
			list.Add(ypoint);
			return ClipEdgePath(list, v1, dim1, v2, dim2);
		}

		/// <summary>
		/// Returns a path built from the points of a given path which are clipped onto the given
		/// source and target rectangle.
		/// </summary>
		/// <param name="path">The path to clip.</param>
		/// <param name="sourceBox">The source bound rectangle onto which the path shall be clipped.</param>
		/// <param name="targetBox">The target bound rectangle onto which the path shall be clipped.</param>
		/// <returns>
		/// A path which results from clipping the original path with the given source and target
		/// bound rectangles.
		/// </returns>
		public static YPointPath ClipPathOnBounds(YPointPath path, YRectangle sourceBox, YRectangle targetBox)
		{
			var list1 = new List<object>(path.Length());
			var cursor = path.Cursor();
			while (cursor.Ok)
			{
				list1.Add(cursor.Current);
				cursor.Next();
			}
			return ClipEdgePath(list1, sourceBox.Location, sourceBox, targetBox.Location, targetBox);
		}

		/// <summary>
		/// Clips the given point list at the bounds of the source and target box. Points inside the
		/// boxes are dropped and replaced by the intersection with the box border.
		/// If all points are inside the source box, an empty path is returned.
		/// </summary>
		private static YPointPath ClipEdgePath(List<object> edge, YPoint sourcePos, YDimension sourceSize, YPoint targetPos, YDimension targetSize)
		{
			var values = new List<object>();
			var firstOutside = 0;
			// Skip the leading points that lie inside the source box; if every point is inside,
			// there is nothing outside to keep and an empty path is returned.
			while (IsInBounds(sourcePos, sourceSize, (YPoint)edge[firstOutside]))
			{
				++firstOutside;
				if (firstOutside == edge.Count)
				{
					return new YPointPath();
				}
			}
			// Only when at least one point was dropped is the segment from the last inside point
			// to the first outside point cut at the source border, so that the path starts on the
			// node boundary.
			if (firstOutside > 0)
			{
				values.Add(ClipOnBounds(sourcePos, sourceSize, (YPoint)edge[firstOutside - 1], (YPoint)edge[firstOutside]));
			}
			// Scan backwards for the last point outside the target box, but never past
			// firstOutside, so the kept range firstOutside..lastOutside is never reversed.
			var lastOutside = edge.Count - 1;
			for (; lastOutside >= firstOutside; --lastOutside)
			{
				if (!IsInBounds(targetPos, targetSize, (YPoint) edge[lastOutside]))
				{
					break;
				}
			}
			for (var index = firstOutside; index <= lastOutside; ++index)
			{
				values.Add(edge[index]);
			}
			// No trailing point was inside the target box, so the path already ends outside it and
			// needs no clipped end point.
			if (lastOutside == edge.Count - 1)
			{
				return new YPointPath(values);
			}
			if (values.Count > 0)
			{
				// The clip starts from the first inside target point and aims back at the last
				// kept point, because ClipOnBounds expects its first point to lie inside the box.
				values.Add(ClipOnBounds(targetPos, targetSize, (YPoint)edge[lastOutside + 1], (YPoint)values[values.Count - 1]));
			}
			else
			{
				// No point lies outside both boxes (the path only passes from the source box into
				// the target box), so the unclipped input list is returned.
				values = edge;
			}
			return new YPointPath(values);
		}

		/// <summary>
		/// Returns whether an edge is outside of its source and target node.
		/// </summary>
		public static bool IsEdgeOutsideNodes(LayoutGraph graph, Edge edge)
		{
			return IsEdgeOutsideNodes(graph.GetLayout(edge), graph.GetLayout(edge.Source), graph.GetLayout(edge.Target), 0.0);
		}

		/// <summary>
		/// Returns whether an edge is outside of its source and target node.
		/// </summary>
		/// <param name="edge">The edge to test.</param>
		/// <param name="source">The source node of the edge.</param>
		/// <param name="target">The target node of the edge.</param>
		/// <param name="halo">The halo to be considered inside the node bounds.</param>
		/// <returns>
		/// Whether the given edge path is at least partially outside the bounds
		/// of its source and target node rectangles.
		/// </returns>
		public static bool IsEdgeOutsideNodes(IEdgeLayout edge, INodeLayout source, INodeLayout target, double halo)
		{
			var sourceLocation = new YPoint(source.X - halo, source.Y - halo);
		    var sourceSize = new YDimension(source.Width + 2.0 * halo, source.Height + 2.0 * halo);
			var targetLocation = new YPoint(target.X - halo, target.Y - halo);
		    var targetSize = new YDimension(target.Width + 2.0 * halo, target.Height + 2.0 * halo);
			var list1 = new List<object>(edge.PointCount() + 2);
		    var item = new YPoint(edge.SourcePoint.X + sourceLocation.X + sourceSize.Width / 2.0,
				edge.SourcePoint.Y + sourceLocation.Y + sourceSize.Height / 2.0);
			list1.Add(item);
			for (var index = 0; index < edge.PointCount(); ++index)
			{
				list1.Add(edge.GetPoint(index));
			}
			var point = new YPoint(edge.TargetPoint.X + targetLocation.X + targetSize.Width / 2.0,
							  edge.TargetPoint.Y + targetLocation.Y + targetSize.Height / 2.0);
			list1.Add(point);
			var item2 = (YPoint)list1[0];
			var item3 = (YPoint)list1[list1.Count - 1];
			if (!IsInBounds(sourceLocation, sourceSize, item2))
			{
				// If an end point lies outside its node box, the node center is added to the path.
				// A port outside the node then still makes the path start inside it.
				list1.Insert(0, new YPoint(sourceLocation.X + sourceSize.Width / 2.0, sourceLocation.Y + sourceSize.Height / 2.0));
			}
			if (!IsInBounds(targetLocation, targetSize, item3))
			{
				list1.Add(new YPoint(targetLocation.X + targetSize.Width / 2.0, targetLocation.Y + targetSize.Height / 2.0));
			}
			var flag = false;
			var flag2 = false;
			for (var i = 0; i < list1.Count; ++i)
			{
				var v1 = (YPoint)list1[i];
				if (!IsInBounds(sourceLocation, sourceSize, v1))
				{
					flag = true;
				}
				if (!IsInBounds(targetLocation, targetSize, v1))
				{
					flag2 = true;
				}
			}
			// The edge counts as outside only if some point is outside the source box and some
			// point is outside the target box.
			return flag2 & flag;
		}

		/// <summary>
		/// Clips the edge paths onto the bounding boxes of their source and target nodes.
		/// </summary>
		/// <param name="graph">The graph whose edge paths shall be clipped.</param>
		public static void ClipEdgesOnBounds(LayoutGraph graph)
		{
			var edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				ClipEdgeOnBounds(graph, edge);
				edgeCursor.Next();
			}
		}

		/// <summary>
		/// Clips the layout of a given edge onto the bounding boxes of its source and target nodes.
		/// </summary>
		/// <param name="graph">The graph containing the edge to clip.</param>
		/// <param name="edge">The edge whose layout shall be clipped.</param>
		public static void ClipEdgeOnBounds(LayoutGraph graph, Edge edge)
		{
			var points = ClipEdgePathOnBounds(graph, edge).ToList();
			// An empty clipped path leaves the edge unchanged. Otherwise the first and last
			// clipped points become the ports, and the rest become the bends.
			if (!CollectionExtensions.IsEmptyCollection<object>(points))
			{
				graph.SetSourcePointAbs(edge, (YPoint)points[0]);
				graph.SetTargetPointAbs(edge, (YPoint)points[points.Count - 1]);
				CollectionExtensions.TakeAt<object>(points, points.Count - 1);
				CollectionExtensions.TakeAt<object>(points, 0);
				graph.SetPoints(edge, new YPointPath(points));
			}
		}

		/// <summary>
		/// Returns a text listing the coordinates of the bends of the given edge, one per line.
		/// </summary>
		public static string EdgeLayoutString(LayoutGraph graph, Edge edge)
		{
			var builder = new StringBuilder();
			var cursor = graph.GetPoints(edge).Cursor();
			while (cursor.Ok)
			{
				var point = (YPoint) cursor.Current;
				builder.Append("X: " + point.X.ToString() + " Y: " + point.Y.ToString() + "\n");
				cursor.Next();
			}
			return builder.ToString();
		}

		/// <summary>
		/// Rounds the location and size of the given node to integer values.
		/// </summary>
		public static void RoundNodeLayout(LayoutGraph graph, Node node)
		{
			var size = graph.GetSize(node);
			graph.SetSize(node, RoundValue(size));
			var location = graph.GetLocation(node);
			graph.SetLocation(node, RoundValue(location));
		}

		/// <summary>
		/// Rounds the bends and ports of the given edge to integer values.
		/// </summary>
		public static void RoundEdgeLayout(LayoutGraph graph, Edge edge)
		{
			var points = graph.GetPoints(edge).ToList();
			var roundedPoints = new List<object>(points.Count);
			for (var index = 0; index < points.Count; ++index)
			{
				roundedPoints.Add(RoundValue((YPoint) points[index]));
			}
			graph.SetPoints(edge, new YPointPath(roundedPoints));
			graph.SetSourcePointRel(edge, RoundValue(graph.GetSourcePointRel(edge)));
			graph.SetTargetPointRel(edge, RoundValue(graph.GetTargetPointRel(edge)));
		}

		/// <summary>
		/// Rounds the layouts of all edges and nodes of the given graph to integer values.
		/// </summary>
		public static void RoundLayout(LayoutGraph graph)
		{
			var edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				RoundEdgeLayout(graph, edgeCursor.Edge);
				edgeCursor.Next();
			}
			var nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				RoundNodeLayout(graph, nodeCursor.Node);
				nodeCursor.Next();
			}
		}

		/// <summary>
		/// Routes the second edge parallel to the first edge at the given distance.
		/// </summary>
		/// <param name="graph">The graph containing both edges.</param>
		/// <param name="edge1">The edge whose path serves as reference.</param>
		/// <param name="edge2">The edge that is routed parallel to the reference edge.</param>
		/// <param name="lineDistance">The distance between the two edge paths.</param>
		/// <param name="joinEnds">Whether the parallel path starts and ends at the end points of the reference edge.</param>
		/// <param name="absJoinDist">The absolute length of the joining segments.</param>
		/// <param name="relJoinDist">The length of the joining segments relative to the length of the end segments.</param>
		public static void RouteEdgesParallel([NotNull] LayoutGraph graph, [NotNull] Edge edge1, [NotNull] Edge edge2,
			double lineDistance, bool joinEnds = false, double absJoinDist = 0.0, double relJoinDist = 0.0)
		{
			var pointCount = graph.GetPath(edge1).Length();
			var points = new YPoint[pointCount];
			YPoint sourcePoint, targetPoint;
			var count = 0;
			var cursor = graph.GetPath(edge1).Cursor();
			while (cursor.Ok)
			{
				var point = (YPoint) cursor.Current;
				// Consecutive duplicate points are skipped, and a point collinear with the two
				// before it replaces the last one, so points[] holds only real corners. For
				// example (0,0),(5,0),(10,0),(10,5) shrinks to (0,0),(10,0),(10,5).
				if (count <= 0 || !point.Equals(points[count - 1]))
				{
					if (count > 1 && Geom.Collinear(points[count - 2], points[count - 1], point))
					{
						points[count - 1] = new YPoint(point.X, point.Y);
					}
					else
					{
						points[count] = new YPoint(point.X, point.Y);
						count++;
					}
				}
				cursor.Next();
			}
			pointCount = count;
			// A reference path with fewer than two distinct points, or one shorter than Epsilon,
			// has no direction to offset from; the second edge gets a straight center-to-center
			// route instead.
			if (pointCount < 2 || (pointCount == 2 && YPoint.Distance(points[0], points[1]) < Epsilon))
			{
				ResetPath(graph, edge2, true);
				return;
			}

			var bends = new YList();
			var firstDirection = new YVector(points[1], points[0]);
			// The offset is the unit normal of the first segment scaled by lineDistance, so the
			// sign of lineDistance picks the side of the reference path.
			var firstOffset = YVector.OrthoNormal(firstDirection);
			firstOffset.Scale(lineDistance);
			var segmentEnd = YVector.Add(points[1], firstOffset);
			if (joinEnds)
			{
				var joinVector = new YVector(firstDirection);
				var addJoinPoint = true;
				var length = joinVector.Length();
				// The join length is relJoinDist times the end segment length plus absJoinDist,
				// taken as a fraction of that length. With length 100, rel 0.1 and abs 5 the
				// factor is 0.15. On a single segment it is capped at 0.5 so the two joins cannot
				// cross in the middle.
				var factor = (relJoinDist * length + absJoinDist) / length;
				if (pointCount == 2 && factor > 0.5)
				{
					factor = 0.5;
				}
				joinVector.Scale(factor);
				joinVector.Add(firstOffset);
				if (pointCount > 2)
				{
					var nextOffset = YVector.OrthoNormal(new YVector(points[2], points[1]));
					nextOffset.Scale(lineDistance);
					var intersection = Geom.CalcIntersection(YVector.Add(points[1], firstOffset), YVector.Add(points[0], firstOffset),
						YVector.Add(points[2], nextOffset), YVector.Add(points[1], nextOffset));
					if (intersection != null)
					{
						var toIntersection = new YVector(intersection, points[0]);
						// When the join point would lie beyond the corner of the first two offset
						// segments, that corner is used as the end of the first offset segment and
						// the join bend is dropped, so the path does not fold back.
						if (joinVector.Length() > toIntersection.Length())
						{
							addJoinPoint = false;
							segmentEnd = intersection;
						}
					}
				}
				if (addJoinPoint)
				{
					bends.Add(YVector.Add(points[0], joinVector));
				}
				sourcePoint = points[0];
			}
			else
			{
				sourcePoint = YVector.Add(points[0], firstOffset);
			}

			var segmentStart = sourcePoint;
			// Each inner corner of the parallel path is where the previous offset segment meets
			// the next offset segment. Parallel segments give no intersection, and then no bend is
			// added.
			for (var i = 1; i < pointCount - 1; i++)
			{
				var offset = YVector.OrthoNormal(new YVector(points[i + 1], points[i]));
				offset.Scale(lineDistance);
				var start = YVector.Add(points[i], offset);
				var end = YVector.Add(points[i + 1], offset);
				var bend = Geom.CalcIntersection(segmentStart, segmentEnd, start, end);
				if (bend != null)
				{
					bends.Add(bend);
				}
				segmentStart = start;
				segmentEnd = end;
			}

			var lastDirection = new YVector(points[pointCount - 1], points[pointCount - 2]);
			var lastOffset = YVector.OrthoNormal(lastDirection);
			lastOffset.Scale(lineDistance);
			if (joinEnds)
			{
				var joinVector = new YVector(lastDirection);
				var addJoinPoint = true;
				var length = joinVector.Length();
				var factor = (relJoinDist * length + absJoinDist) / length;
				if (pointCount == 2 && factor > 0.5)
				{
					factor = 0.5;
					// On a single segment with a capped factor the end join is dropped and only
					// the start join bend is kept.
					addJoinPoint = false;
				}
				// The join at the target end runs back along the last segment, hence the negated
				// factor.
				joinVector.Scale(-factor);
				joinVector.Add(lastOffset);
				if (pointCount > 2)
				{
					var previousOffset = YVector.OrthoNormal(new YVector(points[pointCount - 2], points[pointCount - 3]));
					previousOffset.Scale(lineDistance);
					var intersection = Geom.CalcIntersection(YVector.Add(points[pointCount - 2], previousOffset), YVector.Add(points[pointCount - 3], previousOffset),
						YVector.Add(points[pointCount - 1], lastOffset), YVector.Add(points[pointCount - 2], lastOffset));
					if (intersection != null)
					{
						var toIntersection = new YVector(intersection, points[pointCount - 1]);
						if (joinVector.Length() > toIntersection.Length())
						{
							addJoinPoint = false;
						}
					}
				}
				if (addJoinPoint)
				{
					bends.Add(YVector.Add(points[pointCount - 1], joinVector));
				}
				targetPoint = points[pointCount - 1];
			}
			else
			{
				targetPoint = YVector.Add(points[pointCount - 1], lastOffset);
			}

			// Bends were built in the direction of edge1. If edge2 starts at the other node, the
			// bends are reversed and the end points are swapped.
			if (edge1.Source.Equals(edge2.Source))
			{
				graph.SetPoints(edge2, bends);
				graph.SetEndPointsAbs(edge2, sourcePoint, targetPoint);
				return;
			}
			bends.Reverse();
			graph.SetPoints(edge2, bends);
			graph.SetEndPointsAbs(edge2, targetPoint, sourcePoint);
		}

		/// <summary>
		/// Routes the given edges parallel to the reference edge, alternating between both sides
		/// with growing distance.
		/// </summary>
		/// <param name="graph">The graph containing the edges.</param>
		/// <param name="edge">The reference edge.</param>
		/// <param name="edges">The edges to route parallel to the reference edge.</param>
		/// <param name="lineDistance">The distance between neighboring edge paths.</param>
		/// <param name="adjustE1">Whether the reference edge is moved as well so that an odd number of edges is centered.</param>
		/// <param name="joinEnds">Whether the parallel paths start and end at the end points of the reference edge.</param>
		/// <param name="absJoinDist">The absolute length of the joining segments.</param>
		/// <param name="relJoinDist">The length of the joining segments relative to the length of the end segments.</param>
		public static void RouteEdgesParallel([NotNull] LayoutGraph graph, [NotNull] Edge edge, [NotNull] EdgeList edges,
			double lineDistance, bool adjustE1 = false, bool joinEnds = false, double absJoinDist = 0.0, double relJoinDist = 0.0)
		{
			var distance = lineDistance;
			var shift = 0.0;
			// With adjustE1 and an odd count, every offset is shifted by half a line distance, and
			// edge1 itself is moved by the same amount at the end, so the bundle is centered on
			// the old route.
			if (adjustE1 && edges.Count % 2 == 1)
			{
				shift -= lineDistance * 0.5;
			}
			var edgeCursor = edges.Edges();
			while (edgeCursor.Ok)
			{
				var parallelEdge = edgeCursor.Edge;
				RouteEdgesParallel(graph, edge, parallelEdge, distance + shift, joinEnds, absJoinDist, relJoinDist);
				// Offsets alternate between sides and grow after each pair. With lineDistance 10
				// the sequence is 10, -10, 20, -20, 30 and so on.
				if (distance < 0.0)
				{
					distance -= lineDistance;
				}
				distance = -distance;
				edgeCursor.Next();
			}
			if (adjustE1 && edges.Count % 2 == 1)
			{
				// Edge1 is used as its own reference here. The call reads edge1's current path
				// before it overwrites it.
				RouteEdgesParallel(graph, edge, edge, -lineDistance * 0.5, joinEnds, absJoinDist, relJoinDist);
			}
		}

		/// <summary>
		/// Removes the points from the given list that lie on the line through their neighbors.
		/// </summary>
		internal static YList RemoveCollinearPoints(YList points)
		{
			if (points.Count < 3)
			{
				return points;
			}
			var firstCell = points.FirstCell;
			var previous = (YPoint) firstCell.Info;
			var middleCell = firstCell.Succ();
			var middle = (YPoint) middleCell.Info;
			for (var cell = middleCell.Succ(); cell != null; cell = cell.Succ())
			{
				var next = (YPoint) cell.Info;
				// After a removal, previous stays unchanged so that the next point is tested
				// against the last kept corner rather than the removed one.
				if (IsCollinearRounded(previous, middle, next))
				{
					points.RemoveCell(middleCell);
				}
				else
				{
					previous = middle;
				}
				middleCell = cell;
				middle = next;
			}
			return points;
		}

		/// <summary>
		/// Checks whether the three points are collinear after rounding them to two decimal places.
		/// </summary>
		private static bool IsCollinearRounded(YPoint first, YPoint second, YPoint third)
		{
			// Coordinates are rounded to two decimal places before the orientation test, so points
			// that are only nearly collinear because of floating point noise still count as
			// collinear.
			var x1 = LangSupport.RoundToEven(first.X * RoundingFactor) / RoundingFactor;
			var y1 = LangSupport.RoundToEven(first.Y * RoundingFactor) / RoundingFactor;
			var x2 = LangSupport.RoundToEven(second.X * RoundingFactor) / RoundingFactor;
			var y2 = LangSupport.RoundToEven(second.Y * RoundingFactor) / RoundingFactor;
			var x3 = LangSupport.RoundToEven(third.X * RoundingFactor) / RoundingFactor;
			var y3 = LangSupport.RoundToEven(third.Y * RoundingFactor) / RoundingFactor;
			return Geom.Orientation(x1, y1, x2, y2, x3, y3) == 0;
		}

		/// <summary>
		/// Routes the given self-loop around the top left corner of its node.
		/// </summary>
		public static void RouteSelfLoop(LayoutGraph graph, Edge edge)
		{
			var bends = new List<object>();
			var location = graph.GetLocation(edge.Source);
			var size = graph.GetSize(edge.Source);
			// The port sits a quarter of the size in from the top-left corner. The loop leaves it
			// upward, passes 20 units outside the corner, and returns from the left.
			var port = new YPoint(location.X + size.Width / 4.0, location.Y + size.Height / 4.0);
			bends.Add(new YPoint(location.X + size.Width / 4.0, location.Y - 20.0));
			bends.Add(new YPoint(location.X - 20.0, location.Y - 20.0));
			bends.Add(new YPoint(location.X - 20.0, location.Y + size.Height / 4.0));
			graph.SetPoints(edge, new YPointPath(bends));
			graph.SetSourcePointAbs(edge, port);
			graph.SetTargetPointAbs(edge, port);
		}

		/// <summary>
		/// Assigns the reversed layout of the second edge to the first edge.
		/// </summary>
		public static void AssignReverseLayout(LayoutGraph graph, Edge edge1, Edge edge2)
		{
			graph.SetSourcePointAbs(edge1, graph.GetTargetPointAbs(edge2));
			graph.SetTargetPointAbs(edge1, graph.GetSourcePointAbs(edge2));
			graph.SetPoints(edge1, graph.GetPoints(edge2).CreateReverse());
		}

		/// <summary>
		/// Returns a text listing each node with its location, one per line.
		/// </summary>
		public static string GetNodePositions(LayoutGraph graph)
		{
			var builder = new StringBuilder("Node Positions:\n");
			var nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				builder.Append(nodeCursor.Node?.ToString() + " " + graph.GetLocation(nodeCursor.Node)?.ToString() + "\n");
				nodeCursor.Next();
			}
			return builder.ToString();
		}

		/// <summary>
		/// Moves all nodes to the origin and resets all edge paths and ports.
		/// </summary>
		internal static void ResetNodeLocations(LayoutGraph graph)
		{
			var nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				graph.SetLocation(nodeCursor.Node, new YPoint(0.0, 0.0));
				nodeCursor.Next();
			}
			ResetPaths(graph, true);
		}

		/// <summary> 
		/// Checks whether a point is within the bounds of a node rectangle.
		/// </summary>
		private static bool IsInBounds(YPoint nodeLocation, YDimension nodeSize, YPoint point)
		{
			// The bounds are inclusive, so a point on the border counts as inside.
			return point.X >= nodeLocation.X && point.Y >= nodeLocation.Y && point.X <= nodeLocation.X + nodeSize.Width && point.Y <= nodeLocation.Y + nodeSize.Height;
		}

		/// <summary>
		/// Clips the line segment defined by the points src and trg at the node rectangle, where src is
		/// inside the rectangle.
		/// </summary>
		private static YPoint ClipOnBounds(YPoint nodeLocation, YDimension nodeSize, YPoint src, YPoint trg)
		{
			var point2D = ClipOnBounds(nodeLocation.X, nodeLocation.Y, nodeSize.Width, nodeSize.Height, src.X, src.Y, trg.X, trg.Y, null);
			return new YPoint(point2D.xCoord, point2D.yCoord);
		}

		/// <summary>
		/// Clips the line segment defined by the points (src_x, src_y) and (trg_x, trg_y) at the node
		/// rectangle defined by the rectangle [(nx, ny), (nx + nw, ny + nh)] and returns the point at
		/// the node boundary.
		/// </summary>
		/// <remarks>
		/// If the point (src_x, src_y) is not contained in the rectangle, the point (src_x, src_y) is returned.
		/// </remarks>
		private static Point2D ClipOnBounds(double nx, double ny, double nw, double nh, double src_x, double src_y, double trg_x, double trg_y, Point2D result)
		{
			if (result == null)
			{
				result = new Point2D();
			}
			// If the source point lies outside the rectangle it is returned unchanged.
			if (src_x >= nx && src_y >= ny && src_x <= nx + nw && src_y <= ny + nh)
			{
				var num1 = trg_x - src_x;
				var num2 = trg_y - src_y;
				// Vertical and horizontal segments are handled first, which avoids dividing by a
				// zero slope. A zero-length segment ends up at the bottom border.
				if (num1 == 0.0)
				{
					if (num2 < 0.0)
					{
						result.xCoord = src_x;
						result.yCoord = ny;
						return result;
					}
					result.xCoord = src_x;
					result.yCoord = ny + nh;
					return result;
				}
				if (num2 == 0.0)
				{
					if (num1 < 0.0)
					{
						result.xCoord = nx;
						result.yCoord = src_y;
						return result;
					}
					result.xCoord = nx + nw;
					result.yCoord = src_y;
					return result;
				}
				// For other segments, num3 is the slope. The line is first intersected with the
				// side it heads toward (right side when num1 > 0, left side otherwise). If that
				// crossing lies above or below the rectangle, the top or bottom border is used
				// instead.
				var num3 = num2 / num1;
				double num4;
				if (num1 > 0.0)
				{
					num4 = src_y + num3 * (nx + nw - src_x);
					if (num4 < ny)
					{
						result.xCoord = src_x + (ny - src_y) / num3;
						result.yCoord = ny;
						return result;
					}
					if (num4 <= ny + nh)
					{
						result.xCoord = nx + nw;
						result.yCoord = num4;
						return result;
					}
					result.xCoord = src_x + (ny + nh - src_y) / num3;
					result.yCoord = ny + nh;
					return result;
				}
				var num5 = src_y + num3 * (nx - src_x);
				if (num5 < ny)
				{
					result.xCoord = src_x + (ny - src_y) / num3;
					result.yCoord = ny;
					return result;
				}
				if (num5 <= ny + nh)
				{
					result.xCoord = nx;
					result.yCoord = num5;
					return result;
				}
				result.xCoord = src_x + (ny + nh - src_y) / num3;
				result.yCoord = ny + nh;
				return result;
			}
			result.xCoord = src_x;
			result.yCoord = src_y;
			return result;
		}

		/// <summary>
		/// Rounds a point to integer values.
		/// </summary>
		private static YPoint RoundValue(YPoint point)
		{
			return new YPoint(RoundValue(point.X), RoundValue(point.Y));
		}

		/// <summary>
		/// Rounds a size to integer values.
		/// </summary>
		private static YDimension RoundValue(YDimension size)
		{
			return new YDimension(RoundValue(size.Width), RoundValue(size.Height));
		}

		private static double RoundValue(double value)
		{
			// This rounds halves upward. For example 2.5 becomes 3 and -2.5 becomes -2.
			return System.Math.Floor(value + 0.5);
		}

		/// <summary>
		/// Arranges the rectangles in a grid of equally sized cells.
		/// </summary>
		/// <param name="rectangles">The rectangles to be arranged.</param>
		/// <param name="finalRect">Receives the bounding box of the final arrangement; may be null.</param>
		/// <param name="aspectRatio">The aspect ratio (width/height) of the final grid.</param>
		/// <param name="gridSize">Receives the grid specifications, where <code>gridSize[0]</code>
		/// is the number of rows and <code>gridSize[1]</code> the number of columns.</param>
		internal static void ArrangeGridCells(Rectangle2D[] rectangles, Rectangle2D finalRect, double aspectRatio, int[] gridSize)
		{
			if (rectangles == null || rectangles.Length < 1)
			{
				if (finalRect != null)
				{
					finalRect.SetFrame(0d, 0d, 0d, 0d);
				}
				gridSize[1] = 0;
				gridSize[0] = 0;
				return;
			}
			var cellWidth = 0.0;
			var cellHeight = 0.0;
			for (var i = 0; i < rectangles.Length; ++i)
			{
				var rectangle = rectangles[i];
				cellWidth = System.Math.Max(cellWidth, rectangle.Width);
				cellHeight = System.Math.Max(cellHeight, rectangle.Height);
			}
			
			// Every cell is as large as the largest width and the largest height. The grid is
			// sized so that its width/height equals aspectRatio while covering n cells. For
			// example, 8 cells of 10x10 with ratio 2 give height 20 and width 40, so 4 columns and
			// 2 rows.
			var totalArea = cellWidth * cellHeight * rectangles.Length;
			var gridHeight = System.Math.Sqrt(totalArea / aspectRatio);
			var gridWidth = totalArea / gridHeight;
			
			var columnsFloor = System.Math.Max(1, LangSupport.TruncateToInt(System.Math.Floor(gridWidth / cellWidth)));
			var columnsCeiling = LangSupport.TruncateToInt(System.Math.Ceiling(gridWidth / cellWidth));
			var rowsFloor = LangSupport.TruncateToInt(System.Math.Ceiling((double) rectangles.Length / columnsFloor));
			var rowsCeiling = LangSupport.TruncateToInt(System.Math.Ceiling((double) rectangles.Length / columnsCeiling));
			int columns;
			int rows;
			// Both rounding choices for the column count are tried, and the one with fewer total
			// cells wins. A tie goes to the ceiling choice.
			if (columnsFloor * rowsFloor < columnsCeiling * rowsCeiling)
			{
				columns = columnsFloor;
				rows = rowsFloor;
			}
			else
			{
				columns = columnsCeiling;
				rows = rowsCeiling;
			}
		    var row = 0;
			var column = 0;
			var maxX = 0.0;
			var maxY = 0.0;
			// Wide cells are filled row by row. Otherwise cells are filled column by column.
			if (cellWidth > cellHeight)
			{
				for (var i = 0; i < rectangles.Length; ++i)
				{
					rectangles[i].SetFrame(column * cellWidth, row * cellHeight, rectangles[i].Width, rectangles[i].Height);
					maxX = System.Math.Max(maxX, rectangles[i].MaxX);
					maxY = System.Math.Max(maxY, rectangles[i].MaxY);
					++column;
					if (column >= columns)
					{
						++row;
						column = 0;
					}
				}
			}
			else
			{
				for (var j = 0; j < rectangles.Length; ++j)
				{
					rectangles[j].SetFrame(column * cellWidth, row * cellHeight, rectangles[j].Width, rectangles[j].Height);
					maxX = System.Math.Max(maxX, rectangles[j].MaxX);
					maxY = System.Math.Max(maxY, rectangles[j].MaxY);
					++row;
					if (row >= rows)
					{
						++column;
						row = 0;
					}
				}
			}
			if (finalRect != null)
			{
				finalRect.SetFrame(0.0, 0.0, maxX, maxY);
			}
			gridSize[0] = rows;
			gridSize[1] = columns;
		}

		/// <summary>
		/// Arrange rectangles so they array in a two dimensional grid. The grid is aligned
		/// starting at the top-left corner of the final rectangle.
		/// </summary>
		/// <param name="rectangles">The rectangles to arrange.</param>
		/// <param name="finalRect">The Rectangle that will contain all placed rectangles.</param>
		/// <param name="aspectRatio">The aspect ratio of the final layout.</param>
		/// <returns> A YDimension denoting the number of rows (YDimension.Width) 
		/// and rectangles per row (YDimension.Height).</returns>
		/// <exception cref="ArgumentException">If the aspect ratio is smaller or equal 0.</exception>
		public static YDimension ArrangeRectangleGrid(Rectangle2D[] rectangles, Rectangle2D finalRect, double aspectRatio)
		{
			if (aspectRatio <= 0.0)
			{
				throw new ArgumentException("The aspect ratio must be greater than 0");
			}
			int[] keys = new int[2];
			ArrangeGridCells(rectangles, finalRect, aspectRatio, keys);
			return new YDimension(keys[0], keys[1]);
		}

		/// <summary>
		/// Arrange rectangles so they array in a two dimensional grid using multiple rows/columns.
		/// </summary>
		/// <remarks>
		/// The grid is aligned starting at the top-left corner of the final rectangle.
		/// </remarks>
		/// <param name="rectangles">The rectangles to arrange.</param>
		/// <param name="finalRect">The Rectangle that will contain all placed rectangles.</param>
		/// <param name="preferredWidth">The maximum preferred width.</param>
		/// <param name="preferredHeight">The maximum preferred height.</param>
		/// <param name="compaction">Whether or not to use compaction. This will try to minimise the
		/// width of the resulting layout without increasing its height.</param>
		/// <param name="constraintMode">Specifies which value is fixed.</param>
		/// <param name="alignment">Specifies how to align the rectangles in rows</param>
		/// <returns>Returns the number of rows used in the layout.
		/// A value of 0 means that no arrangement fitting the preferred height was found or that
		/// no rectangles were given.</returns>
		public static int ArrangeRectangleMultiRows(Rectangle2D[] rectangles, Rectangle2D finalRect, double preferredWidth,
													double preferredHeight, bool compaction, MultiRowConstraint constraintMode, RowAlignment alignment = RowAlignment.Leading)
		{
			var rectCount = rectangles == null ? 0 : rectangles.Length;
			if (rectangles == null || rectCount < 1)
			{
				if (finalRect != null)
				{
					finalRect.SetFrame(0.0, 0.0, 0.0, 0.0);
				}
				return 0;
			}

			var totalArea = 0.0;
			var maxWidth = 0.0;
			var maxHeight = 0.0;
			var minWidth = double.MaxValue;
			var tempRects = new Rectangle2D[rectCount];
			
			for (var i = 0; i < rectCount; ++i)
			{
				var rectangle = rectangles[i];
				tempRects[i] = rectangle;
				var width = rectangle.Width;
				var height = rectangle.Height;
				totalArea += width * height;
				maxWidth = System.Math.Max(maxWidth, width);
				maxHeight = System.Math.Max(maxHeight, height);
				minWidth = System.Math.Min(minWidth, width);
			}
			// Rectangles are placed in descending height order, then descending width order. The
			// result arrays are indexed in this sorted order, not the caller's order.
			ArrayUtilities.SortArrayRange(tempRects, 0, rectCount, new SizeComparer());
			
			var resultXs = new double[rectCount];
			var resultYs = new double[rectCount];
			var tempStorage = new double[rectCount];
			var tempStorage2 = new double[rectCount];
			var tempStorage3 = new double[2];
			
			var finalWidth = 0.0;
			var finalHeight = 0.0;
			var resultWidth = 0.0;
			var resultHeight = 0.0;
			var rows = 0;
			
			var maxIterations = 50;
			if (constraintMode == MultiRowConstraint.Width)
			{
				var j = 0;
				var numRows = 0;
				while (j < rectCount)
				{
					// A zero used width means not even the first rectangle fit into
					// preferredWidth. That rectangle is then placed alone in its own row at x = 0,
					// so that progress is always made.
					j = RectRow(tempStorage3, tempRects, tempStorage, tempStorage2, new YDimension(preferredWidth, 0.0), 0.0, finalHeight, j, alignment);
					if (tempStorage3[0] == 0.0)
					{
						var rectangle = tempRects[j];
						tempStorage[j] = 0.0;
						tempStorage2[j] = finalHeight;
						++j;
						finalHeight += rectangle.Height;
					}
					else
					{
						finalWidth = System.Math.Max(finalWidth, tempStorage3[0]);
						finalHeight += tempStorage3[1];
					}
					++numRows;
				}
				// The placement written by RectRow is swapped into the result arrays. Later passes
				// then write into the old buffers without destroying the kept result.
				var temp = resultXs;
				var temp2 = resultYs;
				resultXs = tempStorage;
				resultYs = tempStorage2;
				tempStorage = temp;
				tempStorage2 = temp2;

				resultWidth = finalWidth;
				resultHeight = finalHeight;
				rows = numRows;
			}
			else if (constraintMode == MultiRowConstraint.Height)
			{
				// The rectangles are sorted by height, so only the first can tell whether any
				// rectangle is taller than preferredHeight.
				var hasRectNotFittingHeight = tempRects[0].Height > preferredHeight;

				if (compaction || hasRectNotFittingHeight)
				{
					var finalMaxWidth = maxWidth;
					var numOfFittingSubRects = 0;
					var widthOfReferenceRects = 0.0;
					if (hasRectNotFittingHeight)
					{
						// Rectangles taller than preferredHeight are placed side by side in one
						// top row. The first rectangle that fits is also counted into
						// widthOfReferenceRects, which then serves as the starting row width.
						for (var i = 0; i < rectCount; ++i)
						{
							var rect = tempRects[i];
							if (rect.Height > preferredHeight)
							{
								tempStorage[i] = widthOfReferenceRects;
								tempStorage2[i] = 0.0;
								widthOfReferenceRects += rect.Width;
								++numOfFittingSubRects;
								continue;
							}
							widthOfReferenceRects += rect.Width;
							break;
						}
						finalMaxWidth = widthOfReferenceRects;
					}

					if (numOfFittingSubRects >= tempRects.Length)
					{
						resultXs = tempStorage;
						resultYs = tempStorage2;
						rows = 1;
					}
					else
					{
						// The subtrahend removes the width of the first fitting rectangle again.
						// This leaves RectRow starting to the right of the tall rectangles.
						var widthSubtrahend = widthOfReferenceRects == 0.0 ? 0.0 : widthOfReferenceRects - tempRects[numOfFittingSubRects].Width;
                        var numOfItsWithNewRow = maxIterations;
						while (numOfItsWithNewRow-- > 0)
						{
						    finalWidth = 0.0d;
						    finalHeight = 0.0d;
						    var j = numOfFittingSubRects;
						    var numRows = 0;
						    var minimalWidth = double.MaxValue;
						    var yDim = new YDimension( finalMaxWidth, preferredHeight);
						    while (j < rectCount)
						    {
						        j = RectRow(tempStorage3, tempRects, tempStorage, tempStorage2, yDim,
						            widthSubtrahend, finalHeight, j, alignment);
						        minimalWidth = System.Math.Min(minimalWidth, tempStorage3[0]);
						        finalWidth = System.Math.Max(finalWidth, tempStorage3[0]);
						        finalHeight += tempStorage3[1];
						        ++numRows;

						        // With tall rectangles, only one row is packed below the reference
						        // width, so the loop widens the rows until everything fits into
						        // that row.
						        if (hasRectNotFittingHeight)
						            break;
						    }
						    // The first width that places all rectangles within preferredHeight is
						    // kept. Otherwise the width grows by at least 10 percent, and at least
						    // to the narrowest row of this pass. After maxIterations passes, rows
						    // may still be 0.
						    if (j == rectCount && !(finalHeight > preferredHeight))
						    {
						        var tmp = resultXs;
						        var tmpY = resultYs;
						        resultXs = tempStorage;
						        resultYs = tempStorage2;
						        tempStorage = tmp;
						        tempStorage2 = tmpY;
						        resultWidth = finalWidth;
						        resultHeight = finalHeight;
						        rows = numRows;
						        break;
						    }
						    if (minimalWidth < double.MaxValue)
						        finalMaxWidth = System.Math.Max(1.1 * finalMaxWidth, minimalWidth);
						    else
						        finalMaxWidth = 1.1 * finalMaxWidth;
						}
					}
				}
				else
				{
					var maxIts = maxIterations;
					var minWidth_ = minWidth;
					var uppLimit = maxWidth * rectCount;
					// Without compaction, this binary search runs over the row width between the
					// smallest rectangle width and all rectangles in one row. It keeps the
					// narrowest layout that fits preferredHeight, and stops once the bounds are
					// within 10 percent of each other.
					while (maxIts-- > 0)
					{
						var locMaxWidth = (uppLimit + minWidth_) / 2.0;
						
						finalWidth = 0.0d;
						finalHeight = 0.0d;
						var k = 0;
						var rows2 = 0;
						var yDim = new YDimension(locMaxWidth, 0.0);
						while (k < rectCount)
						{
							k = RectRow(tempStorage3, tempRects, tempStorage, tempStorage2, yDim, 0.0, finalHeight, k, alignment);
							if (tempStorage3[0] == 0.0)
							{
								var rectangle = tempRects[k];
								tempStorage[k] = 0.0;
								tempStorage2[k] = finalHeight;
								++k;
								finalHeight += rectangle.Height;
							}
							else
							{
								finalWidth = System.Math.Max(finalWidth, tempStorage3[0]);
								finalHeight += tempStorage3[1];
							}
							++rows2;
						}
						if (finalHeight <= preferredHeight)
						{
							var temp = resultXs;
							var temp2 = resultYs;
							resultXs = tempStorage;
							resultYs = tempStorage2;
							tempStorage = temp;
							tempStorage2 = temp2;

							resultHeight = finalHeight;
							resultWidth = finalWidth;
							rows = rows2;
							if (uppLimit / locMaxWidth < 1.1)
							{
								break;
							}
							uppLimit = locMaxWidth;
						}
						else
						{
							minWidth_ = locMaxWidth;
						}
					}
				}
			}
			else
			{
				// In the ratio mode, the starting row width is 90 percent of the width of a
				// square-ish layout of the total area scaled to the ratio, and never less than the
				// widest rectangle. For example, area 400 with ratio 4 gives 0.9 * 4 * 10 = 36.
				var ratio = preferredWidth / preferredHeight;
				var maxRowWidth = System.Math.Max(maxWidth, 0.9 * (ratio * System.Math.Sqrt(totalArea / ratio)));
				var maxViewRatio = double.MaxValue;
				var remainingIterations = maxIterations;
				var done = false;
				while (!done)
				{
					if (remainingIterations-- <= 0)
					{
						break;
					}
					
					finalWidth = 0.0d;
					finalHeight = 0.0d;
					var i = 0;
					var numRows = 0;
					var minRectWidth = double.MaxValue;
					var yDim = new YDimension(maxRowWidth, 0.0);
					do
					{
						i = RectRow(tempStorage3, tempRects, tempStorage, tempStorage2, yDim, 0.0, finalHeight, i, alignment);
						minRectWidth = System.Math.Min(minRectWidth, tempStorage3[0]);
						finalWidth = System.Math.Max(finalWidth, tempStorage3[0]);
						finalHeight += tempStorage3[1];
						++numRows;
					}
					while (i < rectCount);

					// The result that is closest to the requested ratio is kept, measured as the
					// larger ratio divided by the smaller ratio.
					var viewRatio = finalWidth / finalHeight;
					if (viewRatio > 0.0)
					{
						var viewRatioDif =
							System.Math.Max(viewRatio, ratio)/
							System.Math.Min(viewRatio, ratio);
						if (viewRatioDif < maxViewRatio)
						{
							var temp = resultXs;
							var temp2 = resultYs;
							resultXs = tempStorage;
							resultYs = tempStorage2;
							tempStorage = temp;
							tempStorage2 = temp2;
							maxViewRatio = viewRatioDif;
							resultWidth = finalWidth;
							resultHeight = finalHeight;
							rows = numRows;
						}
					}

					done = true;
					// Rows are widened only while the layout is still taller than the ratio asks
					// for and more than one row is used.
					if (ratio*finalHeight > finalWidth && numRows > 1)
					{
						done = false;
						if (minRectWidth < double.MaxValue)
						{
							maxRowWidth = System.Math.Max(1.1*maxRowWidth, minRectWidth);
						}
						else
						{
							maxRowWidth *= 1.1;
						}
					}
				}
			}
			// Compaction does a binary search for a smaller width, between the widest rectangle
			// and the current width. A narrower placement is accepted only if the height does not
			// grow. The search stops once the interval is no wider than the narrowest rectangle.
			if (compaction && constraintMode != MultiRowConstraint.Height)
			{
				// Compaction, iteratively shrink width and keep the result if the height does not grow
				var upper = resultWidth;
				var lower = maxWidth;

				var mid = (upper + lower)/2.0;

				for (var i = 0; i < maxIterations; ++i)
				{
					if (upper - lower <= minWidth)
					{
						break;
					}

					var j = 0;
					finalHeight = 0.0d;
					
					var locMaxWidth = new YDimension(mid, 0.0);
					while (j < rectCount)
					{
						j = RectRow(tempStorage3, tempRects, tempStorage, tempStorage2, locMaxWidth, 0.0, finalHeight, j, alignment);
						finalHeight += tempStorage3[1];
					}
					if (finalHeight > resultHeight)
					{
						lower = mid;
					}
					else
					{
						upper = mid;
					    var temp1 = resultXs;
					    var temp2 = resultYs;
					    resultXs = tempStorage;
					    resultYs = tempStorage2;
					    tempStorage = temp1;
					    tempStorage2 = temp2;
					}
					mid = (upper + lower)/2.0;
				}
			}
			// The final placement is written back to the rectangles in sorted order, and the
			// extent of the result is collected into l and m.
			var l = 0.0;
			var m = 0.0;
			for (var i = 0; i < rectCount; ++i)
			{
				var rectangle = tempRects[i];
				var x = resultXs[i];
				var y = resultYs[i];
				rectangle.SetFrame(x, y, rectangle.Width, rectangle.Height);
                l = System.Math.Max(l, x + rectangle.Width);
                m = System.Math.Max(m, y + rectangle.Height);
			}
			if (finalRect != null)
			{
				finalRect.SetFrame(0.0, 0.0, l, m);
			}
			return rows;
		}

		private static int RectRow(double[] rowSize, Rectangle2D[] rectangles, double[] xs, double[] ys,
									YDimension bounds, double startX, double startY, int index, RowAlignment alignment)
		{
			var remainingWidth = bounds.Width;
			// A zero width bound places nothing and returns the index unchanged. Callers recognize
			// this case by the zero used width in rowSize.
			if (remainingWidth == 0.0)
			{
				return index;
			}
			var firstIndex = index;
			var x = startX;
			var y = startY;
			var rectangle = rectangles[index];
			// A zero height bound lets the row take the height of its first, tallest remaining
			// rectangle.
			var rowHeight = bounds.Height == 0.0 ? rectangle.Height : bounds.Height;
			while (index < rectangles.Length)
			{
				rectangle = rectangles[index];
				// The row ends at the first rectangle that is too wide for the remaining width or
				// too tall for the row.
				if (!(remainingWidth - rectangle.Width >= 0.0) || !(rectangle.Height <= rowHeight))
				{
					break;
				}
				// When the next rectangle stacked on this one fits the row height, a sub-row of
				// this rectangle's height is packed recursively. Further sub-rows are stacked
				// under it while the height allows. The stack then takes up its widest sub-row's
				// width in the row.
				if (index < rectangles.Length - 1 && rectangles[index + 1].Height +
					rectangle.Height <= rowHeight)
				{
					var subRowSize = new double[2];
					var subRowStart = index;

					index = RectRow(subRowSize, rectangles, xs, ys,
										  new YDimension(remainingWidth, rectangle.Height), x, y, index, alignment);
					var stackHeight = subRowSize[1];
					var stackWidth = subRowSize[0];

					while (index < rectangles.Length)
					{
						if (stackHeight + rectangles[index].Height > rowHeight)
						{
							break;
						}
						var subRowY = y + stackHeight;
						if (alignment == RowAlignment.Leading)
						{
							var freedWidth = 0.0;
							// With leading alignment, rectangles from the first sub-row that end
							// above the new sub-row free their width to the left. The new sub-row
							// may then start further left.
							for (var j = subRowStart - 1; j > firstIndex; --j)
							{
								if (xs[j] < x && ys[j] + rectangles[j].Height < subRowY)
								{
									x = xs[j];
									freedWidth += rectangles[j].Width;
								}
							}
							remainingWidth += freedWidth;
						}
						index = RectRow(subRowSize, rectangles, xs, ys,
											  new YDimension(remainingWidth, rectangles[index].Height), x,
											  subRowY, index, alignment);
						if (subRowSize[0] == 0.0)
						{
							break;
						}
						stackWidth = System.Math.Max(stackWidth, subRowSize[0]);
						stackHeight += subRowSize[1];
					}
					remainingWidth -= stackWidth;
				}
				else
				{
					xs[index] = x;
					ys[index] = y;
					if (rectangle.Height < rowHeight)
					{
						if (alignment == RowAlignment.Trailing)
						{
							ys[index] += rowHeight - rectangle.Height;
						}
						else if (alignment == RowAlignment.CenteredInRows)
						{
							ys[index] += (rowHeight - rectangle.Height) / 2.0;
						}
					}
					++index;
					remainingWidth -= rectangle.Width;
					x += rectangle.Width;
				}
			}
			var usedWidth = bounds.Width - remainingWidth;
			rowSize[0] = usedWidth;
			// A row that placed nothing reports zero height, so that callers do not add an empty
			// row's height.
			rowSize[1] = (usedWidth == 0.0 ? 0.0 : rowHeight);
			return index;
		}

		/// <summary>
		/// Arrange rectangles so they array in a sequence of rows of a certain maximal widths.
		/// </summary>
		/// <remarks>
		/// The grid is aligned starting at the top-left corner of the final rectangle.
		/// If all rectangles have nearly the same size, they are arranged in a grid.
		/// </remarks>
		/// <param name="rectangles">The rectangles to arrange.</param>
		/// <param name="finalRect">The Rectangle that will contain all placed rectangles.</param>
		/// <param name="aspectRatio">The aspect ratio of the arrangement.</param>
		/// <param name="alignment">Specifies how to align the rectangles in rows</param>
		/// <returns> Returns the number of rows used in the layout.</returns>
		/// <exception cref="ArgumentException">If the aspect ratio is smaller or equal 0.</exception>
		public static int ArrangeRectangleRows(Rectangle2D[] rectangles, Rectangle2D finalRect, double aspectRatio, RowAlignment alignment = RowAlignment.Leading)
		{
			if (aspectRatio <= 0.0)
			{
				throw new ArgumentException("View ratio needs to be greater than 0");
			}
			if (rectangles == null || rectangles.Length < 1)
			{
				if (finalRect != null)
				{
					finalRect.SetFrame(0d, 0d, 0d, 0d);
				}
				return 0;
			}
			var minWidth = rectangles[0].Width;
			var maxWidth = minWidth;
			var minHeight = rectangles[0].Height;
			var maxHeight = minHeight;
			for (var i = 1; i < rectangles.Length; ++i)
			{
				var width = rectangles[i].Width;
				minWidth = System.Math.Min(minWidth, width);
				maxWidth = System.Math.Max(maxWidth, width);
				var height = rectangles[i].Height;
				minHeight = System.Math.Min(minHeight, height);
				maxHeight = System.Math.Max(maxHeight, height);
			}
			// If all widths and heights are within 5 percent of each other, an equal-cell grid is
			// used instead of rows.
			if (minHeight / maxHeight > 0.95 && minWidth / maxWidth > 0.95)
			{
				var gridSize = new int[2];
				ArrangeGridCells(rectangles, finalRect, aspectRatio, gridSize);
				return gridSize[0];
			}
			var sortedRectangles = new YList();
			var totalArea = 0.0;
			for (var i = 0; i < rectangles.Length; ++i)
			{
				var rectangle = rectangles[i];
				sortedRectangles.Add(rectangles[i]);
				totalArea += rectangle.Width * rectangle.Height;
			}
			// The sort uses truncated sizes, so rectangles of nearly equal integral size keep
			// their list order relative to each other.
			sortedRectangles.Sort(new RoundedSizeComparer());
			var finalWidth = 0.0;
			var finalHeight = 0.0;
			var rowWidthLimit = System.Math.Max(maxWidth,
									  0.9 * (aspectRatio * System.Math.Sqrt(totalArea / aspectRatio)));
			var bestRatioDifference = double.MaxValue;
			YList bestRows = null;
			var rows = new YList();
			var done = false;
			var iterations = 0;
			do
			{
				++iterations;
				var minOverflowWidth = double.MaxValue;
				var currentRow = new YList();
			    rows.Add(currentRow);
				var totalRowHeight = 0.0;
				var maxRowWidth = 0.0;
				var currentRowWidth = 0.0;
				
				for (var listCell = sortedRectangles.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					var rectangle = (Rectangle2D)listCell.Info;
					// A new row begins when the next rectangle would exceed the limit. A row
					// always takes at least one rectangle, even one wider than the limit.
					if (currentRowWidth + rectangle.Width > rowWidthLimit && currentRow.Count > 0)
					{
						minOverflowWidth = System.Math.Min(currentRowWidth + rectangle.Width, minOverflowWidth);
						maxRowWidth = System.Math.Max(maxRowWidth, currentRowWidth);
						currentRow = new YList();
						currentRow.Add(rectangle);
						rows.Add(currentRow);
						currentRowWidth = rectangle.Width;
					}
					else
					{
						currentRow.Add(rectangle);
						currentRowWidth += rectangle.Width;
					}
					// The row height is the height of its first rectangle. This holds because the
					// list is sorted by descending height.
					if (currentRow.Count == 1)
					{
						totalRowHeight += ((Rectangle2D)currentRow.First).Height;
					}
					maxRowWidth = System.Math.Max(maxRowWidth, currentRowWidth);
				}
				var rowCount = rows.Count;
				var viewRatio = maxRowWidth / totalRowHeight;
				if (viewRatio > 0.0)
				{
					var viewRatioDif = System.Math.Max(viewRatio, aspectRatio) / System.Math.Min(viewRatio, aspectRatio);
					if (viewRatioDif < bestRatioDifference)
					{
						bestRatioDifference = viewRatioDif;
						// The best row list is kept, and a fresh list is used for later passes so
						// that clearing does not destroy it.
						bestRows = rows;
						rows = new YList();
					}
				}
				done = true;
				if (aspectRatio * totalRowHeight > maxRowWidth && rowCount > 1)
				{
					done = false;
					rows.Clear();
					if (minOverflowWidth < double.MaxValue)
					{
						rowWidthLimit = System.Math.Max(1.1 * rowWidthLimit, minOverflowWidth);
					}
					else
					{
						rowWidthLimit *= 1.1;
					}
				}
				// At most about 50 passes are made, even if the ratio is never reached.
				if (iterations > 50)
				{
					done = true;
				}
			}
			while (!done);
			if (bestRows != null)
			{
				rows = bestRows;
			}
			var y = 0.0;
			var rowCursor = rows.Cursor();
			while (rowCursor.Ok)
			{
				var x = 0.0;
				var row = (YList)rowCursor.Current;
				var cursor = row.Cursor();
				while (cursor.Ok)
				{
					var rectangle = (Rectangle2D)cursor.Current;
					rectangle.SetFrame(x, y, rectangle.Width, rectangle.Height);
					x += rectangle.Width;
					cursor.Next();
				}
				finalWidth = System.Math.Max(finalWidth, x);
				y += calcHeight(row);
				finalHeight = System.Math.Max(finalHeight, y);
				rowCursor.Next();
			}
			switch (alignment)
			{
                    case RowAlignment.Trailing:
					var cursor3 = rows.Cursor();
					while (cursor3.Ok)
					{
						var row = (YList)cursor3.Current;
						var offset = finalWidth - calcRowWidth(row);
						for (var listCell = row.FirstCell; listCell != null; listCell = listCell.Succ())
						{
							var rectangle = (Rectangle2D)listCell.Info;
							rectangle.SetFrame(rectangle.X + offset, rectangle.Y, rectangle.Width, rectangle.Height);
						}
						cursor3.Next();
					}
					break;
                    case RowAlignment.Justified:
					{
						var cursor4 = rows.Cursor();
						while (cursor4.Ok)
						{
							var x = 0.0;
							var row = (YList)cursor4.Current;
							if (row.Count > 1)
							{
								// Justified rows spread the leftover width evenly into the gaps.
								// Single-rectangle rows stay at x = 0.
								var gap = (finalWidth - calcRowWidth(row)) / (row.Count - 1);
								for (var listCell = row.FirstCell; listCell != null; listCell = listCell.Succ())
								{
									var rectangle = (Rectangle2D)listCell.Info;
									rectangle.SetFrame(x, rectangle.Y, rectangle.Width, rectangle.Height);
									x += rectangle.Width + gap;
								}
							}
							cursor4.Next();
						}
						break;
					}
                    case RowAlignment.CenteredInRows:
					var cursor5 = rows.Cursor();
					while (cursor5.Ok)
					{
						var row = (YList)cursor5.Current;
						var offset = (finalWidth - calcRowWidth(row))/2.0;
						for (var listCell2 = row.FirstCell; listCell2 != null; listCell2 = listCell2.Succ())
						{
							var rectangle = (Rectangle2D)listCell2.Info;
							rectangle.SetFrame(rectangle.X + offset, rectangle.Y, rectangle.Width, rectangle.Height);
						}
						cursor5.Next();
					}
					break;
			}
			if (finalRect != null)
			{
				finalRect.SetFrame(0d, 0d, finalWidth, finalHeight);
			}
			return rows.Count;
		}

		private static double calcHeight(YList row)
		{
			var num = 0.0;
			for (var listCell = row.FirstCell; listCell != null; listCell = listCell.Succ())
			{
				num = System.Math.Max(((Rectangle2D)listCell.Info).Height, num);
			}
			return num;
		}

		private static double calcRowWidth(YList row)
		{
			var num = 0.0;
			for (var listCell = row.FirstCell; listCell != null; listCell = listCell.Succ())
			{
				num += ((Rectangle2D)listCell.Info).Width;
			}
			return num;
		}

		/// <summary>
		/// Computes whether the path of the given edge intersects a certain rectangle.
		/// </summary>
		public static bool PathIntersectsRect(LayoutGraph graph, Edge edge, Rectangle2D rect)
		{
			YList pathList = graph.GetPathList(edge);
			YPoint point = (YPoint) pathList.Pop();
			while (!pathList.IsEmpty())
			{
				YPoint nextPoint = (YPoint) pathList.Pop();
				if (rect.IntersectsLine(point.X, point.Y, nextPoint.X, nextPoint.Y))
				{
					return true;
				}
				point = nextPoint;
			}
			return false;
		}

		/// <summary>
		/// Copies the node and edge layouts as well as the label placements of the given layout
		/// into the graph.
		/// </summary>
		/// <param name="graph">The graph that receives the layout.</param>
		/// <param name="layout">The layout to copy.</param>
		internal static void ApplyLayouts(LayoutGraph graph, ILayoutProvider layout)
		{
			var nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				var node = nodeCursor.Node;
				var nodeLayout = layout.GetNodeLayout(node);
				if (nodeLayout != null)
				{
					graph.GetNodeLayout(node);
					graph.SetSize(node, nodeLayout.Width, nodeLayout.Height);
					graph.SetLocation(node, nodeLayout.X, nodeLayout.Y);
				}
				var nodeLabelLayout2 = layout.GetNodeLabelLayout(node);
				var nodeLabelLayout3 = graph.GetNodeLabelLayout(node);
				if (nodeLabelLayout2 != null && nodeLabelLayout3 != null)
				{
					for (var index = 0; index < nodeLabelLayout2.Length; ++index)
					{
						if (index >= nodeLabelLayout3.Length)
						{
							break;
						}
						nodeLabelLayout3[index].ModelParameter = nodeLabelLayout2[index].ModelParameter;
						nodeLabelLayout3[index].OrientedBox.AdoptValues(nodeLabelLayout2[index].OrientedBox);
					}
				}
				nodeCursor.Next();
			}
			var edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				var edge = edgeCursor.Edge;
				var edgeLayout = layout.GetEdgeLayout(edge);
				if (edgeLayout != null)
				{
					var edgeLayout2 = graph.GetEdgeLayout(edge);
					edgeLayout2.SourcePoint = edgeLayout.SourcePoint;
					edgeLayout2.TargetPoint = edgeLayout.TargetPoint;
					if (edgeLayout2.PointCount() != edgeLayout.PointCount())
					{
						edgeLayout2.ClearPoints();
						for (var index = 0; index < edgeLayout.PointCount(); ++index)
						{
							var point = edgeLayout.GetPoint(index);
							edgeLayout2.AddPoint(point.X, point.Y);
						}
					}
					else
					{
						for (var index = 0; index < edgeLayout.PointCount(); ++index)
						{
							var point = edgeLayout.GetPoint(index);
							edgeLayout2.SetPoint(index, point.X, point.Y);
						}
					}
				}
				var edgeLabelLayout = layout.GetEdgeLabelLayout(edge);
				var edgeLabelLayout2 = graph.GetEdgeLabelLayout(edge);
				if (edgeLabelLayout != null && edgeLabelLayout2 != null)
				{
					for (var index = 0; index < edgeLabelLayout.Length; ++index)
					{
						if (index >= edgeLabelLayout2.Length)
						{
							break;
						}
						edgeLabelLayout2[index].ModelParameter = edgeLabelLayout[index].ModelParameter;
						edgeLabelLayout2[index].OrientedBox.AdoptValues(edgeLabelLayout[index].OrientedBox);
					}
				}
				edgeCursor.Next();
			}
		}
		
		/// <summary>
		/// Aligns the layouts of the given nodes.
		/// </summary>
		/// <param name="graph">The graph.</param>
		/// <param name="nodes">The nodes whose layouts shall be aligned.</param>
		/// <param name="referenceNode">The reference node.</param>
		/// <param name="vertical">Indicates whether to align vertically or horizontally.</param>
		/// <param name="mode">Determines the alignment mode.</param>
		public static void AlignNodeLayouts(LayoutGraph graph, NodeList nodes, Node referenceNode, bool vertical,
			NodeAlignment mode)
		{
			// Zero or one node has nothing to align. This also keeps Distributed from dividing by
			// zero.
			if (nodes.Count <= 1)
			{
				return;
			}
			var min = double.MaxValue;
			var maxEdge = double.MinValue;
			var totalSize = 0.0;
			for (var cursor = nodes.Nodes(); cursor.Ok; cursor.Next())
			{
				var cell = cursor.Node;
				var layout = graph.GetNodeLayout(cell);
				if (vertical)
				{
					totalSize += layout.Height;
					min = System.Math.Min(min, layout.Y);
					maxEdge = System.Math.Max(maxEdge, layout.Y + layout.Height);
				}
				else
				{
					totalSize += layout.Width;
					min = System.Math.Min(min, layout.X);
					maxEdge = System.Math.Max(maxEdge, layout.X + layout.Width);
				}
			}
			INodeLayout referenceNodeLayout = referenceNode != null ? graph.GetNodeLayout(referenceNode) : null;
			Node node;
			INodeCursor nodeCursor;
			switch (mode)
			{
				case NodeAlignment.Leading:
					if (vertical)
					{
						var referenceY = referenceNodeLayout != null ? referenceNodeLayout.Y : min;
					    
					    nodeCursor = nodes.Nodes();
					    while (nodeCursor.Ok)
					    {
					        node = nodeCursor.Node;
					        INodeLayout nodeLayout = graph.GetNodeLayout(node);
					        nodeLayout.SetLocation(nodeLayout.X, referenceY);
					        nodeCursor.Next();
					    }
					    return;
					}
					var referenceX = referenceNodeLayout != null ? referenceNodeLayout.X : min;
					
					nodeCursor = nodes.Nodes();
					while (nodeCursor.Ok)
					{
						node = nodeCursor.Node;
						INodeLayout nodeLayout = graph.GetNodeLayout(node);
						nodeLayout.SetLocation(referenceX, nodeLayout.Y);
						nodeCursor.Next();
					}
					return;
				case NodeAlignment.Center:
					if (vertical)
					{
						var referenceY = referenceNodeLayout != null ? referenceNodeLayout.Y + referenceNodeLayout.Height * 0.5 : (min + maxEdge) * 0.5;
						
						nodeCursor = nodes.Nodes();
						while (nodeCursor.Ok)
						{
							node = nodeCursor.Node;
							INodeLayout nodeLayout = graph.GetNodeLayout(node);
							nodeLayout.SetLocation(nodeLayout.X, referenceY - nodeLayout.Height * 0.5);
							nodeCursor.Next();
						}
						return;
					}
					var referenceX2 = referenceNodeLayout != null ? referenceNodeLayout.X + referenceNodeLayout.Width * 0.5 : (min + maxEdge) * 0.5;
					
					nodeCursor = nodes.Nodes();
					while (nodeCursor.Ok)
					{
						node = nodeCursor.Node;
						INodeLayout nodeLayout = graph.GetNodeLayout(node);
						nodeLayout.SetLocation(referenceX2 - nodeLayout.Width * 0.5, nodeLayout.Y);
						nodeCursor.Next();
					}
					return;
				case NodeAlignment.Trailing:
					if (vertical)
					{
						var referenceY = referenceNodeLayout != null ? referenceNodeLayout.Y + referenceNodeLayout.Height : maxEdge;
						
						nodeCursor = nodes.Nodes();
						while (nodeCursor.Ok)
						{
							node = nodeCursor.Node;
							INodeLayout nodeLayout = graph.GetNodeLayout(node);
							nodeLayout.SetLocation(nodeLayout.X, referenceY - nodeLayout.Height);
							nodeCursor.Next();
						}
						return;
					}
					var referenceX3 = referenceNodeLayout != null ? referenceNodeLayout.X + referenceNodeLayout.Width : maxEdge;
					
					nodeCursor = nodes.Nodes();
					while (nodeCursor.Ok)
					{
						node = nodeCursor.Node;
						INodeLayout nodeLayout = graph.GetNodeLayout(node);
						nodeLayout.SetLocation(referenceX3 - nodeLayout.Width, nodeLayout.Y);
						nodeCursor.Next();
					}
					return;
				case NodeAlignment.Distributed:
					// Nodes are first ordered by center. Then each node starts where the previous
					// one ended plus an equal gap, beginning at the first node's position.
					// Overlapping nodes get no gap.
					nodes.Sort(new NodeCenterComparer(graph, vertical));
					var freeSpace = maxEdge - min - totalSize;
					double gap;
					if (freeSpace <= 0.0)
					{
						gap = 0.0;
					}
					else
					{
						gap = freeSpace/(nodes.Count - 1);
					}
					if (vertical)
					{
						var referenceY = graph.GetNodeLayout(nodes.FirstNode()).Y;
						nodeCursor = nodes.Nodes();
						while (nodeCursor.Ok)
						{
							node = nodeCursor.Node;
							INodeLayout nodeLayout = graph.GetNodeLayout(node);
							nodeLayout.SetLocation(nodeLayout.X, referenceY);
							referenceY += nodeLayout.Height + gap;
							nodeCursor.Next();
						}
						return;
					}
					var referenceX4 = graph.GetNodeLayout(nodes.FirstNode()).X;
					var cursor6 = nodes.Nodes();
					while (cursor6.Ok)
					{
						var cell3 = cursor6.Node;
						var layout2 = graph.GetNodeLayout(cell3);
						layout2.SetLocation(referenceX4, layout2.Y);
						referenceX4 += layout2.Width + gap;
						cursor6.Next();
					}
					break;
			}
		}


		/// <summary>
		/// Checks whether one of the attributes of a YOrientedRectangle has the NaN value.
		/// </summary>
		internal static bool HasNaNComponent(YOrientedRectangle rectangle)
		{
			return double.IsNaN(rectangle.AnchorX) || double.IsNaN(rectangle.AnchorY)
				|| double.IsNaN(rectangle.Width) || double.IsNaN(rectangle.Height)
				|| double.IsNaN(rectangle.UpX) || double.IsNaN(rectangle.UpY);
		}

		/// <summary>
		/// Sets the rectangle to a different up vector in case of pointing down, such that
		/// text associated to it will never be set upside down.
		/// </summary>
		public static bool AutoFlipBox(YOrientedRectangle rect)
		{
			var d2 = rect.UpY;
			// A positive Y on the up vector means the box is upside down. The up vector is turned
			// by 180 degrees and the center is kept, so that the box stays in place.
			if (d2 > 0.0)
			{
				var tempCenter = rect.Center;
				rect.SetUpVector(-rect.UpX, -d2);
				rect.Center = tempCenter;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Checks that all nodes of the graph have a positive width and height.
		/// </summary>
		/// <exception cref="ArgumentException">If a node has a zero or negative width or height.</exception>
		internal static void ValidateNodeSizes(LayoutGraph graph)
		{
			sanitizeNodeSizes(graph, graph);
		}

		/// <summary>
		/// Checks the sizes of all nodes of the graph, distinguishing group nodes by the graph's
		/// group data provider.
		/// </summary>
		private static void sanitizeNodeSizes(IGraphAdapter graph, ILayoutProvider layout)
		{
			var dataProvider = graph.GetDataProvider(GroupingKeys.GroupDpKey);
			
			if (dataProvider == null)
			{
				// Without group information, every node is checked as a normal node.
				dataProvider = DataProviders.CreateConstantDataProvider(false);
			}
			
			var nodeEnumerator = CollectionExtensions.NodeObjectIterator(graph);
			while (nodeEnumerator.IsEnabled())
			{
				var obj = nodeEnumerator.GetValue();
				
				if (!dataProvider.GetBool(obj))
				{
					ValidateNonGroupNodeSize(layout, obj);
				}
				else
				{
					ValidateGroupNodeSize(layout, obj);
				}
			}
		}


		/// <summary>
		/// Checks that the given normal node has a positive width and height.
		/// </summary>
		/// <param name="layout">The layout describing the node sizes.</param>
		/// <param name="node">The node to check.</param>
		internal static void ValidateNonGroupNodeSize(ILayoutProvider layout, object node)
		{
			CheckNodeSize(layout, node, "Graph contains nodes with zero or negative width/height. Please enlarge those nodes manually or by using MinimumNodeSizeStage.");
		}

		/// <summary>
		/// Checks that the given group node has a positive width and height.
		/// </summary>
		/// <param name="layout">The layout describing the node sizes.</param>
		/// <param name="node">The node to check.</param>
		internal static void ValidateGroupNodeSize(ILayoutProvider layout, object node)
		{
			CheckNodeSize(layout, node, "Graph contains group nodes with zero or negative width/height. Please enlarge those nodes manually or by using MinimumNodeSizeStage.");
		}

		private static void CheckNodeSize(ILayoutProvider layout, object node, string message)
		{
			var nodeLayout = layout.GetNodeLayout(node);
			// Zero, negative and NaN-free nonpositive sizes are rejected here. A NaN width or
			// height passes this test.
			if (nodeLayout.Width <= 0.0 || nodeLayout.Height <= 0.0)
			{
				throw new ArgumentException(message);
			}
		}

		/// <summary>
		/// Orders rectangles by descending height, then by descending width.
		/// </summary>
		private sealed class SizeComparer : IComparer<object>
		{
			public int Compare(object first, object second)
			{
				var rectangle1 = (Rectangle2D) first;
				var rectangle2 = (Rectangle2D) second;
				var result = Comparers.Compare(rectangle2.Height, rectangle1.Height);
				if (result == 0)
				{
					return Comparers.Compare(rectangle2.Width, rectangle1.Width);
				}
				return result;
			}
		}

		/// <summary>
		/// Orders rectangles by descending integral height, then by descending integral width.
		/// </summary>
		private sealed class RoundedSizeComparer : IComparer<object>
		{
			public int Compare(object first, object second)
			{
				var rectangle1 = (Rectangle2D) first;
				var rectangle2 = (Rectangle2D) second;
				var result = Comparers.CompareInts(LangSupport.TruncateToInt(rectangle2.Height), LangSupport.TruncateToInt(rectangle1.Height));
				if (result == 0)
				{
					return Comparers.CompareInts(LangSupport.TruncateToInt(rectangle2.Width), LangSupport.TruncateToInt(rectangle1.Width));
				}
				return result;
			}
		}

		/// <summary>
		/// Orders nodes by the vertical or horizontal coordinate of their centers.
		/// </summary>
		private sealed class NodeCenterComparer : IComparer<object>
		{
			private readonly LayoutGraph graph;
			private readonly bool vertical;

			public NodeCenterComparer(LayoutGraph graph, bool vertical)
			{
				this.graph = graph;
				this.vertical = vertical;
			}

			public int Compare(object first, object second)
			{
				var layout1 = graph.GetNodeLayout(first);
				var layout2 = graph.GetNodeLayout(second);
				if (vertical)
				{
					return Comparers.Compare(layout1.Y + layout1.Height * 0.5, layout2.Y + layout2.Height * 0.5);
				}
				return Comparers.Compare(layout1.X + layout1.Width * 0.5, layout2.X + layout2.Width * 0.5);
			}
		}
	}
}
