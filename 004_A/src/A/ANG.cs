/*
 * Routes every chosen edge as a polyline that bends around circles standing for the nodes, using a
 * force-directed relaxation of the route's points. MV runs the node-size check and an optional
 * core layout first. When overlap resolution is on, it merges nodes that share a center into
 * virtual nodes. Initialize builds a uniform grid of node circles, and RouteEdge then seeds,
 * tests, subdivides and relaxes each edge's points through ComputeRepulsion, ComputeForce,
 * UpdateTemperature and MovePoint. The grid, circles, point list, pool, stamp, energy and distance
 * settings live in instance fields shared by these steps, so only one MV call can use an instance
 * at a time; a CCG post-processing pass runs last.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace A
{
	/// <summary>A routing algorithm that creates organic-looking edge routes.</summary>
	public class ANG : MBG
	{
		/// <summary>
		/// Ends the extra iterations of a round once energy per point falls below this value times
		/// (round + 2); for round 2 that threshold is 4.8.
		/// </summary>
		private const double StabilityFactor = 1.2;
		/// <summary>
		/// Added to the sum of two original radii when ShrinkOverlappingCircles decides whether two
		/// circles overlap.
		/// </summary>
		private const double CircleGap = 3.0;

		/// <summary>
		/// IV and MV skip CheckNodeSizes when HG returns non-null for this key; MV stores a value
		/// under it while it runs and removes it only if it stored it itself.
		/// </summary>
		private static readonly string NodeSizeCheckedKey = "y.layout.router.ORGANIC_EDGE_ROUTER_NODE_SIZE_CHECKED_DPKEY";

		/// <summary>
		/// If HG returns non-null for this key, only edges for which Q is true are routed, and the
		/// same value is handed to the CCG post-processor under CCG.TI.
		/// </summary>
		public static readonly object FU = "y.layout.router.OrganicEdgeRouter.ROUTE_EDGE_DPKEY";

		private NTG coreLayouter;
		private JBG currentGraph;
		private KX.DX bounds;
		private double energy;
		/// <summary>
		/// rowCount by columnCount cells; each holds every circle whose bounding square touches
		/// that cell, so queries only visit nearby circles.
		/// </summary>
		private BGM[][] grid;
		/// <summary>
		/// Points of the edge currently being routed, starting with the target center; the inner
		/// points become the bends written back to the layout.
		/// </summary>
		private KSG points;
		/// <summary>
		/// Point objects kept for reuse by CreatePoint so routing does not allocate a new object
		/// for each subdivision.
		/// </summary>
		private KSG pointPool;
		/// <summary>
		/// Set by ConfigureDistances to (0.5 d)², e.g. 25 for d = 10.
		/// </summary>
		private double minDistanceSquared;
		/// <summary>
		/// Set by ConfigureDistances to (2 d)², e.g. 400 for d = 10.
		/// </summary>
		private double maxDistanceSquared;
		private double cellWidth;
		private double cellHeight;
		private int columnCount;
		private int rowCount;
		/// <summary>
		/// Raised once per grid query; a circle whose Stamp already equals it has been handled in
		/// this query, since one circle can sit in several cells.
		/// </summary>
		private int stamp;
		private KAT random;
		private double initialTemperature;
		private double maxTemperature;
		private double minTemperature;
		/// <summary>
		/// Margin by which grid queries widen a segment's bounding box; 2 d + 100, e.g. 120 for d =
		/// 10.
		/// </summary>
		private double influenceRadius;
		/// <summary>
		/// K values of the current edge's end nodes; circles with these NodeIndex values are
		/// ignored so that an edge is not pushed away from its own nodes.
		/// </summary>
		private int sourceIndex;
		private int targetIndex;
		private PL abortHandler;
		/// <summary>
		/// Base spacing d; RouteEdge changes it temporarily to d · 2^level and restores it before
		/// returning.
		/// </summary>
		private double minimalDistance;
		private bool usingBends;
		private bool routingAll;
		/// <summary>
		/// On by default; when set, nodes with equal centers are merged, close bends are dropped
		/// and overlapping circles are shrunk.
		/// </summary>
		private bool resolveOverlaps = true;
		private BGM circles;

		/// Constructs a new router instance with default values.
		public ANG() : this(10.0)
		{
		}

		/// Constructs a new router instance with the given minimal distance between edges and nodes.
		public ANG(double minimalDistance)
		{
			this.minimalDistance = minimalDistance;
		}

		/// <summary>
		/// Returns false when CheckNodeSizes throws for a zero-sized node; otherwise true without a
		/// core layouter, or the core layouter's answer.
		/// </summary>
		public virtual bool IV(JBG graph)
		{
			if (graph.HG(NodeSizeCheckedKey) == null)
			{
				try
				{
					CheckNodeSizes(graph);
				}
				catch (System.ArgumentException)
				{
					return false;
				}
			}
			if (coreLayouter == null)
			{
				return true;
			}
			return coreLayouter.IV(graph);
		}

		/// <summary>
		/// Turns overlap resolution on or off for later MV calls.
		/// </summary>
		public virtual bool FTG
		{
			get
			{
				return resolveOverlaps;
			}
			
			set
			{
				resolveOverlaps = value;
			}
		}

		public virtual void MV(JBG graph)
		{
			// Records whether this call stored the checked marker, so that only this call removes
			// it again.
			bool sizesChecked = false;
			if (graph.HG(NodeSizeCheckedKey) == null)
			{
				CheckNodeSizes(graph);
				graph.WT(NodeSizeCheckedKey, HKT.M(true));
				sizesChecked = true;
			}
			// The core layout runs before anything else, so routing uses the node positions it
			// produces.
			if (coreLayouter != null)
			{
				coreLayouter.MV(graph);
			}
			abortHandler = PL.GG(graph);
			// Both the hider and edgeMap must exist before CreateVirtualNodes, which hides
			// original nodes and edges and maps each replacement edge to its original.
			VKT hider = new VKT(graph);
			SGG edgeMap = graph.ST();
			QMG virtualNodes = null;
			if (resolveOverlaps)
			{
				virtualNodes = CreateVirtualNodes(graph, edgeMap, hider);
			}
			// Recreated on every run; it must exist before Initialize because AddCircle appends
			// each node's circle to it.
			circles = new BGM(graph.SM);
			YSG selection = null;
			if (Initialize(graph))
			{
				selection = graph.HG(FU);
				NSG edges = graph.BM();
				while (edges.Z)
				{
					OSG edge = edges.WG;
					// With no selection every edge is routed.
					if (selection == null || selection.Q(edge))
					{
						if (!usingBends)
						{
							MAG.R(graph, edge);
						}
						RouteEdge(edge);
						// When the route that was computed turns back by more than 90 degrees
						// anywhere, MAG.R is called on the edge once more.
						if (HasSharpTurn(graph.VI(edge)))
						{
							MAG.R(graph, edge);
						}
					}
					edges.R();
				}
				// Drops the grid and point lists; the circle list stays until the next run
				// replaces it.
				ReleaseResources();
			}
			// Must run after routing so the routes computed on edges at virtual nodes are copied
			// back to the original edges.
			if (resolveOverlaps)
			{
				RemoveVirtualNodes(virtualNodes, graph, edgeMap, hider);
			}
			graph.MT(edgeMap);
			CCG postProcessor = new CCG();
			postProcessor.HP = LDG.G;
			// The selection is handed to the post-processor only for the length of its run and
			// removed afterwards.
			if (selection != null)
			{
				graph.WT(CCG.TI, HKT.W(selection));
			}
			postProcessor.MV(graph);
			if (selection != null)
			{
				graph.ET(CCG.TI);
			}
			if (sizesChecked)
			{
				graph.ET(NodeSizeCheckedKey);
			}
		}

		/// <summary>
		/// Looks at each run of three consecutive path points and reports whether the turn between
		/// their two segments, as given by QX.P, lies strictly between 90 and 270 degrees; an angle
		/// of π/2 converts to exactly 90 and does not count.
		/// </summary>
		private bool HasSharpTurn(VX path)
		{
			UX[] pathPoints = path.F();
			// Paths with only two points have no inner turn and give false.
			if (pathPoints.Length > 2)
			{
				for (int i = 0; i < pathPoints.Length - 2; i++)
				{
					UX first = pathPoints[i];
					UX middle = pathPoints[i + 1];
					UX last = pathPoints[i + 2];
					QX firstSegment = new QX(first, middle);
					QX secondSegment = new QX(middle, last);
					double angle = QX.P(firstSegment, secondSegment);
					double degrees = angle * 180.0 / System.Math.PI;
					if (degrees > 90.0 && degrees < 270.0)
					{
						return true;
					}
				}
			}
			return false;
		}

		private void CheckNodeSizes(JBG graph)
		{
			CheckNodeSizes(graph, graph);
		}

		/// <summary>
		/// Chooses HF for nodes that the LOT.M value marks through Q and UF for all other nodes;
		/// the first node that fails stops the loop with an ArgumentException.
		/// </summary>
		private void CheckNodeSizes(NL graph, VBG layoutGraph)
		{
			YSG groupNodes = graph.HG(LOT.M);
			// When HG returns null for LOT.M, a value from HKT.M(false) stands in, so Q can still
			// be called for every node.
			if (groupNodes == null)
			{
				groupNodes = HKT.M(false);
			}
			AY nodes = graph.IG();
			while (nodes.F)
			{
				object node = nodes.V();
				if (groupNodes.Q(node))
				{
					HF(layoutGraph, node);
				}
				else
				{
					UF(layoutGraph, node);
				}
			}
		}

		/// Checks if the given node has a zero width or a zero height or both.
		/// If one of the attributes is zero, an <code>ArgumentException</code> is thrown.
		/// 
		/// <param name="graph">the graph that contains the specified node
		/// </param>
		/// <param name="node">the node to be checked
		/// </param>
		/// <exception cref="ArgumentException">if the specified node has a zero width or a zero height</exception>
		protected virtual void UF(VBG graph, object node)
		{
			JPG box = graph.QT(node);
			// Only an exact zero fails; any non-zero width and height pass this check.
			if (box.U == 0 || box.H == 0)
			{
				throw new System.ArgumentException("Graph contains nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
		}

		/// Checks if the given group node has a zero width or a zero height or both.
		/// If one of the attributes is zero, an <code>ArgumentException</code>
		/// is thrown.
		/// 
		/// <param name="graph">the graph that contains the specified node
		/// </param>
		/// <param name="node">the group node to be checked
		/// </param>
		/// <exception cref="ArgumentException">if the specified node has a zero width or a zero height</exception>
		protected virtual void HF(VBG graph, object node)
		{
			JPG box = graph.QT(node);
			if (box.U == 0 || box.H == 0)
			{
				throw new System.ArgumentException("Graph contains group nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
		}

		/// <summary> Restores previously hidden edges and nodes.
		/// The paths of the edges at the virtual nodes are copied to the original edges
		/// and the virtual nodes are removed.
		/// </summary>
		private void RemoveVirtualNodes(QMG virtualNodes, JBG graph, SGG edgeMap, VKT hider)
		{
			// Null when overlap resolution was off, so there is nothing to restore.
			if (virtualNodes == null)
			{
				return;
			}
			// The hidden originals are brought back through hider.J before their paths are set.
			hider.J();
			FGG nodeCursor = virtualNodes.NM();
			while (nodeCursor.Z)
			{
				VMG virtualNode = nodeCursor.HG;
				NSG edgeCursor = virtualNode.DG();
				while (edgeCursor.Z)
				{
					OSG edge = edgeCursor.WG;
					VX path = graph.VI(edge);
					// edgeMap holds, for each replacement edge, the original edge it stood for, as
					// recorded by CreateVirtualNode.
					OSG originalEdge = (OSG) edgeMap.J(edge);
					graph.QI(originalEdge, path);
					edgeCursor.R();
				}
				graph.PG(virtualNode);
				nodeCursor.R();
			}
		}

		/// <summary> Replaces the given nodes, which share the same center, by a single virtual node.
		/// The edges of the replaced nodes are reconnected to the virtual node, the originals are hidden.
		/// </summary>
		/// <returns>the virtual node, or null if fewer than two nodes are given</returns>
		private VMG CreateVirtualNode(QMG nodes, JBG graph, SGG edgeMap, VKT hider)
		{
			// A single node needs no merging; CreateVirtualNodes already filters such groups, so
			// this is a second guard.
			if (nodes.Count < 2)
			{
				return null;
			}
			VMG virtualNode = graph.OG();
			// The virtual node gets the largest width and the largest height in the group, so it
			// covers every merged node.
			double width = 0.0;
			double height = 0.0;
			FGG nodeCursor = nodes.NM();
			while (nodeCursor.Z)
			{
				VMG node = nodeCursor.HG;
				width = System.Math.Max(width, graph.SI(node));
				height = System.Math.Max(height, graph.GI(node));
				nodeCursor.R();
			}
			graph.WI(virtualNode, width, height);
			// All nodes in the group share one center, so the first node's center is used.
			graph.II(virtualNode, graph.NT(nodes.YM()));
			FGG replacedCursor = nodes.NM();
			while (replacedCursor.Z)
			{
				VMG node = replacedCursor.HG;
				NSG edgeCursor = node.DG();
				while (edgeCursor.Z)
				{
					OSG edge = edgeCursor.WG;
					VX path = graph.VI(edge);
					OSG replacement;
					// The replacement keeps the edge's direction: an outgoing edge now leaves the
					// virtual node, an incoming one now enters it, and it takes over the original
					// path.
					if (edge.Z == node)
					{
						replacement = graph.BG(virtualNode, edge.R);
					}
					else
					{
						replacement = graph.BG(edge.Z, virtualNode);
					}
					graph.QI(replacement, path);
					edgeMap.D(replacement, edge);
					hider.P(edge);
					edgeCursor.R();
				}
				hider.P(node);
				replacedCursor.R();
			}
			return virtualNode;
		}

		/// <summary> Groups the nodes by their center and replaces each group of
		/// at least two nodes by a virtual node.
		/// </summary>
		/// <returns>the list of created virtual nodes</returns>
		private QMG CreateVirtualNodes(JBG graph, SGG edgeMap, VKT hider)
		{
			// Sorting places nodes with equal centers next to each other, so one linear scan finds
			// each group; e.g. centers A, A, B, C, C give two virtual nodes, and B stays as it is.
			QMG virtualNodes = new QMG();
			// With fewer than two nodes nothing can share a center and the empty list is returned.
			if (graph.SM >= 2)
			{
				VMG[] nodes = graph.JM();
				HEG.V(nodes, new ANG.CenterComparer(graph));
				UX center = graph.NT(nodes[0]);
				QMG group = new QMG(nodes[0]);
				for (int i = 1; i < nodes.Length; i++)
				{
					VMG node = nodes[i];
					UX nodeCenter = graph.NT(node);
					if (!center.Equals(nodeCenter))
					{
						if (group.Count > 1)
						{
							VMG virtualNode = CreateVirtualNode(group, graph, edgeMap, hider);
							virtualNodes.Q(virtualNode);
						}
						center = nodeCenter;
						group.Clear();
						group.Q(node);
					}
					else
					{
						group.Q(node);
					}
				}
				// The run that is still open at the end of the scan is handled here.
				if (group.Count > 1)
				{
					VMG virtualNode = CreateVirtualNode(group, graph, edgeMap, hider);
					virtualNodes.Q(virtualNode);
				}
			}
			return virtualNodes;
		}

		private bool Initialize(JBG graph)
		{
			// Fields set here are read by RouteEdge and cleared again by ReleaseResources.
			currentGraph = graph;
			points = new KSG();
			pointPool = new KSG();
			bounds = new KX.DX();
			AX box = graph.DT();
			bounds.H(box.S, box.G, box.T, box.M);
			random = new KAT(42L);
			// Grid shape: columns = ceil(sqrt(count) · bounds.M / bounds.T) and rows = ceil(count
			// / columns); e.g. graph.LG = 99 on a 400 by 200 box gives count 100, 20 columns, 5
			// rows, and cells 20 wide and 40 high.
			int count = 1 + graph.LG;
			columnCount = System.Math.Max(1, AQT.S(System.Math.Ceiling(System.Math.Sqrt(count) * bounds.M / bounds.T)));
			rowCount = System.Math.Max(1, AQT.S(System.Math.Ceiling((double) count / columnCount)));
			cellWidth = bounds.M / columnCount;
			cellHeight = bounds.T / rowCount;
			grid = (BGM[][]) AQT.S(typeof(BGM), rowCount, columnCount);
			// Integer division: for graph.LG = 99 with 100 cells the quotient is 0, so each cell
			// list starts with 5.
			int capacity = 5 + graph.LG / (4 * rowCount * columnCount);
			for (int i = rowCount - 1; i >= 0; i--)
			{
				BGM[] row = grid[i];
				for (int j = columnCount - 1; j >= 0; j--)
				{
					row[j] = new BGM(capacity);
				}
			}
			FGG nodeCursor = graph.OM();
			while (nodeCursor.Z)
			{
				VMG node = nodeCursor.HG;
				JPG nodeBox = graph.QT(node);
				// Each circle's radius is half the box diagonal plus the minimal distance; a 30 by
				// 40 node with d = 10 gets 25 + 10 = 35.
				AddCircle(node.K, nodeBox.I, nodeBox.W, nodeBox.U, nodeBox.H, minimalDistance);
				nodeCursor.R();
			}
			if (resolveOverlaps)
			{
				// Shrinking runs after the circles are put into the grid, so the cells still cover
				// the smaller circles.
				ShrinkOverlappingCircles();
			}
			ConfigureDistances(minimalDistance);
			// Circles start with Stamp -1, so the first query (stamp 1) treats every circle as not
			// yet seen.
			stamp = 0;
			return graph != null;
		}

		/// <summary> Reduce extent of node representation to resolve node overlaps
		/// </summary>
		private void ShrinkOverlappingCircles()
		{
			// Checks every pair of circles. Any pair whose centers are closer than the sum of
			// their original radii plus CircleGap has both radii scaled by distance / required,
			// and each circle keeps the smallest value found over all pairs. E.g. radii 35 and 25
			// at distance 42: required 63, factor 2/3, giving 23.3 and 16.7.
			for (int i = 0; i < circles.get_Count(); i++)
			{
				abortHandler.Z();
				ANG.Circle first = (ANG.Circle) circles.IM(i);
				for (int j = i + 1; j < circles.get_Count(); j++)
				{
					ANG.Circle second = (ANG.Circle) circles.IM(j);
					double distance = UX.U(first.X, first.Y, second.X, second.Y);
					double required = first.OriginalRadius + second.OriginalRadius + CircleGap;
					if (distance < required)
					{
						double factor = distance / required;
						double firstRadius = first.OriginalRadius * factor;
						double secondRadius = second.OriginalRadius * factor;
						first.Radius = System.Math.Min(first.Radius, firstRadius);
						second.Radius = System.Math.Min(second.Radius, secondRadius);
					}
				}
			}
		}

		private void AddCircle(int nodeIndex, double x, double y, double width, double height, double distance)
		{
			double radius = System.Math.Sqrt(width * width + height * height) * 0.5 + distance;
			ANG.Circle circle = new ANG.Circle(nodeIndex, x + width / 2.0, y + height / 2.0, radius, 2.0);
			circles.Q(circle);
			AddToGrid(circle);
		}

		private void AddToGrid(ANG.Circle circle)
		{
			// Cell range covered by the circle's bounding square, clamped to the grid so circles
			// near or past the border go into the edge cells.
			int minColumn = System.Math.Max(0, AQT.S((circle.X - circle.Radius - bounds.S) / cellWidth));
			int minRow = System.Math.Max(0, AQT.S((circle.Y - circle.Radius - bounds.G) / cellHeight));
			int maxColumn = System.Math.Min(columnCount - 1, AQT.S((circle.X + circle.Radius - bounds.S) / cellWidth));
			int maxRow = System.Math.Min(rowCount - 1, AQT.S((circle.Y + circle.Radius - bounds.G) / cellHeight));
			for (int i = minRow; i <= maxRow; i++)
			{
				BGM[] row = grid[i];
				for (int j = minColumn; j <= maxColumn; j++)
				{
					row[j].Q(circle);
				}
			}
		}

		/// <summary> Checks whether the segment crosses a circle of a node other than the given ones.
		/// </summary>
		private bool IntersectsCircles(double x1, double y1, double x2, double y2, int excludedSource, int excludedTarget)
		{
			// Scans cells around the segment, widened by influenceRadius on each side; the upper
			// bounds get +1 and serve as exclusive limits after clamping.
			double dx = x2 - x1;
			double dy = y2 - y1;
			double length = System.Math.Sqrt(dx * dx + dy * dy);
			int minColumn = AQT.S(System.Math.Floor((System.Math.Min(x1, x2) - bounds.S - influenceRadius) / cellWidth));
			int minRow = AQT.S(System.Math.Floor((System.Math.Min(y1, y2) - bounds.G - influenceRadius) / cellHeight));
			int maxColumn = AQT.S(System.Math.Floor((System.Math.Max(x1, x2) - bounds.S + influenceRadius) / cellWidth)) + 1;
			int maxRow = AQT.S(System.Math.Floor((System.Math.Max(y1, y2) - bounds.G + influenceRadius) / cellHeight)) + 1;
			minColumn = System.Math.Max(0, minColumn);
			minRow = System.Math.Max(0, minRow);
			maxColumn = System.Math.Min(maxColumn, grid[0].Length);
			maxRow = System.Math.Min(maxRow, grid.Length);
			stamp++;
			for (int i = minRow; i < maxRow; i++)
			{
				BGM[] row = grid[i];
				for (int j = minColumn; j < maxColumn; j++)
				{
					BGM cellCircles = row[j];
					for (int k = cellCircles.get_Count() - 1; k >= 0; k--)
					{
						ANG.Circle circle = (ANG.Circle) cellCircles.IM(k);
						if (circle.Stamp == stamp)
							continue;
						circle.Stamp = stamp;
						if (circle.NodeIndex == excludedSource || circle.NodeIndex == excludedTarget)
							continue;
						// Takes the perpendicular distance from the circle center to the line
						// through the segment; if that exceeds the radius the circle cannot be
						// hit. Otherwise there is a hit when either end lies inside the circle or
						// the foot of the perpendicular falls within the segment (0 ≤ projection <
						// length).
						double toStartX = circle.X - x1;
						double toStartY = circle.Y - y1;
						double projection = (toStartX * dx + toStartY * dy) / length;
						double factor = - projection / length;
						double perpendicularX = toStartX + factor * dx;
						double perpendicularY = toStartY + factor * dy;
						double distance = System.Math.Sqrt(perpendicularX * perpendicularX + perpendicularY * perpendicularY);
						if (distance > circle.Radius)
							continue;
						double startDistance = System.Math.Sqrt(toStartX * toStartX + toStartY * toStartY);
						if (startDistance < circle.Radius)
						{
							return true;
						}
						double toEndX = circle.X - x2;
						double toEndY = circle.Y - y2;
						double endDistance = System.Math.Sqrt(toEndX * toEndX + toEndY * toEndY);
						if (endDistance < circle.Radius)
						{
							return true;
						}
						if (projection >= 0.0 && projection < length && distance < circle.Radius)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Derives all distance-based settings from d; for d = 10: initial temperature 2.0, maximum
		/// 6.0, minimum 0.1, influence radius 120.
		/// </summary>
		private void ConfigureDistances(double distance)
		{
			initialTemperature = 1.5 + distance * 0.05;
			minimalDistance = distance;
			maxTemperature = distance * 0.6;
			minTemperature = 0.1;
			maxDistanceSquared = 2.0 * distance;
			maxDistanceSquared *= maxDistanceSquared;
			minDistanceSquared = 0.5 * distance;
			minDistanceSquared *= minDistanceSquared;
			influenceRadius = 2.0 * distance + 100.0;
		}
		
		private void ReleaseResources()
		{
			currentGraph = null;
			points = null;
			grid = null;
			pointPool = null;
		}

		/// <summary>
		/// Seeds points from the target center, the existing bends and the source center, starting
		/// with a spacing of d · 64. Unless routingAll is set, it relaxes the points only when some
		/// segment crosses a foreign circle, halving the spacing from round to round. At the end,
		/// the inner points replace the edge's bends and minimalDistance gets its original value
		/// back.
		/// </summary>
		private void RouteEdge(OSG edge)
		{
			VMG source = edge.Z;
			VMG target = edge.R;
			sourceIndex = source.K;
			targetIndex = target.K;
			
			WPG layout = currentGraph.OT(edge);
			points.Clear();
			
			// End points are the node box centers shifted by the offsets layout.V (target) and
			// layout.F (source).
			UX offset = layout.V;
			JPG box = currentGraph.QT(target);
			UX targetPoint = new UX(box.I + box.U * 0.5 + offset.S, 
								 box.W + box.H * 0.5 + offset.G);
			
			offset = layout.F;
			box = currentGraph.QT(source);
			UX sourcePoint = new UX(box.I + box.U * 0.5 + offset.S, 
								 box.W + box.H * 0.5 + offset.G);
			
			int level = 6;
			double distance = minimalDistance;
			// Starts coarse: for d = 10 the working spacing is 640, and ConfigureDistances scales
			// temperatures and the influence radius to match.
			minimalDistance = distance * (1 << level);
			ConfigureDistances(minimalDistance);
			energy = 0.0;
			
			ANG.RoutePoint point = CreatePoint(targetPoint.S, targetPoint.G);
			point.Cell = points.F(point);
			if (layout.T() > 0)
			{
				UX last = new UX(targetPoint.S, targetPoint.G);
				// Walks the bends from the last index to the first; with overlap resolution, a
				// bend closer than d + 20 to the last kept point (e.g. 30 for d = 10) is dropped.
				for (int i = layout.T() - 1; i >= 0; i--)
				{
					UX bend = layout.I(i);
					if (!resolveOverlaps || UX.U(last, bend) >= distance + 20.0)
					{
						point = CreatePoint(bend.S, bend.G);
						point.Cell = points.H(point);
						last = bend;
					}
				}
			}
			point = CreatePoint(sourcePoint.S, sourcePoint.G);
			point.Cell = points.H(point);
			
			bool needsRouting = false;
			if (routingAll)
			{
				needsRouting = true;
			}
			else
			{
				DGG lastCell = points.UG;
				// Stops at the first segment that crosses a circle; when none does, no relaxation
				// runs and the seeded points go straight to the output step.
				DGG cell = points.EG;
				while (cell != lastCell)
				{
					ANG.RoutePoint segmentStart = (ANG.RoutePoint) cell.W;
					ANG.RoutePoint segmentEnd = (ANG.RoutePoint) cell.T().W;
					needsRouting = IntersectsCircles(segmentStart.X, segmentStart.Y, segmentEnd.X, segmentEnd.Y, sourceIndex, targetIndex);
					if (needsRouting)
						break;
					cell = cell.T();
				}
			}
			
			if (needsRouting)
			{
				// Halves the spacing and subdivides until the route has at least 8 points or level
				// reaches 0; e.g. with d = 10 it tries 320, then 160, and so on.
				while (points.Count < 8 && level > 0)
				{
					level--;
					minimalDistance = distance * (1 << level);
					ConfigureDistances(minimalDistance);
					SubdivideSegments(minimalDistance);
				}
				
				ANG.Vector2D force = new ANG.Vector2D();
				ResetTemperatures(initialTemperature);
				int round = System.Math.Max(level, 1);
				bool firstRound = true;
				// Rounds keep going while d · 2^round exceeds max(10, 0.2 d); for d = 10 this
				// means until round falls below 1.
				double minimalStep = System.Math.Max(10.0, distance * 0.2);
				while (distance * (1 << round) > minimalStep && round >= 0)
				{
					abortHandler.Z();
					// The first round skips subdividing because the loop above has just done so at
					// this spacing.
					if (!firstRound)
					{
						minimalDistance = distance * (1 << round);
						ConfigureDistances(minimalDistance);
						SubdivideSegments(minimalDistance);
						ResetTemperatures(initialTemperature);
					}
					firstRound = false;
					round--;
					// Each round runs 30 iterations and then up to 150 - 20·round more while
					// energy per point stays at or above StabilityFactor · (round + 2); after the
					// decrement, round 2 allows 110 more.
					int extraIterations = 150 - round * 20;
					int iterations = 30;
					while (true)
					{
						if (iterations-- <= 0)
						{
							if (extraIterations-- <= 0 || !(energy / points.Count >= StabilityFactor * (round + 2)))
							{
								break;
							}
						}
						// Three passes over the points: repulsion for every point after the first,
						// then forces and temperatures for inner points, then moves. Moving only
						// after all forces are known means every force in an iteration uses the
						// same positions.
						if (points.Count > 2)
						{
							DGG lastCell = points.UG;
							ANG.RoutePoint first = (ANG.RoutePoint) points.EG.W;
							// The first point never gets its own ComputeRepulsion call but
							// receives its outgoing segment's force through +=, so its accumulator
							// must be cleared first.
							first.RepulsionX = first.RepulsionY = first.RepulsionExtra = 0.0;
							
							DGG cell = points.EG.T();
							while (cell != null)
							{
								ANG.RoutePoint current = (ANG.RoutePoint) cell.W;
								ComputeRepulsion(current);
								cell = cell.T();
							}
							
							cell = points.EG.T();
							while (cell != lastCell)
							{
								ANG.RoutePoint current = (ANG.RoutePoint) cell.W;
								double length = ComputeForce(current, force);
								UpdateTemperature(current, force, length);
								cell = cell.T();
							}
							
							cell = points.EG.T();
							while (cell != lastCell)
							{
								ANG.RoutePoint current = (ANG.RoutePoint) cell.W;
								MovePoint(current);
								cell = cell.T();
							}
						}
						// With only the two end points nothing can move, so the round ends after
						// its fixed iterations.
						if (points.Count < 3)
						{
							extraIterations = 0;
						}
					}
				}
			}
			
			layout.H();
			if (points.Count > 2)
			{
				// Bends are written only after collinear points are dropped; the end points are
				// never written as bends.
				RemoveCollinearPoints();
				DGG lastCell = points.UG;
				DGG cell = points.EG.T();
				while (cell != lastCell)
				{
					ANG.RoutePoint bendPoint = (ANG.RoutePoint) cell.W;
					layout.U(bendPoint.X, bendPoint.Y);
					cell = cell.T();
				}
			}
			RecycleAllPoints();
			// Restores the spacing the caller set, which the rounds had scaled.
			minimalDistance = distance;
		}

		/// <summary> Removes inner points that lie almost on the line through their neighbours.
		/// </summary>
		private void RemoveCollinearPoints()
		{
			// Squared tolerance: a point is dropped when the next point lies within 0.5 of the
			// line through the last kept point and this point.
			double tolerance = 0.25;
			if (points.Count < 3)
			{
				return;
			}
			DGG cell = points.EG;
			ANG.RoutePoint point = (ANG.RoutePoint) cell.W;
			double previousX = point.X;
			double previousY = point.Y;
			cell = cell.T();
			point = (ANG.RoutePoint) cell.W;
			double currentX = point.X;
			double currentY = point.Y;
			cell = cell.T();
			while (cell != null)
			{
				point = (ANG.RoutePoint) cell.W;
				double directionX = currentX - previousX;
				double directionY = currentY - previousY;
				double nextX = point.X;
				double nextY = point.Y;
				double offsetX = nextX - previousX;
				double offsetY = nextY - previousY;
				// A zero-length direction gives a NaN deviation, so the comparison is false and
				// the point is kept.
				double factor = -(offsetX * directionX + offsetY * directionY) / (directionX * directionX + directionY * directionY);
				double deviationX = offsetX + factor * directionX;
				double deviationY = offsetY + factor * directionY;
				if (deviationX * deviationX + deviationY * deviationY < tolerance)
				{
					// Removes the entry before the current cell, which is the middle point of the
					// triple; previous stays unchanged so the next test still runs from the last
					// kept point.
					RecyclePoint((ANG.RoutePoint) points.DG(cell.I()));
				}
				else
				{
					previousX = currentX;
					previousY = currentY;
				}
				currentX = nextX;
				currentY = nextY;
				cell = cell.T();
			}
		}

		private ANG.RoutePoint CreatePoint(double x, double y)
		{
			if (pointPool.Count > 0)
			{
				// Pooled points are Reset, so force history and temperature from an earlier edge
				// do not carry over.
				ANG.RoutePoint point = (ANG.RoutePoint) pointPool.SG();
				point.Reset();
				point.X = x;
				point.Y = y;
				return point;
			}
			return new ANG.RoutePoint(x, y);
		}

		private void RecyclePoint(ANG.RoutePoint point)
		{
			pointPool.GG(point);
		}

		private void RecycleAllPoints()
		{
			pointPool.SM(points);
		}

		/// <summary>
		/// Only inner points are reset; energy is 2.4 plus the inner count times T², e.g. 10 points
		/// at T = 2 give 2.4 + 8·4 = 34.4.
		/// </summary>
		private void ResetTemperatures(double temperature)
		{
			DGG lastCell = points.UG;
			DGG cell = points.EG.T();
			while (cell != lastCell)
			{
				ANG.RoutePoint point = (ANG.RoutePoint) cell.W;
				point.Reset();
				point.Temperature = temperature;
				cell = cell.T();
			}
			energy = 2.4 + (points.Count - 2) * (temperature * temperature);
		}

		private void SubdivideSegments(double maxLength)
		{
			// New points go in before the current point, so moving on with cell.T() skips them and
			// each original segment is split only once.
			DGG cell = points.EG.T();
			while (cell != null)
			{
				ANG.RoutePoint previous = (ANG.RoutePoint) cell.I().W;
				ANG.RoutePoint current = (ANG.RoutePoint) cell.W;
				SubdivideSegment(previous, current, maxLength);
				cell = cell.T();
			}
		}

		private void SubdivideSegment(ANG.RoutePoint from, ANG.RoutePoint to, double maxLength)
		{
			double dx = to.X - from.X;
			double dy = to.Y - from.Y;
			double length = System.Math.Sqrt(dx * dx + dy * dy);
			if (length > maxLength)
			{
				// Adds at most 10 evenly spaced points; e.g. length 250 with maxLength 80 gives
				// ceil(3.125) - 1 = 3 points, 62.5 apart. A segment longer than 11 · maxLength
				// stays longer than maxLength.
				int count = System.Math.Min(10, AQT.S(System.Math.Ceiling(length / maxLength)) - 1);
				double stepX = dx / (count + 1);
				double stepY = dy / (count + 1);
				double x = from.X + stepX;
				double y = from.Y + stepY;
				int i = 0;
				while (i < count)
				{
					ANG.RoutePoint point = CreatePoint(x, y);
					point.Cell = points.P(point, to.Cell);
					x += stepX;
					y += stepY;
					
					i++;
				}
			}
		}

		/// <summary> Calculates the repulsion of the node circles acting on the segment
		/// between the given point and its predecessor.
		/// </summary>
		private void ComputeRepulsion(ANG.RoutePoint point)
		{
			// Sums over nearby circles the force on segment (previous, point): alongForce and
			// normalForce are the closed-form integrals of Weight · v / |v|³ over the segment, v
			// being the offset from the circle's effective source. The total is assigned to this
			// point and added to the previous point, so each inner point ends up with the forces
			// of both of its segments.
			stamp++;
			ANG.RoutePoint previous = (ANG.RoutePoint) point.Cell.I().W;
			double forceX, forceY;
			forceX = forceY = 0.0;
			double segmentX = point.X - previous.X;
			double segmentY = point.Y - previous.Y;
			double length = System.Math.Sqrt(segmentX * segmentX + segmentY * segmentY);
			// Segments of 1e-6 or shorter add nothing to the previous point and set this point's
			// repulsion to zero.
			if (length > 1e-06)
			{
				double inverseLength = 1.0 / length;
				double unitX = segmentX * inverseLength;
				double unitY = segmentY * inverseLength;
				int minColumn = AQT.S(System.Math.Floor((System.Math.Min(point.X, previous.X) - bounds.S - influenceRadius) / cellWidth));
				int minRow = AQT.S(System.Math.Floor((System.Math.Min(point.Y, previous.Y) - bounds.G - influenceRadius) / cellHeight));
				int maxColumn = AQT.S(System.Math.Floor((System.Math.Max(point.X, previous.X) - bounds.S + influenceRadius) / cellWidth)) + 1;
				int maxRow = AQT.S(System.Math.Floor((System.Math.Max(point.Y, previous.Y) - bounds.G + influenceRadius) / cellHeight)) + 1;
				minColumn = System.Math.Max(0, minColumn);
				minRow = System.Math.Max(0, minRow);
				maxColumn = System.Math.Min(maxColumn, grid[0].Length);
				maxRow = System.Math.Min(maxRow, grid.Length);
				for (int i = minRow; i < maxRow; i++)
				{
					BGM[] row = grid[i];
					for (int j = minColumn; j < maxColumn; j++)
					{
						BGM cellCircles = row[j];
						for (int k = cellCircles.get_Count() - 1; k >= 0; k--)
						{
							ANG.Circle circle = (ANG.Circle) cellCircles.IM(k);
							if (circle.Stamp == stamp)
								continue;
							circle.Stamp = stamp;
							if (circle.NodeIndex == sourceIndex || circle.NodeIndex == targetIndex)
								continue;
							
							double toPreviousX = circle.X - previous.X;
							double toPreviousY = circle.Y - previous.Y;
							double previousDistance = System.Math.Sqrt(toPreviousX * toPreviousX + toPreviousY * toPreviousY);
							double toPointX = circle.X - point.X;
							double toPointY = circle.Y - point.Y;
							double pointDistance = System.Math.Sqrt(toPointX * toPointX + toPointY * toPointY);
							// Short segments with both ends beyond influenceRadius plus the
							// circle's radius get no force from that circle.
							if (length < influenceRadius 
								&& previousDistance > influenceRadius + circle.Radius 
								&& pointDistance > influenceRadius + circle.Radius)
							{
								continue;
							}
							
							double projection = (toPreviousX * segmentX + toPreviousY * segmentY) / length;
							double factor = - projection / length;
							double perpendicularX = toPreviousX + factor * segmentX;
							double perpendicularY = toPreviousY + factor * segmentY;
							double distance = System.Math.Sqrt(perpendicularX * perpendicularX + perpendicularY * perpendicularY);
							double normalX;
							double normalY;
							// normal points from the circle center toward the line, so the force
							// pushes the segment away; a center lying exactly on the line uses a
							// perpendicular of the segment direction and a tiny distance.
							if (distance != 0.0)
							{
								double scale = -1.0 / distance;
								normalX = perpendicularX * scale;
								normalY = perpendicularY * scale;
							}
							else
							{
								normalX = unitY;
								normalY = - unitX;
								distance = 1e-05;
							}
							
							double shrink = 0.999999;
							double start;
							if (!(distance > 0.0))
							{
								distance = 1e-07 * (distance + circle.Radius);
								start = - projection;
							}
							else if (projection < 0.0)
							{
								if (circle.Radius < previousDistance)
								{
									start = - projection + projection * circle.Radius / previousDistance;
									distance *= 1.0 - circle.Radius / previousDistance;
								}
								else
								{
									start = - projection + projection * shrink;
									distance *= 1.0 - shrink;
								}
							}
							else if (projection > length)
							{
								if (circle.Radius < pointDistance)
								{
									start = - projection + (projection - length) * circle.Radius / pointDistance;
									distance *= 1.0 - circle.Radius / pointDistance;
								}
								else
								{
									start = - projection + (projection - length) * shrink;
									distance *= 1.0 - shrink;
								}
							}
							else
							{
								start = - projection;
								if (circle.Radius < distance)
								{
									distance -= circle.Radius;
								}
								else
								{
									distance *= 1.0 - shrink;
								}
							}
							
							double end = start + length;
							double distanceSquared = distance * distance;
							double startSquared = start * start;
							double endSquared = end * end;
							double startLength = System.Math.Sqrt(startSquared + distanceSquared);
							double endLength = System.Math.Sqrt(endSquared + distanceSquared);
							double alongForce = circle.Weight * (1.0 / startLength - 1.0 / endLength);
							double normalForce = circle.Weight * (distance * (end / (distanceSquared * endLength) - start / (distanceSquared * startLength)));
							forceX += unitX * alongForce + normalX * normalForce;
							forceY += unitY * alongForce + normalY * normalForce;
						}
					}
				}
				previous.RepulsionX += forceX;
				previous.RepulsionY += forceY;
			}
			point.RepulsionX = forceX;
			point.RepulsionY = forceY;
		}

		/// <summary> Calculate the sum of repulsive and spring forces at the given point
		/// </summary>
		/// <param name="point">point with position
		/// </param>
		/// <param name="force">force vector acting on the point
		/// </param>
		/// <returns> the absolute length of force vector
		/// </returns>
		private double ComputeForce(ANG.RoutePoint point, ANG.Vector2D force)
		{
			// Springs of weight 3 pull toward both neighbours; e.g. previous (0,0), point (10,0),
			// next (20,5) give 3·(-10,0) + 3·(10,5) = (0,15) before repulsion and jitter are
			// added.
			double forceX;
			double forceY;
			ANG.RoutePoint previous = (ANG.RoutePoint) point.Cell.I().W;
			double toPreviousX = previous.X - point.X;
			double toPreviousY = previous.Y - point.Y;
			double previousWeight = 3.0;
			forceX = toPreviousX * previousWeight;
			forceY = toPreviousY * previousWeight;
			
			ANG.RoutePoint next = (ANG.RoutePoint) point.Cell.T().W;
			double toNextX = next.X - point.X;
			double toNextY = next.Y - point.Y;
			double nextWeight = 3.0;
			forceX += toNextX * nextWeight;
			forceY += toNextY * nextWeight;
			
			forceX += point.RepulsionX;
			forceY += point.RepulsionY;
			
			// Adds a value from random.T with bounds -0.5 and 0.5 on each axis.
			forceX += random.T(- 0.5, 0.5);
			forceY += random.T(- 0.5, 0.5);
			
			force.X = forceX;
			force.Y = forceY;
			
			return System.Math.Sqrt(forceX * forceX + forceY * forceY);
		}

		/// <summary> Stores the new force of the given point and adapts its temperature
		/// depending on how the force direction changed.
		/// </summary>
		/// <param name="point">the point to be updated
		/// </param>
		/// <param name="force">the force acting on the point
		/// </param>
		/// <param name="length">the absolute value of the force
		/// </param>
		private void UpdateTemperature(ANG.RoutePoint point, ANG.Vector2D force, double length)
		{
			// Forces of 1e-5 or less leave the point's force, temperature and energy unchanged, so
			// MovePoint reuses the previous force.
			if (length > 1e-05)
			{
				point.LastForceLength = point.ForceLength;
				point.LastForceX = point.ForceX;
				point.LastForceY = point.ForceY;
				point.ForceX = force.X;
				point.ForceY = force.Y;
				point.ForceLength = length;
				double dot = point.ForceX * point.LastForceX + point.ForceY * point.LastForceY;
				// Cosine between the new and the previous force; the small non-zero values from
				// Reset keep the divisor from being zero on the first update.
				double cosine = dot / (point.ForceLength * point.LastForceLength);
				// energy holds the sum of squared temperatures, so the old square is taken out
				// before the new one is added.
				energy -= point.Temperature * point.Temperature;
				// Same sign as last time heats by 0.45 · cos; a change of sign uses 0.15 · cos.
				// E.g. cos 1 twice adds 0.45, and a reversal to -1 after a positive cosine
				// subtracts 0.15; the result is clamped to [minTemperature, maxTemperature].
				if (point.LastCosine * cosine > 0.0)
				{
					point.Temperature += cosine * 0.45;
				}
				else
				{
					point.Temperature += cosine * 0.15;
				}
				if (point.Temperature > maxTemperature)
				{
					point.Temperature = maxTemperature;
				}
				else if (point.Temperature < minTemperature)
				{
					point.Temperature = minTemperature;
				}
				energy += point.Temperature * point.Temperature;
				point.LastCosine = cosine;
			}
		}

		/// <summary> Move the point by its temperature in the direction of its force.
		/// </summary>
		/// <param name="point">point to be moved
		/// </param>
		private void MovePoint(ANG.RoutePoint point)
		{
			// The step has length equal to Temperature along the force direction; T = 2 with force
			// (0,15) moves the point by (0,2).
			if (point.ForceLength > 0.0)
			{
				double factor = point.Temperature / point.ForceLength;
				if (factor > 0.0)
				{
					point.X += factor * point.ForceX;
					point.Y += factor * point.ForceY;
				}
			}
		}
		
		/// Gets or sets the layout algorithm that is invoked before the edge routes are calculated.
		public virtual NTG HJ
		{
			get
			{
				return coreLayouter;
			}
			
			set
			{
				coreLayouter = value;
			}
		}

		/// <summary>
		/// Base distance d between edges and node circles that ConfigureDistances and the circle
		/// radii are derived from.
		/// </summary>
		public virtual double VTG
		{
			get
			{
				return minimalDistance;
			}
			set
			{
				minimalDistance = value;
			}
		}

		/// <summary>
		/// When false, MAG.R is called on each routed edge before RouteEdge.
		/// </summary>
		public virtual bool JTG
		{
			get
			{
				return usingBends;
			}
			set
			{
				usingBends = value;
			}
		}

		/// <summary>
		/// When true, every chosen edge is relaxed even if no segment crosses a circle.
		/// </summary>
		public virtual bool QTG
		{
			get
			{
				return routingAll;
			}
			set
			{
				routingAll = value;
			}
		}

		/// Creates a layout stage that enlarges the nodes by this router's minimal distance
		/// while its core layout algorithm runs and restores their sizes afterwards.
		public virtual MBG OTG()
		{
			// The stage reads this router's minimalDistance when it runs, so later changes to it
			// take effect there.
			return new ANG.NodeEnlargementStage(this);
		}
		
		/// <summary> Orders nodes by the coordinates of their centers.
		/// </summary>
		internal class CenterComparer : System.Collections.IComparer
		{
			/// <summary>
			/// Holds the graph whose node centers NT returns for comparison.
			/// </summary>
			private JBG graph;

			internal CenterComparer(JBG graph)
			{
				this.graph = graph;
			}

			/// <summary>
			/// Orders centers by T and then by I, returning 0 only when both are equal, so that
			/// nodes with equal centers sit next to each other for the scan in CreateVirtualNodes.
			/// </summary>
			public virtual int Compare(object o1, object o2)
			{
				VMG first = (VMG) o1;
				VMG second = (VMG) o2;
				UX firstCenter = graph.NT(first);
				UX secondCenter = graph.NT(second);
				if (firstCenter.T < secondCenter.T)
				{
					return -1;
				}
				if (firstCenter.T > secondCenter.T)
				{
					return 1;
				}
				if (firstCenter.I < secondCenter.I)
				{
					return -1;
				}
				if (firstCenter.I > secondCenter.I)
				{
					return 1;
				}
				return 0;
			}
		}
		
		/// <summary> 
		/// Compares the extent of circle o1 with the extent of circle o2. 
		/// Sorting is done descending by size of extent.
		/// </summary>
		internal class RadiusComparer : IComparer
		{
			public RadiusComparer()
			{
			}

			/// <summary> Compares the size of the extent of the given circles.
			/// </summary>
			/// <param name="o1">first circle
			/// </param>
			/// <param name="o2">second circle
			/// </param>
			/// <returns> 1, 0 or -1 if the extent of o1 is smaller than, equal to or
			/// 	greater than the extent of o2 respectively.
			/// </returns>
			public virtual int Compare(object o1, object o2)
			{
				ANG.Circle first = (ANG.Circle) o1;
				ANG.Circle second = (ANG.Circle) o2;
				
				if (first.Radius < second.Radius)
					return 1;
				
				if (first.Radius > second.Radius)
					return - 1;
				
				return 0;
			}
		}
		
		/// <summary> Representation of a dummy circle for calculating preserved area</summary>
		internal class Circle
		{
			public double X;
			public double Y;
			public double ReservedA;
			public double ReservedB;
			/// <summary>
			/// Compared with the router's stamp to visit each circle once per grid query; -1 means
			/// never visited.
			/// </summary>
			public int Stamp;
			/// <summary>
			/// Effective radius, which ShrinkOverlappingCircles may reduce; OriginalRadius keeps
			/// the value from construction for the overlap test.
			/// </summary>
			public double Radius;
			public double OriginalRadius;
			/// <summary>
			/// Scales this circle's repulsion in ComputeRepulsion; AddCircle uses 2.0.
			/// </summary>
			public double Weight;
			/// <summary>
			/// K value of the node; circles of the current edge's end nodes are skipped.
			/// </summary>
			public int NodeIndex;

			public Circle(int nodeIndex, double x, double y, double radius, double weight)
			{
				this.X = x;
				this.Y = y;
				this.NodeIndex = nodeIndex;
				this.Radius = radius;
				this.OriginalRadius = radius;
				this.Weight = weight;
				this.Stamp = -1;
			}
		}
		
		/// <summary> Representation of a bend point of a polyline edge route</summary>
		internal class RoutePoint
		{
			public double Temperature;
			public double X;
			public double Y;
			public double ForceX;
			public double ForceY;
			public double ForceLength;
			public double LastForceLength;
			public double LastCosine;
			/// <summary>
			/// List entry of this point; its I() and T() neighbours give the previous and next
			/// points of the route.
			/// </summary>
			public DGG Cell;
			public double LastForceX;
			public double LastForceY;
			public double RepulsionX;
			public double RepulsionY;
			public double RepulsionExtra;

			public RoutePoint(double x, double y)
			{
				this.Reset();
				this.X = x;
				this.Y = y;
			}

			/// <summary>
			/// Sets small non-zero force lengths and a non-zero LastForceY so the first cosine in
			/// UpdateTemperature is defined; it equals ForceY / ForceLength of the first force, and
			/// LastCosine starts positive.
			/// </summary>
			public virtual void Reset()
			{
				this.LastForceLength = 1E-06;
				this.LastCosine = 0.1;
				this.ForceLength = 1E-06;
				this.RepulsionExtra = (this.RepulsionY = (this.RepulsionX = 0.0));
				this.ForceX = (this.ForceY = 0.0);
				this.ForceY = 1E-06;
				this.Temperature = 0.0;
				this.LastForceX = 0.0;
				this.LastForceY = 1E-06;
			}
		}
		
		/// <summary> A 2D-vector.
		/// </summary>
		internal class Vector2D
		{
			public double X;
			public double Y;

			public Vector2D()
			{
			}
		}
		
		private sealed class NodeEnlargementStage : MBG
		{
			private NTG coreLayouter;
			private readonly ANG router;

			internal NodeEnlargementStage(ANG router)
			{
				this.router = router;
			}

			public bool IV(JBG graph)
			{
				return this.coreLayouter == null || this.coreLayouter.IV(graph);
			}

			public void MV(JBG graph)
			{
				// Without a core layout the stage changes nothing.
				NTG layouter = this.HJ;
				if (layouter != null)
				{
					// Stores width and height at index 2·K and 2·K + 1 for each node, so nodes can
					// be restored after the layout runs.
					double[] sizes = new double[graph.LG * 2];
					FGG nodeCursor = graph.OM();
					while (nodeCursor.Z)
					{
						int index = nodeCursor.HG.K << 1;
						JPG box = graph.QT(nodeCursor.HG);
						sizes[index++] = box.U;
						sizes[index] = box.H;
						double size = System.Math.Sqrt(box.U * box.U + box.H * box.H) + this.router.minimalDistance * 2.5;
						double centerX = box.I + box.U * 0.5;
						double centerY = box.W + box.H * 0.5;
						box.V(size, size);
						box.F(centerX - size * 0.5, centerY - size * 0.5);
						nodeCursor.R();
					}
					layouter.MV(graph);
					nodeCursor = graph.OM();
					while (nodeCursor.Z)
					{
						int index = nodeCursor.HG.K << 1;
						JPG box = graph.QT(nodeCursor.HG);
						// Restores the stored width and height around the center chosen by the
						// layout, so only positions carry over from the enlarged run.
						double centerX = box.I + box.U * 0.5;
						double centerY = box.W + box.H * 0.5;
						box.V(sizes[index], sizes[index + 1]);
						box.F(centerX - sizes[index] * 0.5, centerY - sizes[index + 1] * 0.5);
						nodeCursor.R();
					}
				}
			}

			/// <summary>
			/// Layout run with enlarged nodes; it is separate from the router's own HJ.
			/// </summary>
			public NTG HJ
			{
				get
				{
					return this.coreLayouter;
				}
				set
				{
					this.coreLayouter = value;
				}
			}
		}
	}
}
