/*
 * Routes graph edges as smooth polylines that bend around nodes, after an optional core layout has
 * placed the nodes. Each node becomes a circular obstacle stored in a uniform grid. For each
 * affected edge, a chain of movable bends runs from source to target. The chain is refined by
 * repeated subdivision at halving spacings and is moved by spring forces toward neighbouring bends
 * plus repulsion from nearby obstacles, for a fixed number of rounds plus extra rounds while the
 * average squared step stays high. Grid, bend list, bend pool, distance parameters and endpoint
 * indices live in instance fields set by Initialize, reused by RouteEdge for each edge and dropped
 * by Cleanup, so calls on one instance must not overlap. When edge-node overlap is allowed, nodes
 * sharing a center are replaced by one temporary node and restored afterwards, and self-loops are
 * finally laid out in rounded style.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
namespace zaldaNia.Layout.Router
{
	public class OrganicEdgeRouter : ILayoutAlgorithm, ILayoutStage
	{
		/// <summary>
		/// Orders nodes by center x, then center y, so nodes with identical centers end up next to
		/// each other after sorting; MergeCoincidentNodes relies on that adjacency.
		/// </summary>
		internal class NodeCenterComparer : IComparer<object>
		{
			private LayoutGraph graph;

			internal NodeCenterComparer(LayoutGraph graph)
			{
				this.graph = graph;
			}

			/// <summary>
			/// Casts both arguments to Node despite the parameter names, so passing anything else
			/// throws an InvalidCastException.
			/// </summary>
			public virtual int Compare(object edge1, object edge2)
			{
				Node node = (Node)edge1;
				Node node2 = (Node)edge2;
				YPoint center = graph.GetCenter(node);
				YPoint center2 = graph.GetCenter(node2);
				if (center.X < center2.X)
				{
					return -1;
				}
				if (center.X > center2.X)
				{
					return 1;
				}
				if (center.Y < center2.Y)
				{
					return -1;
				}
				if (center.Y > center2.Y)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Disc around one node that edge segments are tested against and pushed away from; several
		/// grid cells may hold the same instance.
		/// </summary>
		internal class CircularObstacle
		{
			public double CenterX;

			public double CenterY;

			public double Padding;

			public double Spacing;

			/// <summary>
			/// Last search pass that saw this obstacle; it starts at -1 while the router's counter
			/// starts at 0 and is incremented before each search, so a new obstacle never counts as
			/// already visited.
			/// </summary>
			public int VisitStamp;

			/// <summary>
			/// Current radius, which ShrinkOverlappingObstacles may reduce; BaseRadius keeps the
			/// constructed value so every pairwise shrink is computed from unshrunk sizes.
			/// </summary>
			public double Radius;

			public double BaseRadius;

			/// <summary>
			/// Scales both repulsion components in ComputeRepulsion; AddObstacle always passes 2.
			/// </summary>
			public double Weight;

			/// <summary>
			/// Index of the node this disc belongs to; searches skip discs whose index equals the
			/// routed edge's source or target.
			/// </summary>
			public int NodeIndex;

			public CircularObstacle(int nodeIndex, double centerX, double centerY, double radius, double weight)
			{
				CenterX = centerX;
				CenterY = centerY;
				NodeIndex = nodeIndex;
				Radius = radius;
				BaseRadius = radius;
				Weight = weight;
				VisitStamp = -1;
			}
		}

		/// <summary>
		/// One point of the polyline being routed, with its adaptive step state; the first and last
		/// bends in the list are the fixed end points and only interior ones move.
		/// </summary>
		internal class MovingBend
		{
			/// <summary>
			/// Distance moved per iteration, adapted by UpdateStep and clamped to the range from
			/// minStep to maxStep.
			/// </summary>
			public double StepLength;

			public double X;

			public double Y;

			/// <summary>
			/// Unnormalized force vector of the latest iteration; Length holds its magnitude, so
			/// MoveBend divides by Length to move exactly StepLength.
			/// </summary>
			public double DirX;

			public double DirY;

			public double Length;

			public double PrevLength;

			/// <summary>
			/// Cosine between the last two force directions; its sign decides how strongly
			/// UpdateStep changes the step.
			/// </summary>
			public double Momentum;

			/// <summary>
			/// This bend's node in the router's bend list, used to reach neighbours via Pred and
			/// Succ and as the insertion point for subdivision.
			/// </summary>
			public ListCell Cell;

			public double PrevDirX;

			public double PrevDirY;

			/// <summary>
			/// Obstacle repulsion from the two segments next to this bend, filled by
			/// ComputeRepulsion before ComputeForce reads it.
			/// </summary>
			public double ForceX;

			public double ForceY;

			public double Bias;

			public MovingBend(double x, double y)
			{
				Reset();
				X = x;
				Y = y;
			}

			/// <summary>
			/// Lengths and previous direction start at 1E-06 instead of zero so the first cosine in
			/// UpdateStep divides by a nonzero product; with PrevDirX 0 and PrevDirY 1E-06 the
			/// first cosine equals DirY / Length.
			/// </summary>
			public virtual void Reset()
			{
				PrevLength = 1E-06;
				Momentum = 0.1;
				Length = 1E-06;
				ForceX = 0.0;
				ForceY = 0.0;
				Bias = 0.0;
				DirX = 0.0;
				DirY = 1E-06;
				StepLength = 0.0;
				PrevDirX = 0.0;
				PrevDirY = 1E-06;
			}
		}

		/// <summary>
		/// Scratch holder reused for every bend: ComputeForce writes the total force here and
		/// UpdateStep reads it.
		/// </summary>
		internal class Force
		{
			public double ForceX;

			public double ForceY;
		}

		/// <summary>
		/// Wraps a core layout so it runs on nodes temporarily enlarged to squares, then restores
		/// the original sizes around the centers the core layout chose.
		/// </summary>
		private sealed class NodeEnlargementStage : ILayoutAlgorithm, ILayoutStage
		{
			private ILayoutAlgorithm coreLayout;

			private readonly OrganicEdgeRouter router;

			public ILayoutAlgorithm CoreLayout
			{
				get
				{
					return coreLayout;
				}
				set
				{
					coreLayout = value;
				}
			}

			internal NodeEnlargementStage(OrganicEdgeRouter router)
			{
				this.router = router;
			}

			/// <summary>
			/// With no core layout set, the graph is left unchanged.
			/// </summary>
			public void ApplyLayout(LayoutGraph graph)
			{
				ILayoutAlgorithm layoutAlgorithm = CoreLayout;
				if (layoutAlgorithm != null)
				{
					// Saves each node's width and height at slots 2*index and 2*index+1, since
					// sizes are overwritten before the core layout runs.
					double[] array = new double[graph.N * 2];
					INodeCursor nodeCursor = graph.GetNodeCursor();
					while (nodeCursor.Ok)
					{
						int num = nodeCursor.Node.Index << 1;
						INodeLayout nodeLayout = graph.GetNodeLayout(nodeCursor.Node);
						array[num++] = nodeLayout.Width;
						array[num] = nodeLayout.Height;
						// Side of the square is the node diagonal plus 2.5 times the router's
						// minimum distance, e.g. a 30 by 40 node with distance 10 gets 50 + 25 =
						// 75.
						double num2 = Math.Sqrt(nodeLayout.Width * nodeLayout.Width + nodeLayout.Height * nodeLayout.Height) + router.minimumDistance * 2.5;
						double num3 = nodeLayout.X + nodeLayout.Width * 0.5;
						double num4 = nodeLayout.Y + nodeLayout.Height * 0.5;
						nodeLayout.SetSize(num2, num2);
						nodeLayout.SetLocation(num3 - num2 * 0.5, num4 - num2 * 0.5);
						nodeCursor.Next();
					}
					layoutAlgorithm.ApplyLayout(graph);
					INodeCursor nodeCursor2 = graph.GetNodeCursor();
					while (nodeCursor2.Ok)
					{
						int num5 = nodeCursor2.Node.Index << 1;
						INodeLayout nodeLayout = graph.GetNodeLayout(nodeCursor2.Node);
						// Reads the center after the core layout, so the new position is kept and
						// only the size reverts.
						double num6 = nodeLayout.X + nodeLayout.Width * 0.5;
						double num7 = nodeLayout.Y + nodeLayout.Height * 0.5;
						nodeLayout.SetSize(array[num5], array[num5 + 1]);
						nodeLayout.SetLocation(num6 - array[num5] * 0.5, num7 - array[num5 + 1] * 0.5);
						nodeCursor2.Next();
					}
				}
			}
		}

		/// <summary>
		/// Marker provider that tells nested calls node sizes were already validated.
		/// </summary>
		private static readonly NodeDpKey<bool> NodeSizeCheckedDpKey = new NodeDpKey<bool>(typeof(OrganicEdgeRouter), "OrganicEdgeRouterNodeSizeCheckedDpKey");

		/// <summary>
		/// Optional boolean edge provider selecting which edges to route; when absent, every edge
		/// is routed.
		/// </summary>
		public static readonly EdgeDpKey<bool> AffectedEdgesDpKey = new EdgeDpKey<bool>(typeof(OrganicEdgeRouter), "AffectedEdgesDpKey");

		private ILayoutAlgorithm coreLayout;

		private LayoutGraph currentGraph;

		private Rectangle2D bounds;

		/// <summary>
		/// Sum of squared step lengths of the interior bends plus a constant set by ResetBends;
		/// divided by the bend count, it decides whether extra iterations continue.
		/// </summary>
		private double stepSquareSum;

		/// <summary>
		/// Rows by columns grid over the graph bounds; each cell lists every obstacle whose
		/// bounding square overlaps it.
		/// </summary>
		private ObjectArrayList[][] grid;

		/// <summary>
		/// Bends of the edge currently being routed, ordered from source point to target point.
		/// </summary>
		private YList bends;

		/// <summary>
		/// Released bends kept for reuse by CreateBend.
		/// </summary>
		private YList bendPool;

		private double innerDistanceSquared;

		private double outerDistanceSquared;

		private double cellWidth;

		private double cellHeight;

		private int columns;

		private int rows;

		/// <summary>
		/// Counter used to skip obstacles already seen in another cell during one grid search.
		/// </summary>
		private int visitStamp;

		/// <summary>
		/// Jitter source for ComputeForce, seeded with a fixed value in Initialize.
		/// </summary>
		private RandomSampler random;

		private double initialStep;

		private double maxStep;

		private double minStep;

		/// <summary>
		/// Extra distance around a segment's bounding box that grid searches cover, set to 2 *
		/// distance + 100.
		/// </summary>
		private double searchMargin;

		/// <summary>
		/// Node indices of the routed edge's ends; obstacles of these nodes are ignored by
		/// intersection and repulsion.
		/// </summary>
		private int sourceIndex;

		private int targetIndex;

		private const double EnergyThreshold = 1.2;

		private zaldaNia.Algorithms.AbortHandler abortHandler;

		/// <summary>
		/// Distance kept between routes and nodes; RouteEdge temporarily overwrites it with scaled
		/// values and restores it at the end.
		/// </summary>
		private double minimumDistance;

		private bool keepExistingBends;

		private bool routeAllEdges;

		private ObjectArrayList obstacles;

		private const double SpringStrength = 3.0;

		/// <summary>
		/// When true, which is the default, nodes sharing a center are merged, overlapping
		/// obstacles shrink, and existing bends close together are dropped before routing.
		/// </summary>
		public virtual bool EdgeNodeOverlapAllowed
		{
			get
			{
				return edgeNodeOverlapAllowed;
			}
			set
			{
				edgeNodeOverlapAllowed = value;
			}
		}

		public virtual ILayoutAlgorithm CoreLayout
		{
			get
			{
				return coreLayout;
			}
			set
			{
				coreLayout = value;
			}
		}

		/// <summary>
		/// Rejects negative values; zero is accepted.
		/// </summary>
		public virtual double MinimumDistance
		{
			get
			{
				return minimumDistance;
			}
			set
			{
				if (value < 0.0)
				{
					throw new ArgumentException("Negative minimum distance: " + value);
				}
				minimumDistance = value;
			}
		}

		public virtual bool KeepExistingBends
		{
			get
			{
				return keepExistingBends;
			}
			set
			{
				keepExistingBends = value;
			}
		}

		public virtual bool RouteAllEdges
		{
			get
			{
				return routeAllEdges;
			}
			set
			{
				routeAllEdges = value;
			}
		}

		private bool edgeNodeOverlapAllowed = true;

		public OrganicEdgeRouter()
			: this(10.0)
		{
		}

		internal OrganicEdgeRouter(double distance)
		{
			MinimumDistance = distance;
		}

		public OrganicEdgeRouter(ILayoutAlgorithm core)
			: this(10.0)
		{
			coreLayout = core;
		}

		public virtual ILayoutStage CreateNodeEnlargementStage()
		{
			return new NodeEnlargementStage(this);
		}

		/// <summary>
		/// Runs in this order: validate node sizes once, run the core layout, route affected edges,
		/// then lay out self-loops. Nodes must be placed before their obstacles are built.
		/// </summary>
		public virtual void ApplyLayout(LayoutGraph graph)
		{
			// Records whether this call added the validation marker, so only that call removes it
			// and a call that finds the marker present skips validation.
			bool flag = false;
			if (graph.GetDataProvider(NodeSizeCheckedDpKey) == null)
			{
				CheckNodeSizes(graph);
				graph.AddDataProvider(NodeSizeCheckedDpKey, DataProviders.CreateConstantDataProvider(true));
				flag = true;
			}
			if (coreLayout != null)
			{
				coreLayout.ApplyLayout(graph);
			}
			IDataProvider dataProvider = graph.GetDataProvider(AffectedEdgesDpKey);
			// Routing is skipped for graphs without edges or without any edge marked in the
			// provider.
			if (HasAffectedEdges(graph, dataProvider))
			{
				abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(graph);
				LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
				IEdgeMap edgeMap = graph.CreateEdgeMap();
				NodeList nodeList = null;
				// Merging happens before Initialize, so the temporary node rather than the hidden
				// originals becomes an obstacle.
				if (edgeNodeOverlapAllowed)
				{
					nodeList = MergeCoincidentNodes(graph, edgeMap, layoutGraphHider);
				}
				obstacles = new ObjectArrayList(graph.NodeCount);
				Initialize(graph);
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (dataProvider == null || dataProvider.GetBool(edge))
					{
						if (!keepExistingBends)
						{
							LayoutGraphUtilities.ResetPath(graph, edge, true);
						}
						RouteEdge(edge);
						// A route that turns back by more than 90 degrees anywhere is discarded
						// and its path reset.
						if (HasSharpTurns(graph.GetPath(edge)))
						{
							LayoutGraphUtilities.ResetPath(graph, edge, true);
						}
					}
					edgeCursor.Next();
				}
				Cleanup();
				if (edgeNodeOverlapAllowed)
				{
					RestoreMergedNodes(nodeList, graph, edgeMap, layoutGraphHider);
				}
				graph.DisposeEdgeMap(edgeMap);
				SelfLoopRouter selfLoopRouter = new SelfLoopRouter(null);
				selfLoopRouter.LayoutStyle = SelfLoopStyle.Rounded;
				// With an affected-edge provider, self-loops not marked as affected keep their
				// layout through the negated provider; it is removed afterwards so it does not
				// outlive this call.
				if (dataProvider != null)
				{
					graph.AddDataProvider(SelfLoopRouter.KeepSelfLoopLayoutDpKey, DataProviders.CreateNegatedDataProvider(dataProvider));
				}
				selfLoopRouter.ApplyLayout(graph);
				if (dataProvider != null)
				{
					graph.RemoveDataProvider(SelfLoopRouter.KeepSelfLoopLayoutDpKey);
				}
			}
			if (flag)
			{
				graph.RemoveDataProvider(NodeSizeCheckedDpKey);
			}
		}

		private bool HasAffectedEdges(LayoutGraph graph, IDataProvider affectedEdges)
		{
			if (graph.EdgeCount == 0)
			{
				return false;
			}
			if (affectedEdges == null)
			{
				return true;
			}
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				if (affectedEdges.GetBool(edgeCursor.Edge))
				{
					return true;
				}
				edgeCursor.Next();
			}
			return false;
		}

		/// <summary>
		/// Measures the turn angle between each pair of consecutive segments, converted from
		/// radians to degrees, and reports a sharp turn when any angle is above 90 and below 270.
		/// Paths with fewer than three points never count.
		/// </summary>
		private bool HasSharpTurns(YPointPath path)
		{
			bool result = false;
			YPoint[] array = path.ToArray();
			if (array.Length > 2)
			{
				for (int i = 0; i < array.Length - 2; i++)
				{
					YPoint yPoint = array[i];
					YPoint yPoint2 = array[i + 1];
					YPoint yPoint3 = array[i + 2];
					YVector a = new YVector(yPoint, yPoint2);
					YVector b = new YVector(yPoint2, yPoint3);
					double num = YVector.Angle(a, b) * 180.0 / Math.PI;
					if (num > 90.0 && !(num >= 270.0))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		private void CheckNodeSizes(LayoutGraph graph)
		{
			LayoutGraphUtilities.ValidateNodeSizes(graph);
		}

		/// <summary>
		/// Unhides the originals first, then copies each temporary edge's route onto the original
		/// edge recorded in the edge map, and finally removes the temporary node.
		/// </summary>
		private void RestoreMergedNodes(NodeList mergedNodes, LayoutGraph graph, IEdgeMap originalEdges, LayoutGraphHider hider)
		{
			if (mergedNodes != null)
			{
				hider.UnhideAll();
				INodeCursor nodeCursor = mergedNodes.Nodes();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					IEdgeCursor edgeCursor = node.GetEdgeCursor();
					while (edgeCursor.Ok)
					{
						Edge edge = edgeCursor.Edge;
						YPointPath path = graph.GetPath(edge);
						Edge dp = (Edge)originalEdges.Get(edge);
						graph.SetPath(dp, path);
						edgeCursor.Next();
					}
					graph.RemoveNode(node);
					nodeCursor.Next();
				}
			}
		}

		/// <summary>
		/// Builds a temporary node sized to the largest width and largest height in the group,
		/// centered at the group's center. Every edge of a group node is recreated on it with the
		/// same path, mapped back to the original, and hidden along with the original node. Returns
		/// null for fewer than two nodes.
		/// </summary>
		private Node MergeNodes(NodeList nodes, LayoutGraph graph, IEdgeMap originalEdges, LayoutGraphHider hider)
		{
			if (nodes.Count < 2)
			{
				return null;
			}
			Node node = graph.CreateNode();
			double width = 0.0;
			double height = 0.0;
			INodeCursor nodeCursor = nodes.Nodes();
			while (nodeCursor.Ok)
			{
				Node node2 = nodeCursor.Node;
				width = Math.Max(width, graph.GetWidth(node2));
				height = Math.Max(height, graph.GetHeight(node2));
				nodeCursor.Next();
			}
			graph.SetSize(node, width, height);
			graph.SetCenter(node, graph.GetCenter(nodes.FirstNode()));
			INodeCursor nodeCursor2 = nodes.Nodes();
			while (nodeCursor2.Ok)
			{
				Node node3 = nodeCursor2.Node;
				IEdgeCursor edgeCursor = node3.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					YPointPath path = graph.GetPath(edge);
					Edge edge2;
					if (edge.Source == node3)
					{
						edge2 = graph.CreateEdge(node, edge.Target);
					}
					else
					{
						edge2 = graph.CreateEdge(edge.Source, node);
					}
					graph.SetPath(edge2, path);
					originalEdges.Set(edge2, edge);
					hider.Hide(edge);
					edgeCursor.Next();
				}
				hider.Hide(node3);
				nodeCursor2.Next();
			}
			return node;
		}

		/// <summary>
		/// Sorts nodes by center so equal centers form runs and merges runs of two or more into one
		/// temporary node each; the returned list holds those nodes for RestoreMergedNodes.
		/// </summary>
		private NodeList MergeCoincidentNodes(LayoutGraph graph, IEdgeMap originalEdges, LayoutGraphHider hider)
		{
			NodeList nodeList = new NodeList();
			if (graph.NodeCount < 2)
			{
				return nodeList;
			}
			Node[] array = graph.GetNodeArray();
			ArrayUtilities.SortArrayWithComparer(array, new NodeCenterComparer(graph));
			YPoint center = graph.GetCenter(array[0]);
			NodeList nodeList2 = new NodeList(array[0]);
			for (int i = 1; i < array.Length; i++)
			{
				Node node = array[i];
				YPoint center2 = graph.GetCenter(node);
				if (center.Equals(center2))
				{
					nodeList2.Add(node);
					continue;
				}
				if (nodeList2.Count > 1)
				{
					Node node2 = MergeNodes(nodeList2, graph, originalEdges, hider);
					nodeList.Add(node2);
				}
				center = center2;
				nodeList2.Clear();
				nodeList2.Add(node);
			}
			return nodeList;
		}

		/// <summary>
		/// Sets up the per-graph state that RouteEdge depends on: bounds, grid, obstacles and base
		/// distance parameters.
		/// </summary>
		private void Initialize(LayoutGraph graph)
		{
			currentGraph = graph;
			bends = new YList();
			bendPool = new YList();
			bounds = new Rectangle2D();
			IntRectangle boundingBox = graph.GetBoundingBoxInternal();
			bounds.SetFrame(boundingBox.left2, boundingBox.top2, boundingBox.width2, boundingBox.height2);
			random = new RandomSampler(42L);
			// Sizes the grid so cells are roughly square and about N+1 in number, e.g. N = 8 and
			// bounds 200 by 100 give sqrt(9) * 2 = 6 columns and ceil(9 / 6) = 2 rows, with cells
			// 33.3 by 50.
			int num = 1 + graph.N;
			columns = Math.Max(1, LangSupport.TruncateToInt(Math.Ceiling(Math.Sqrt(num) * bounds.width / bounds.height)));
			rows = Math.Max(1, LangSupport.TruncateToInt(Math.Ceiling((double)num / (double)columns)));
			cellWidth = bounds.width / (double)columns;
			cellHeight = bounds.height / (double)rows;
			grid = (ObjectArrayList[][])LangSupport.NewJaggedArray(typeof(ObjectArrayList), rows, columns);
			// Initial capacity of each cell list is 5 plus a quarter of the nodes per cell, using
			// integer division.
			int num2 = 5 + graph.N / (4 * rows * columns);
			for (int num3 = rows - 1; num3 >= 0; num3--)
			{
				ObjectArrayList[] array = grid[num3];
				for (int num4 = columns - 1; num4 >= 0; num4--)
				{
					array[num4] = new ObjectArrayList(num2);
				}
			}
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				INodeLayout nodeLayout = graph.GetNodeLayout(node);
				AddObstacle(node.Index, nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height, minimumDistance);
				nodeCursor.Next();
			}
			// Obstacles enter the grid with their full radius before shrinking, so the grid still
			// covers the shrunken discs.
			if (edgeNodeOverlapAllowed)
			{
				ShrinkOverlappingObstacles();
			}
			SetDistanceParameters(minimumDistance);
			visitStamp = 0;
		}

		/// <summary>
		/// For each pair of discs whose centers are closer than the sum of their base radii plus 3,
		/// scales both base radii by distance / threshold and keeps the smaller of that and the
		/// current radius. For example, base radii 35 and 35 at distance 36.5 give threshold 73,
		/// ratio 0.5 and radii 17.5.
		/// </summary>
		private void ShrinkOverlappingObstacles()
		{
			for (int i = 0; i < obstacles.Count; i++)
			{
				abortHandler.Check();
				CircularObstacle obstacle = (CircularObstacle)obstacles[i];
				for (int j = i + 1; j < obstacles.Count; j++)
				{
					CircularObstacle other = (CircularObstacle)obstacles[j];
					double num = YPoint.Distance(obstacle.CenterX, obstacle.CenterY, other.CenterX, other.CenterY);
					double val = obstacle.BaseRadius + other.BaseRadius + 3.0;
					if (num < val)
					{
						double num2 = num / val;
						double val2 = obstacle.BaseRadius * num2;
						double val3 = other.BaseRadius * num2;
						obstacle.Radius = Math.Min(obstacle.Radius, val2);
						other.Radius = Math.Min(other.Radius, val3);
					}
				}
			}
		}

		/// <summary>
		/// Radius is half the node diagonal plus distance, centered on the node: a 30 by 40 node
		/// with distance 10 gives 25 + 10 = 35.
		/// </summary>
		private void AddObstacle(int nodeIndex, double x, double y, double width, double height, double distance)
		{
			double num = Math.Sqrt(width * width + height * height) * 0.5 + distance;
			CircularObstacle obstacle = new CircularObstacle(nodeIndex, x + width / 2.0, y + height / 2.0, num, 2.0);
			obstacles.Add(obstacle);
			InsertIntoGrid(obstacle);
		}

		/// <summary>
		/// Adds the disc to every cell that its bounding square overlaps, clamped to the grid.
		/// </summary>
		private void InsertIntoGrid(CircularObstacle obstacle)
		{
			int num = Math.Max(0, LangSupport.TruncateToInt((obstacle.CenterX - obstacle.Radius - bounds.left) / cellWidth));
			int num2 = Math.Max(0, LangSupport.TruncateToInt((obstacle.CenterY - obstacle.Radius - bounds.top) / cellHeight));
			int num3 = Math.Min(columns - 1, LangSupport.TruncateToInt((obstacle.CenterX + obstacle.Radius - bounds.left) / cellWidth));
			int num4 = Math.Min(rows - 1, LangSupport.TruncateToInt((obstacle.CenterY + obstacle.Radius - bounds.top) / cellHeight));
			for (int i = num2; i <= num4; i++)
			{
				ObjectArrayList[] array = grid[i];
				for (int j = num; j <= num3; j++)
				{
					array[j].Add(obstacle);
				}
			}
		}

		/// <summary>
		/// Reports whether the segment touches any obstacle disc other than those of the two given
		/// nodes, scanning only grid cells around the segment's box widened by searchMargin.
		/// </summary>
		private bool IntersectsObstacle(double x1, double y1, double x2, double y2, int sourceNode, int targetNode)
		{
			double num = x2 - x1;
			double num2 = y2 - y1;
			double num3 = Math.Sqrt(num * num + num2 * num2);
			int num4 = LangSupport.TruncateToInt(Math.Floor((Math.Min(x1, x2) - bounds.left - searchMargin) / cellWidth));
			int num5 = LangSupport.TruncateToInt(Math.Floor((Math.Min(y1, y2) - bounds.top - searchMargin) / cellHeight));
			int num6 = LangSupport.TruncateToInt(Math.Floor((Math.Max(x1, x2) - bounds.left + searchMargin) / cellWidth)) + 1;
			int num7 = LangSupport.TruncateToInt(Math.Floor((Math.Max(y1, y2) - bounds.top + searchMargin) / cellHeight)) + 1;
			num4 = Math.Max(0, num4);
			num5 = Math.Max(0, num5);
			num6 = Math.Min(num6, grid[0].Length);
			num7 = Math.Min(num7, grid.Length);
			// A fresh stamp lets each disc be tested once even if it sits in several scanned
			// cells.
			visitStamp++;
			for (int i = num5; i < num7; i++)
			{
				ObjectArrayList[] array = grid[i];
				for (int j = num4; j < num6; j++)
				{
					ObjectArrayList cell = array[j];
					for (int num8 = cell.Count - 1; num8 >= 0; num8--)
					{
						CircularObstacle obstacle = (CircularObstacle)cell[num8];
						if (obstacle.VisitStamp == visitStamp)
						{
							continue;
						}
						obstacle.VisitStamp = visitStamp;
						if (obstacle.NodeIndex == sourceNode || obstacle.NodeIndex == targetNode)
						{
							continue;
						}
						double num9 = obstacle.CenterX - x1;
						double num10 = obstacle.CenterY - y1;
						// num11 is the disc center's position along the segment measured from the
						// first point, and num13 is the center's distance to the infinite line.
						double num11 = (num9 * num + num10 * num2) / num3;
						double num12 = (0.0 - num11) / num3;
						double a = num9 + num12 * num;
						double a2 = num10 + num12 * num2;
						double num13 = Math.Sqrt(a * a + a2 * a2);
						// Only discs reaching the line can hit. A hit is either endpoint strictly
						// inside the disc, or the perpendicular foot within the segment with the
						// line strictly closer than the radius.
						if (!(num13 > obstacle.Radius))
						{
							if (!(Math.Sqrt(num9 * num9 + num10 * num10) >= obstacle.Radius))
							{
								return true;
							}
							double num14 = obstacle.CenterX - x2;
							double num15 = obstacle.CenterY - y2;
							if (!(Math.Sqrt(num14 * num14 + num15 * num15) >= obstacle.Radius))
							{
								return true;
							}
							if (num11 >= 0.0 && num11 < num3 && !(num13 >= obstacle.Radius))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// With distance 10 this gives initial step 2, max step 6, min step 0.1 and search margin
		/// 120.
		/// </summary>
		private void SetDistanceParameters(double distance)
		{
			initialStep = 1.5 + distance * 0.05;
			minimumDistance = distance;
			maxStep = distance * 0.6;
			minStep = 0.1;
			outerDistanceSquared = 2.0 * distance;
			outerDistanceSquared *= outerDistanceSquared;
			innerDistanceSquared = 0.5 * distance;
			innerDistanceSquared *= innerDistanceSquared;
			searchMargin = 2.0 * distance + 100.0;
		}

		private void Cleanup()
		{
			currentGraph = null;
			bends = null;
			grid = null;
			bendPool = null;
		}

		/// <summary>
		/// Builds the bend chain of source, kept existing bends and target. If routing is needed,
		/// it refines the chain from coarse to fine spacing and relaxes it at each level, then
		/// writes the interior bends back as the edge's points.
		/// </summary>
		private void RouteEdge(Edge edge)
		{
			Node node = edge.Source;
			Node node2 = edge.Target;
			sourceIndex = node.Index;
			targetIndex = node2.Index;
			IEdgeLayout edgeLayout = currentGraph.GetEdgeLayout(edge);
			bends.Clear();
			YPoint targetPoint = edgeLayout.TargetPoint;
			INodeLayout nodeLayout = currentGraph.GetNodeLayout(node2);
			// End points are absolute: node center plus port offset.
			YPoint yPoint = new YPoint(nodeLayout.X + nodeLayout.Width * 0.5 + targetPoint.X, nodeLayout.Y + nodeLayout.Height * 0.5 + targetPoint.Y);
			targetPoint = edgeLayout.SourcePoint;
			nodeLayout = currentGraph.GetNodeLayout(node);
			YPoint yPoint2 = new YPoint(nodeLayout.X + nodeLayout.Width * 0.5 + targetPoint.X, nodeLayout.Y + nodeLayout.Height * 0.5 + targetPoint.Y);
			int num = 6;
			double distance = minimumDistance;
			// The first parameters use 64 times the base distance, so the initial intersection
			// test scans a margin of 128 times distance plus 100.
			minimumDistance = distance * 64.0;
			SetDistanceParameters(minimumDistance);
			stepSquareSum = 0.0;
			MovingBend bend = CreateBend(yPoint.X, yPoint.Y);
			bend.Cell = bends.AddLast(bend);
			// Existing bends are prepended in reverse, so the final order runs from source to
			// target.
			if (edgeLayout.PointCount() > 0)
			{
				YPoint yPoint3 = new YPoint(yPoint.X, yPoint.Y);
				for (int num2 = edgeLayout.PointCount() - 1; num2 >= 0; num2--)
				{
					YPoint point = edgeLayout.GetPoint(num2);
					// When overlap is allowed, a bend closer than distance + 20 to the last kept
					// point, starting with the target, is dropped.
					if (!edgeNodeOverlapAllowed || YPoint.Distance(yPoint3, point) >= distance + 20.0)
					{
						bend = CreateBend(point.X, point.Y);
						bend.Cell = bends.AddFirst(bend);
						yPoint3 = point;
					}
				}
			}
			bend = CreateBend(yPoint2.X, yPoint2.Y);
			bend.Cell = bends.AddFirst(bend);
			bool flag = false;
			if (routeAllEdges)
			{
				flag = true;
			}
			else
			{
				ListCell lastCell = bends.LastCell;
				for (ListCell listCell = bends.FirstCell; listCell != lastCell; listCell = listCell.Succ())
				{
					MovingBend current = (MovingBend)listCell.Info;
					MovingBend next = (MovingBend)listCell.Succ().Info;
					if (flag = IntersectsObstacle(current.X, current.Y, next.X, next.Y, sourceIndex, targetIndex))
					{
						break;
					}
				}
			}
			// Edges whose segments hit nothing keep their points unless RouteAllEdges is set.
			if (flag)
			{
				// Coarse subdivision halves the spacing from 32 times distance until the chain has
				// at least 8 bends or the spacing reaches distance; num ends as the exponent last
				// used.
				while (bends.Count < 8)
				{
					if (num <= 0)
					{
						break;
					}
					num--;
					minimumDistance = distance * (1 << num);
					SetDistanceParameters(minimumDistance);
					Subdivide(minimumDistance);
				}
				Force force = new Force();
				ResetBends(initialStep);
				// With distance 10 and num ending at 4, rounds run at spacings 160 (no new
				// subdivision), then 80, 40 and 20, stopping once distance * 2^level is at most
				// max(10, 0.2 * distance).
				int level = Math.Max(num, 1);
				bool firstRound = true;
				double limit = Math.Max(10.0, distance * 0.2);
				while (!(distance * (1 << level) <= limit))
				{
					if (level < 0)
					{
						break;
					}
					abortHandler.Check();
					if (!firstRound)
					{
						minimumDistance = distance * (double)(1 << level);
						SetDistanceParameters(minimumDistance);
						Subdivide(minimumDistance);
						ResetBends(initialStep);
					}
					firstRound = false;
					level--;
					// Each round runs 30 iterations, then up to 150 - 20 * level more while the
					// average squared step is at least 1.2 * (level + 2), so finer levels get more
					// extra iterations.
					int extraIterations = 150 - level * 20;
					int iterations = 30;
					while (iterations-- > 0 || (extraIterations-- > 0 && stepSquareSum / bends.Count >= EnergyThreshold * (level + 2)))
					{
						if (bends.Count > 2)
						{
							ListCell lastCell2 = bends.LastCell;
							// The source bend only receives repulsion added from its right
							// segment, so its force is cleared first; each later bend's force is
							// overwritten by its own ComputeRepulsion call before the next bend
							// adds to it.
							MovingBend first = (MovingBend)bends.FirstCell.Info;
							first.Bias = 0.0;
							first.ForceY = 0.0;
							first.ForceX = 0.0;
							// Repulsion runs through the target too, so the last interior bend
							// also gets the force of its right segment.
							for (ListCell listCell2 = bends.FirstCell.Succ(); listCell2 != null; listCell2 = listCell2.Succ())
							{
								MovingBend current = (MovingBend)listCell2.Info;
								ComputeRepulsion(current);
							}
							for (ListCell listCell3 = bends.FirstCell.Succ(); listCell3 != lastCell2; listCell3 = listCell3.Succ())
							{
								MovingBend current = (MovingBend)listCell3.Info;
								double length = ComputeForce(current, force);
								UpdateStep(current, force, length);
							}
							// Bends move only after all forces are computed, so every force in one
							// iteration uses the same positions.
							for (ListCell listCell4 = bends.FirstCell.Succ(); listCell4 != lastCell2; listCell4 = listCell4.Succ())
							{
								MovingBend current = (MovingBend)listCell4.Info;
								MoveBend(current);
							}
						}
						// With no interior bends nothing can move, so extra iterations are
						// cancelled.
						if (bends.Count < 3)
						{
							extraIterations = 0;
						}
					}
				}
			}
			// Points are rewritten from the chain whether or not routing ran; a chain of only the
			// two end points leaves the edge straight.
			edgeLayout.ClearPoints();
			if (bends.Count > 2)
			{
				RemoveCollinearBends();
				ListCell lastCell3 = bends.LastCell;
				ListCell listCell5 = bends.FirstCell.Succ();
				while (listCell5 != lastCell3)
				{
					bend = (MovingBend)listCell5.Info;
					edgeLayout.AddPoint(bend.X, bend.Y);
					listCell5 = listCell5.Succ();
				}
			}
			// Restores the base distance after the scaled parameters.
			ReleaseAllBends();
			minimumDistance = distance;
		}

		/// <summary>
		/// Walks triples and removes the middle bend when the next point lies within 0.5 of the
		/// line through the previous kept point and the middle one (squared distance below 0.25);
		/// the first and last bends are never removed.
		/// </summary>
		private void RemoveCollinearBends()
		{
			double num = 0.25;
			if (bends.Count < 3)
			{
				return;
			}
			ListCell cell = bends.FirstCell;
			MovingBend first = (MovingBend)cell.Info;
			double x1 = first.X;
			double y1 = first.Y;
			cell = cell.Succ();
			MovingBend second = (MovingBend)cell.Info;
			double x2 = second.X;
			double y2 = second.Y;
			cell = cell.Succ();
			while (cell != null)
			{
				MovingBend third = (MovingBend)cell.Info;
				double a = x2 - x1;
				double b = y2 - y1;
				double x3 = third.X;
				double y3 = third.Y;
				double a2 = x3 - x1;
				double b2 = y3 - y1;
				double num2 = 0.0 - (a2 * a + b2 * b) / (a * a + b * b);
				double a3 = a2 + num2 * a;
				double a4 = b2 + num2 * b;
				if (a3 * a3 + a4 * a4 < num)
				{
					// After a removal, the line still starts at the last kept point and now
					// extends to the third point.
					ReleaseBend((MovingBend)bends.RemoveCell(cell.Pred()));
					x2 = x3;
					y2 = y3;
				}
				else
				{
					x1 = x2;
					y1 = y2;
					x2 = x3;
					y2 = y3;
				}
				cell = cell.Succ();
			}
		}

		private MovingBend CreateBend(double x, double y)
		{
			if (bendPool.Count > 0)
			{
				MovingBend bend = (MovingBend)bendPool.Pop();
				bend.Reset();
				bend.X = x;
				bend.Y = y;
				return bend;
			}
			return new MovingBend(x, y);
		}

		private void ReleaseBend(MovingBend bend)
		{
			bendPool.Push(bend);
		}

		private void ReleaseAllBends()
		{
			bendPool.Splice(bends);
		}

		/// <summary>
		/// Interior bends get fresh state and the given step; the sum counts their squared steps
		/// plus 2.4.
		/// </summary>
		private void ResetBends(double step)
		{
			ListCell lastCell = bends.LastCell;
			for (ListCell cell = bends.FirstCell.Succ(); cell != lastCell; cell = cell.Succ())
			{
				MovingBend bend = (MovingBend)cell.Info;
				bend.Reset();
				bend.StepLength = step;
			}
			stepSquareSum = 2.4 + (double)(bends.Count - 2) * (step * step);
		}

		/// <summary>
		/// New bends go before each segment's end, and the walk moves on to that end's successor,
		/// so new bends are not subdivided again in the same pass.
		/// </summary>
		private void Subdivide(double distance)
		{
			ListCell listCell = bends.FirstCell.Succ();
			while (listCell != null)
			{
				SubdivideSegment((MovingBend)listCell.Pred().Info, (MovingBend)listCell.Info, distance);
				listCell = listCell.Succ();
			}
		}

		/// <summary>
		/// Splits a segment longer than distance into equal parts with at most 10 new bends: length
		/// 250 at distance 100 gives ceil(2.5) - 1 = 2 bends spaced 83.3 apart.
		/// </summary>
		private void SubdivideSegment(MovingBend start, MovingBend end, double distance)
		{
			double num = end.X - start.X;
			double num2 = end.Y - start.Y;
			double num3 = Math.Sqrt(num * num + num2 * num2);
			if (num3 > distance)
			{
				int num4 = Math.Min(10, LangSupport.TruncateToInt(Math.Ceiling(num3 / distance)) - 1);
				double num5 = num / (double)(num4 + 1);
				double num6 = num2 / (double)(num4 + 1);
				double num7 = start.X + num5;
				double num8 = start.Y + num6;
				for (int i = 0; i < num4; i++)
				{
					MovingBend bend = CreateBend(num7, num8);
					bend.Cell = bends.InsertBefore(bend, end.Cell);
					num7 += num5;
					num8 += num6;
				}
			}
		}

		/// <summary>
		/// Computes the repulsion of nearby obstacles on the segment from previous to bend, stores
		/// it as this bend's force and adds the same vector to the previous bend. Calling it for
		/// consecutive bends in order gives each interior bend the sum from its two segments.
		/// </summary>
		private void ComputeRepulsion(MovingBend bend)
		{
			visitStamp++;
			MovingBend previous = (MovingBend)bend.Cell.Pred().Info;
			double forceX = 0.0;
			double forceY = 0.0;
			double dx = bend.X - previous.X;
			double dy = bend.Y - previous.Y;
			double length = Math.Sqrt(dx * dx + dy * dy);
			// A zero-length segment gets no repulsion, but the bend's force is still reset to
			// zero.
			if (length > 1E-06)
			{
				double inverse = 1.0 / length;
				double dirX = dx * inverse;
				double dirY = dy * inverse;
				int minColumn = LangSupport.TruncateToInt(Math.Floor((Math.Min(bend.X, previous.X) - bounds.left - searchMargin) / cellWidth));
				int minRow = LangSupport.TruncateToInt(Math.Floor((Math.Min(bend.Y, previous.Y) - bounds.top - searchMargin) / cellHeight));
				int maxColumn = LangSupport.TruncateToInt(Math.Floor((Math.Max(bend.X, previous.X) - bounds.left + searchMargin) / cellWidth)) + 1;
				int maxRow = LangSupport.TruncateToInt(Math.Floor((Math.Max(bend.Y, previous.Y) - bounds.top + searchMargin) / cellHeight)) + 1;
				minColumn = Math.Max(0, minColumn);
				minRow = Math.Max(0, minRow);
				maxColumn = Math.Min(maxColumn, grid[0].Length);
				maxRow = Math.Min(maxRow, grid.Length);
				for (int i = minRow; i < maxRow; i++)
				{
					ObjectArrayList[] array = grid[i];
					for (int j = minColumn; j < maxColumn; j++)
					{
						ObjectArrayList cell = array[j];
						for (int k = cell.Count - 1; k >= 0; k--)
						{
							CircularObstacle obstacle = (CircularObstacle)cell[k];
							if (obstacle.VisitStamp == visitStamp)
							{
								continue;
							}
							obstacle.VisitStamp = visitStamp;
							if (obstacle.NodeIndex == sourceIndex || obstacle.NodeIndex == targetIndex)
							{
								continue;
							}
							double toX = obstacle.CenterX - previous.X;
							double toY = obstacle.CenterY - previous.Y;
							double previousDistance = Math.Sqrt(toX * toX + toY * toY);
							double toX2 = obstacle.CenterX - bend.X;
							double toY2 = obstacle.CenterY - bend.Y;
							double bendDistance = Math.Sqrt(toX2 * toX2 + toY2 * toY2);
							// Far obstacles are skipped only when the segment is shorter than the
							// margin and both ends lie beyond margin plus radius from the disc
							// center.
							if (!(length < searchMargin) || !(previousDistance > searchMargin + obstacle.Radius) || !(bendDistance > searchMargin + obstacle.Radius))
							{
								// projection is the center's position along the segment from
								// previous, perp is the offset from the line to the center, and
								// the normal points from the center toward the line, away from the
								// obstacle.
								double projection = (toX * dx + toY * dy) / length;
								double factor = (0.0 - projection) / length;
								double perpX = toX + factor * dx;
								double perpY = toY + factor * dy;
								double perpDistance = Math.Sqrt(perpX * perpX + perpY * perpY);
								double normalX;
								double normalY;
								// When the center lies exactly on the line, an arbitrary
								// perpendicular is taken and a tiny distance is used to avoid
								// dividing by zero below.
								if (perpDistance == 0.0)
								{
									normalX = dirY;
									normalY = 0.0 - dirX;
									perpDistance = 1E-05;
								}
								else
								{
									double scale = 0.0 - 1.0 / perpDistance;
									normalX = perpX * scale;
									normalY = perpY * scale;
								}
								double tolerance = 0.999999;
								double start;
								if (perpDistance > 0.0)
								{
									// When the foot lies before the segment, the geometry is
									// scaled by 1 - radius / distance to previous, so distances
									// are measured from the disc edge instead of its center;
									// inside the disc the factor becomes 1E-06.
									if (projection < 0.0)
									{
										if (obstacle.Radius < previousDistance)
										{
											start = 0.0 - projection + projection * obstacle.Radius / previousDistance;
											perpDistance *= 1.0 - obstacle.Radius / previousDistance;
										}
										else
										{
											start = 0.0 - projection + projection * tolerance;
											perpDistance *= 1.0 - tolerance;
										}
									}
									else if (projection > length)
									{
										// When the foot lies past the segment, the same scaling is
										// measured from bend instead.
										if (obstacle.Radius < bendDistance)
										{
											start = 0.0 - projection + (projection - length) * obstacle.Radius / bendDistance;
											perpDistance *= 1.0 - obstacle.Radius / bendDistance;
										}
										else
										{
											start = 0.0 - projection + (projection - length) * tolerance;
											perpDistance *= 1.0 - tolerance;
										}
									}
									else
									{
										// When the foot lies within the segment, the perpendicular
										// distance is reduced by the radius, or made tiny if the
										// line passes through the disc.
										start = 0.0 - projection;
										if (obstacle.Radius < perpDistance)
										{
											perpDistance -= obstacle.Radius;
										}
										else
										{
											perpDistance *= 1.0 - tolerance;
										}
									}
								}
								else
								{
									perpDistance = 1E-07 * (perpDistance + obstacle.Radius);
									start = 0.0 - projection;
								}
								// start and end are the segment ends' positions along the line,
								// relative to the foot.
								double end = start + length;
								double perpSquared = perpDistance * perpDistance;
								double startSquared = start * start;
								double endSquared = end * end;
								double startDistance = Math.Sqrt(startSquared + perpSquared);
								double endDistance = Math.Sqrt(endSquared + perpSquared);
								// Closed-form total of an inverse-square push from the obstacle
								// over every point of the segment: integrating s / r^3 gives the
								// along component and p / r^3 the across component, both scaled by
								// the weight.
								double along = obstacle.Weight * (1.0 / startDistance - 1.0 / endDistance);
								double across = obstacle.Weight * (perpDistance * (end / (perpSquared * endDistance) - start / (perpSquared * startDistance)));
								forceX += dirX * along + normalX * across;
								forceY += dirY * along + normalY * across;
							}
						}
					}
				}
				previous.ForceX += forceX;
				previous.ForceY += forceY;
			}
			bend.ForceX = forceX;
			bend.ForceY = forceY;
		}

		/// <summary>
		/// Sums springs of strength 3 toward both neighbours, the stored repulsion, and jitter
		/// between -0.5 and 0.5 per axis, and returns the magnitude of that sum.
		/// </summary>
		private double ComputeForce(MovingBend bend, Force force)
		{
			MovingBend previous = (MovingBend)bend.Cell.Pred().Info;
			double d;
			double num = (d = previous.X - bend.X);
			double d2;
			double num2 = (d2 = previous.Y - bend.Y);
			double num3 = 3.0;
			d *= num3;
			d2 *= num3;
			MovingBend next = (MovingBend)bend.Cell.Succ().Info;
			double num4 = next.X - bend.X;
			double num5 = next.Y - bend.Y;
			double num6 = 3.0;
			d += num4 * num6;
			d2 += num5 * num6;
			d += bend.ForceX;
			d2 += bend.ForceY;
			d += random.NextDoubleInRange(-0.5, 0.5);
			d2 += random.NextDoubleInRange(-0.5, 0.5);
			force.ForceX = d;
			force.ForceY = d2;
			return Math.Sqrt(d * d + d2 * d2);
		}

		/// <summary>
		/// Adapts the step by the cosine between the new and previous force. When the cosine's sign
		/// matches the last one the step changes by 0.45 * cosine, otherwise by 0.15 * cosine; e.g.
		/// with momentum 0.1 and cosine 1 the step grows by 0.45. Forces of magnitude 1E-05 or less
		/// leave the bend unchanged.
		/// </summary>
		private void UpdateStep(MovingBend bend, Force force, double length)
		{
			if (length > 1E-05)
			{
				bend.PrevLength = bend.Length;
				bend.PrevDirX = bend.DirX;
				bend.PrevDirY = bend.DirY;
				bend.DirX = force.ForceX;
				bend.DirY = force.ForceY;
				bend.Length = length;
				double num = (bend.DirX * bend.PrevDirX + bend.DirY * bend.PrevDirY) / (bend.Length * bend.PrevLength);
				// The old squared step is subtracted and the new one added, so stepSquareSum stays
				// the sum over current steps.
				stepSquareSum -= bend.StepLength * bend.StepLength;
				if (bend.Momentum * num > 0.0)
				{
					bend.StepLength += num * 0.45;
				}
				else
				{
					bend.StepLength += num * 0.15;
				}
				if (bend.StepLength > maxStep)
				{
					bend.StepLength = maxStep;
				}
				else if (bend.StepLength < minStep)
				{
					bend.StepLength = minStep;
				}
				stepSquareSum += bend.StepLength * bend.StepLength;
				bend.Momentum = num;
			}
		}

		/// <summary>
		/// Moves along the force direction by exactly StepLength.
		/// </summary>
		private void MoveBend(MovingBend bend)
		{
			if (bend.Length > 0.0)
			{
				double num = bend.StepLength / bend.Length;
				if (num > 0.0)
				{
					bend.X += num * bend.DirX;
					bend.Y += num * bend.DirY;
				}
			}
		}
	}
}
