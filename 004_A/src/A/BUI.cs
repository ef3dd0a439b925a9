/*
 * Routes graph edges around node obstacles by relaxing each edge as a chain of movable points
 * under spring, obstacle-repulsion and small random forces. PL optionally runs the core layouter,
 * merges nodes that share a center, and has Initialize build a uniform grid of circular node
 * obstacles. It then routes each selected edge with RouteEdge, which relaxes a path only when one
 * of its segments hits an obstacle and then writes the interior points back as bends. Afterwards
 * it restores merged nodes and original edges and runs a post-processor. NodeEnlargementStage
 * wraps another layouter so that it runs on nodes temporarily enlarged to squares around their
 * centers.
 */
using System;
using System.Collections;
namespace A
{
	public class BUI : QZI
	{
		/// <summary>
		/// Compares the centers' V component first and then Q, so that sorting puts nodes with
		/// equal centers next to each other, which MergeCoincidentNodes relies on.
		/// </summary>
		internal class CenterComparer : IComparer
		{
			private HZI graph;

			internal CenterComparer(HZI graph)
			{
				this.graph = graph;
			}

			public virtual int Compare(object o1, object o2)
			{
				EPI first = (EPI)o1;
				EPI second = (EPI)o2;
				OF firstCenter = graph.UV(first);
				OF secondCenter = graph.UV(second);
				if (firstCenter.V < secondCenter.V)
				{
					return -1;
				}
				if (firstCenter.V > secondCenter.V)
				{
					return 1;
				}
				if (firstCenter.Q < secondCenter.Q)
				{
					return -1;
				}
				if (firstCenter.Q > secondCenter.Q)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Orders obstacles by descending Radius: the larger radius compares as smaller and sorts
		/// first.
		/// </summary>
		internal class ObstacleComparer : IComparer
		{
			public ObstacleComparer()
			{
			}

			public virtual int Compare(object o1, object o2)
			{
				Obstacle first = (Obstacle)o1;
				Obstacle second = (Obstacle)o2;
				if (first.Radius < second.Radius)
				{
					return 1;
				}
				if (first.Radius > second.Radius)
				{
					return -1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Circle around a node center. Radius may be shrunk by ShrinkOverlappingObstacles while
		/// BaseRadius keeps the first value. Mark is a visit stamp compared with the router's mark
		/// counter so an obstacle listed in several grid cells is handled once per query; -1 never
		/// equals that counter, which starts at 0 and is incremented before use.
		/// </summary>
		internal class Obstacle
		{
			public double X;

			public double Y;

			public double AuxX;

			public double AuxY;

			public int Mark;

			public double Radius;

			public double BaseRadius;

			public double Weight;

			public int NodeIndex;

			public Obstacle(int nodeIndex, double x, double y, double radius, double weight)
			{
				X = x;
				Y = y;
				NodeIndex = nodeIndex;
				Radius = radius;
				BaseRadius = radius;
				Weight = weight;
				Mark = -1;
			}
		}

		/// <summary>
		/// One point of the polyline being relaxed. Cell is its own list cell in nodes, so
		/// neighbors are reached through Cell.Q() and Cell.V(). Step is the length of its next
		/// move.
		/// </summary>
		internal class PathNode
		{
			public double Step;

			public double X;

			public double Y;

			public double ForceX;

			public double ForceY;

			public double ForceLength;

			public double PreviousForceLength;

			public double Correlation;

			public TII Cell;

			public double PreviousForceX;

			public double PreviousForceY;

			public double RepulsionX;

			public double RepulsionY;

			public double Extra;

			public PathNode(double x, double y)
			{
				Reset();
				X = x;
				Y = y;
			}

			/// <summary>
			/// The force lengths and PreviousForceY start at 1E-06 instead of zero, so the first
			/// correlation in UpdateStep divides by nonzero lengths. ForceY is first set to 0 and
			/// then overwritten with 1E-06.
			/// </summary>
			public virtual void Reset()
			{
				PreviousForceLength = 1E-06;
				Correlation = 0.1;
				ForceLength = 1E-06;
				Extra = (RepulsionY = (RepulsionX = 0.0));
				ForceX = (ForceY = 0.0);
				ForceY = 1E-06;
				Step = 0.0;
				PreviousForceX = 0.0;
				PreviousForceY = 1E-06;
			}
		}

		/// <summary>
		/// Scratch holder that ComputeForce fills and UpdateStep reads, reused for every node.
		/// </summary>
		internal class Vector
		{
			public double X;

			public double Y;
		}

		/// <summary>
		/// Runs the wrapped layouter on nodes grown into squares whose side is the node diagonal
		/// plus 2.5 times the router's minimalDistance. After the run it gives each node its old
		/// size back, centered where the layouter placed the square. QL accepts any graph when
		/// nothing is wrapped.
		/// </summary>
		private sealed class NodeEnlargementStage : QZI
		{
			private CVI coreLayouter;

			private readonly BUI router;

			internal NodeEnlargementStage(BUI router)
			{
				this.router = router;
			}

			public bool QL(HZI graph)
			{
				return coreLayouter == null || coreLayouter.QL(graph);
			}

			public void PL(HZI graph)
			{
				CVI layouter = YX;
				if (layouter == null)
				{
					return;
				}
				// Width and height are saved at F*2 and F*2+1, so every node's F must lie in
				// 0..GI-1.
				double[] sizes = new double[graph.GI * 2];
				XII nodeCursor = graph.HP();
				while (nodeCursor.U)
				{
					int index = nodeCursor.YI.F * 2;
					HWI box = graph.EV(nodeCursor.YI);
					sizes[index++] = box.D;
					sizes[index] = box.O;
					// Example: a 30 by 40 box with minimalDistance 10 has diagonal 50, so it
					// becomes a 75 by 75 square on the same center.
					double size = Math.Sqrt(box.D * box.D + box.O * box.O) + router.minimalDistance * 2.5;
					double centerX = box.Q + box.D * 0.5;
					double centerY = box.S + box.O * 0.5;
					box.H(size, size);
					box.L(centerX - size * 0.5, centerY - size * 0.5);
					nodeCursor.K();
				}
				layouter.PL(graph);
				XII restoreCursor = graph.HP();
				while (restoreCursor.U)
				{
					int index = restoreCursor.YI.F * 2;
					HWI box = graph.EV(restoreCursor.YI);
					// The center is read after the layouter ran, so the restored box keeps the new
					// position and only the size reverts.
					double centerX = box.Q + box.D * 0.5;
					double centerY = box.S + box.O * 0.5;
					box.H(sizes[index], sizes[index + 1]);
					box.L(centerX - sizes[index] * 0.5, centerY - sizes[index + 1] * 0.5);
					restoreCursor.K();
				}
			}

			public CVI YX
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
		}

		private const double ConvergenceFactor = 1.2;

		private const double SpringFactor = 3.0;

		private CVI coreLayouter;

		private HZI graph;

		private TF.NF bounds;

		private double energy;

		/// <summary>
		/// rowCount by columnCount lists of obstacles; each obstacle is listed in every cell its
		/// bounding square overlaps.
		/// </summary>
		private JIP[][] grid;

		private MRI nodes;

		private MRI nodePool;

		private double halfDistanceSquared;

		private double doubleDistanceSquared;

		private double cellWidth;

		private double cellHeight;

		private int columnCount;

		private int rowCount;

		/// <summary>
		/// Visit stamp incremented once per IntersectsObstacle query and once per ComputeRepulsion
		/// segment.
		/// </summary>
		private int mark;

		private MTV random;

		private double initialStep;

		private double maxStep;

		private double minStep;

		private double searchMargin;

		/// <summary>
		/// Endpoint nodes of the edge being routed; their own obstacles are ignored so the path may
		/// leave and enter them.
		/// </summary>
		private int sourceIndex;

		private int targetIndex;

		private TG abortHandler;

		private double minimalDistance;

		private bool usingBends;

		private bool routeAlways;

		private JIP obstacles;

		/// <summary>
		/// The default minimal distance is 10.
		/// </summary>
		public BUI()
			: this(10.0)
		{
		}

		private bool handleOverlaps = true;

		public BUI(double minimalDistance)
		{
			this.minimalDistance = minimalDistance;
		}

		/// <summary>
		/// Marks that node sizes are already checked. PL sets it only when absent and removes only
		/// what it set.
		/// </summary>
		private static readonly string NodeSizeCheckedKey = "y.layout.router.ORGANIC_EDGE_ROUTER_NODE_SIZE_CHECKED_DPKEY";

		/// <summary>
		/// When the graph provides data under this key, only edges for which W returns true are
		/// routed, and the same data is handed to the post-processor.
		/// </summary>
		public static readonly object LO = "y.layout.router.OrganicEdgeRouter.ROUTE_EDGE_DPKEY";

		/// <summary>
		/// Returns false when any node or group node has zero width or height, unless the check key
		/// is present, and otherwise defers to the core layouter if one is set.
		/// </summary>
		public virtual bool QL(HZI graph)
		{
			if (graph.YI(NodeSizeCheckedKey) == null)
			{
				try
				{
					CheckNodeSizes(graph);
				}
				catch (ArgumentException)
				{
					return false;
				}
			}
			if (coreLayouter == null)
			{
				return true;
			}
			return coreLayouter.QL(graph);
		}

		public virtual bool OVI
		{
			get
			{
				return handleOverlaps;
			}
			set
			{
				handleOverlaps = value;
			}
		}

		public virtual void PL(HZI graph)
		{
			bool sizesChecked = false;
			if (graph.YI(NodeSizeCheckedKey) == null)
			{
				// Unlike QL, a zero-sized node here lets the ArgumentException escape.
				CheckNodeSizes(graph);
				graph.SV(NodeSizeCheckedKey, LNV.P(true));
				sizesChecked = true;
			}
			if (coreLayouter != null)
			{
				// The core layouter runs first, so obstacles and endpoints are taken from its
				// final node positions.
				coreLayouter.PL(graph);
			}
			abortHandler = TG.II(graph);
			ENV hider = new ENV(graph);
			// originalEdges maps each replacement edge created by MergeNodes to the edge it
			// replaced; it is given back to the graph through PV once routing ends.
			PII originalEdges = graph.RV();
			ZPI mergedNodes = null;
			if (handleOverlaps)
			{
				// Nodes with exactly equal centers are fused into one hidden-away replacement so
				// they act as a single obstacle.
				mergedNodes = MergeCoincidentNodes(graph, originalEdges, hider);
			}
			obstacles = new JIP(graph.RP);
			GRI selection = null;
			if (Initialize(graph))
			{
				selection = graph.YI(LO);
				CRI edgeCursor = graph.ZP();
				while (edgeCursor.U)
				{
					WRI edge = edgeCursor.SI;
					if (selection == null || selection.W(edge))
					{
						// Without usingBends the current path first goes through QTI.K, so
						// relaxation starts from what that call leaves. A result with a turn
						// sharper than 90 degrees goes through the same call again afterwards.
						if (!usingBends)
						{
							QTI.K(graph, edge);
						}
						RouteEdge(edge);
						if (HasSharpTurn(graph.LQ(edge)))
						{
							QTI.K(graph, edge);
						}
					}
					edgeCursor.K();
				}
				// Drops the grid, lists and graph reference of this run; the obstacles list stays
				// until the next PL replaces it.
				ReleaseResources();
			}
			if (handleOverlaps)
			{
				// Copies paths routed on replacement edges back to the original edges and removes
				// the merged helper nodes.
				RestoreMergedNodes(mergedNodes, graph, originalEdges, hider);
			}
			graph.PV(originalEdges);
			FMI postProcessor = new FMI();
			postProcessor.YW = INI.I;
			// The post-processor is restricted to the selected edges through FMI.VQ, and that
			// entry is removed again after it runs.
			if (selection != null)
			{
				graph.SV(FMI.VQ, LNV.S(selection));
			}
			postProcessor.PL(graph);
			if (selection != null)
			{
				graph.DV(FMI.VQ);
			}
			if (sizesChecked)
			{
				graph.DV(NodeSizeCheckedKey);
			}
		}

		/// <summary>
		/// Returns true as soon as, for three consecutive points, the angle HF.T gives between the
		/// incoming and outgoing segment, in degrees, lies strictly between 90 and 270. Paths with
		/// two or fewer points return false.
		/// </summary>
		private bool HasSharpTurn(XF path)
		{
			bool result = false;
			OF[] points = path.L();
			if (points.Length > 2)
			{
				for (int i = 0; i < points.Length - 2; i++)
				{
					OF first = points[i];
					OF second = points[i + 1];
					OF third = points[i + 2];
					HF incoming = new HF(first, second);
					HF outgoing = new HF(second, third);
					double angle = HF.T(incoming, outgoing);
					double degrees = angle * 180.0 / Math.PI;
					if (degrees > 90.0 && degrees < 270.0)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The graph must implement both GG and EZI or the casts throw.
		/// </summary>
		private void CheckNodeSizes(HZI graph)
		{
			CheckNodeSizes((GG)graph, (EZI)graph);
		}

		/// <summary>
		/// Nodes reported by the IZV.P provider go to AA and all others to YA. Without that
		/// provider, no node counts as a group node. Both checks are virtual, so subclasses can
		/// relax them.
		/// </summary>
		private void CheckNodeSizes(GG graph, EZI layout)
		{
			GRI groupNodes = graph.YI(IZV.P);
			if (groupNodes == null)
			{
				groupNodes = LNV.P(false);
			}
			for (BK cursor = graph.QI(); cursor.L; cursor.K())
			{
				object node = cursor.H();
				if (groupNodes.W(node))
				{
					AA(layout, node);
				}
				else
				{
					YA(layout, node);
				}
			}
		}

		/// <summary>
		/// Throws when box.D or box.O, used as width and height throughout this class, is exactly
		/// zero.
		/// </summary>
		protected virtual void YA(EZI layout, object node)
		{
			HWI box = layout.EV(node);
			if (box.D == 0.0)
			{
				throw new ArgumentException("Graph contains nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
			if (box.O == 0.0)
			{
				throw new ArgumentException("Graph contains nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
		}

		protected virtual void AA(EZI layout, object node)
		{
			HWI box = layout.EV(node);
			if (box.D == 0.0)
			{
				throw new ArgumentException("Graph contains group nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
			if (box.O == 0.0)
			{
				throw new ArgumentException("Graph contains group nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
		}

		/// <summary>
		/// Unhides everything the hider hid. For each merged node, it copies each incident
		/// replacement edge's path to the edge found for it in originalEdges, then removes the
		/// merged node.
		/// </summary>
		private void RestoreMergedNodes(ZPI mergedNodes, HZI graph, PII originalEdges, ENV hider)
		{
			if (mergedNodes == null)
			{
				return;
			}
			hider.Z();
			XII nodeCursor = mergedNodes.UP();
			while (nodeCursor.U)
			{
				EPI node = nodeCursor.YI;
				CRI edgeCursor = node.JI();
				while (edgeCursor.U)
				{
					WRI edge = edgeCursor.SI;
					XF path = graph.LQ(edge);
					WRI original = (WRI)originalEdges.Z(edge);
					graph.EQ(original, path);
					edgeCursor.K();
				}
				graph.WI(node);
				nodeCursor.K();
			}
		}

		/// <summary>
		/// The merged node gets the largest width and largest height among the members and the
		/// first member's center, which all members share. Each incident edge is replaced by one
		/// attached to the merged node with the same path, recorded in originalEdges and hidden.
		/// Each member is hidden too. Groups below two nodes return null.
		/// </summary>
		private EPI MergeNodes(ZPI group, HZI graph, PII originalEdges, ENV hider)
		{
			if (group.Count < 2)
			{
				return null;
			}
			EPI merged = graph.HI();
			double width = 0.0;
			double height = 0.0;
			XII nodeCursor = group.UP();
			while (nodeCursor.U)
			{
				EPI node = nodeCursor.YI;
				width = Math.Max(width, graph.RQ(node));
				height = Math.Max(height, graph.IQ(node));
				nodeCursor.K();
			}
			graph.SQ(merged, width, height);
			graph.QQ(merged, graph.UV(group.KP()));
			XII groupCursor = group.UP();
			while (groupCursor.U)
			{
				EPI node = groupCursor.YI;
				CRI edgeCursor = node.JI();
				while (edgeCursor.U)
				{
					WRI edge = edgeCursor.SI;
					XF path = graph.LQ(edge);
					WRI replacement;
					if (edge.U == node)
					{
						replacement = graph.ZI(merged, edge.K);
					}
					else
					{
						replacement = graph.ZI(edge.U, merged);
					}
					graph.EQ(replacement, path);
					originalEdges.M(replacement, edge);
					hider.T(edge);
					edgeCursor.K();
				}
				hider.T(node);
				groupCursor.K();
			}
			return merged;
		}

		/// <summary>
		/// Sorts nodes by center and walks the sorted array, collecting runs of exactly equal
		/// centers. Example: for three nodes where two share a center, those two form a run and are
		/// merged, and the third stays alone. Graphs with fewer than two nodes yield an empty set.
		/// </summary>
		private ZPI MergeCoincidentNodes(HZI graph, PII originalEdges, ENV hider)
		{
			ZPI mergedNodes = new ZPI();
			if (graph.RP < 2)
			{
				return mergedNodes;
			}
			EPI[] sorted = graph.XP();
			LDI.H(sorted, new CenterComparer(graph));
			OF center = graph.UV(sorted[0]);
			ZPI group = new ZPI(sorted[0]);
			for (int i = 1; i < sorted.Length; i++)
			{
				EPI node = sorted[i];
				OF nodeCenter = graph.UV(node);
				if (!center.Equals(nodeCenter))
				{
					if (group.Count > 1)
					{
						EPI merged = MergeNodes(group, graph, originalEdges, hider);
						mergedNodes.W(merged);
					}
					center = nodeCenter;
					group.Clear();
					group.W(node);
					continue;
				}
				group.W(node);
			}
			if (group.Count > 1)
			{
				mergedNodes.W(MergeNodes(group, graph, originalEdges, hider));
			}
			return mergedNodes;
		}

		/// <summary>
		/// Sizes the grid to about one cell per node plus one. Example: GI 15, bounds.P 200 and
		/// bounds.V 100 give count 16 and 4 * 2 = 8 columns, then ceil(16 / 8) = 2 rows, with cells
		/// 25 by 50.
		/// </summary>
		private bool Initialize(HZI graph)
		{
			this.graph = graph;
			nodes = new MRI();
			nodePool = new MRI();
			bounds = new TF.NF();
			MF box = graph.JV();
			bounds.O(box.R, box.I, box.V, box.P);
			// The fixed seed makes the jitter added in ComputeForce the same sequence on every
			// run.
			random = new MTV(42L);
			int count = 1 + graph.GI;
			columnCount = Math.Max(1, BEV.R(Math.Ceiling(Math.Sqrt(count) * bounds.P / bounds.V)));
			rowCount = Math.Max(1, BEV.R(Math.Ceiling((double)count / (double)columnCount)));
			cellWidth = bounds.P / (double)columnCount;
			cellHeight = bounds.V / (double)rowCount;
			grid = (JIP[][])(object)BEV.R(typeof(JIP), rowCount, columnCount);
			// Initial list capacity is 5 plus a quarter of the average node count per cell.
			int capacity = 5 + graph.GI / (4 * rowCount * columnCount);
			for (int row = rowCount - 1; row >= 0; row--)
			{
				JIP[] cells = grid[row];
				for (int column = columnCount - 1; column >= 0; column--)
				{
					cells[column] = new JIP(capacity);
				}
			}
			XII nodeCursor = graph.HP();
			while (nodeCursor.U)
			{
				EPI node = nodeCursor.YI;
				HWI nodeBox = graph.EV(node);
				// One obstacle per node, with minimalDistance as margin around the node's half
				// diagonal.
				AddObstacle(node.F, nodeBox.Q, nodeBox.S, nodeBox.D, nodeBox.O, minimalDistance);
				nodeCursor.K();
			}
			if (handleOverlaps)
			{
				// Shrinking happens after insertion, so grid membership uses the unshrunk radius
				// and covers the smaller circle as well.
				ShrinkOverlappingObstacles();
			}
			// Sets step sizes and search margin for the base minimal distance.
			SetDistanceParameters(minimalDistance);
			mark = 0;
			return graph != null;
		}

		/// <summary>
		/// Checks every pair of obstacles. When two centers are closer than their base radii plus
		/// 3, both radii are scaled by distance / required, keeping the smallest value any pair
		/// gives. Example: base radii 20 and 30 at distance 26.5 need 53, so ratio 0.5 makes them
		/// 10 and 15.
		/// </summary>
		private void ShrinkOverlappingObstacles()
		{
			for (int i = 0; i < obstacles.get_Count(); i++)
			{
				abortHandler.U();
				Obstacle first = (Obstacle)obstacles.QP(i);
				for (int j = i + 1; j < obstacles.get_Count(); j++)
				{
					Obstacle second = (Obstacle)obstacles.QP(j);
					double distance = OF.D(first.X, first.Y, second.X, second.Y);
					double required = first.BaseRadius + second.BaseRadius + 3.0;
					if (distance < required)
					{
						double ratio = distance / required;
						double firstRadius = first.BaseRadius * ratio;
						double secondRadius = second.BaseRadius * ratio;
						first.Radius = Math.Min(first.Radius, firstRadius);
						second.Radius = Math.Min(second.Radius, secondRadius);
					}
				}
			}
		}

		/// <summary>
		/// Example: a 30 by 40 node with margin 10 gets radius 25 + 10 = 35, centered on the box,
		/// with weight 2.0.
		/// </summary>
		private void AddObstacle(int nodeIndex, double x, double y, double width, double height, double margin)
		{
			double radius = Math.Sqrt(width * width + height * height) * 0.5 + margin;
			Obstacle obstacle = new Obstacle(nodeIndex, x + width / 2.0, y + height / 2.0, radius, 2.0);
			obstacles.W(obstacle);
			InsertObstacle(obstacle);
		}

		/// <summary>
		/// Adds the obstacle to every cell its bounding square overlaps, with the column and row
		/// range clamped to the grid.
		/// </summary>
		private void InsertObstacle(Obstacle obstacle)
		{
			int minColumn = Math.Max(0, BEV.R((obstacle.X - obstacle.Radius - bounds.R) / cellWidth));
			int minRow = Math.Max(0, BEV.R((obstacle.Y - obstacle.Radius - bounds.I) / cellHeight));
			int maxColumn = Math.Min(columnCount - 1, BEV.R((obstacle.X + obstacle.Radius - bounds.R) / cellWidth));
			int maxRow = Math.Min(rowCount - 1, BEV.R((obstacle.Y + obstacle.Radius - bounds.I) / cellHeight));
			for (int row = minRow; row <= maxRow; row++)
			{
				JIP[] cells = grid[row];
				for (int column = minColumn; column <= maxColumn; column++)
				{
					cells[column].W(obstacle);
				}
			}
		}

		/// <summary>
		/// Reports whether segment (x1,y1)-(x2,y2) passes inside any obstacle other than the two
		/// given nodes' own. Only cells covering the segment's bounding box widened by searchMargin
		/// are searched.
		/// </summary>
		private bool IntersectsObstacle(double x1, double y1, double x2, double y2, int sourceNode, int targetNode)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			double length = Math.Sqrt(dx * dx + dy * dy);
			int minColumn = BEV.R(Math.Floor((Math.Min(x1, x2) - bounds.R - searchMargin) / cellWidth));
			int minRow = BEV.R(Math.Floor((Math.Min(y1, y2) - bounds.I - searchMargin) / cellHeight));
			int maxColumn = BEV.R(Math.Floor((Math.Max(x1, x2) - bounds.R + searchMargin) / cellWidth)) + 1;
			int maxRow = BEV.R(Math.Floor((Math.Max(y1, y2) - bounds.I + searchMargin) / cellHeight)) + 1;
			minColumn = Math.Max(0, minColumn);
			minRow = Math.Max(0, minRow);
			// Upper bounds are exclusive, hence the +1 and the clamping to the array lengths.
			maxColumn = Math.Min(maxColumn, grid[0].Length);
			maxRow = Math.Min(maxRow, grid.Length);
			mark++;
			for (int row = minRow; row < maxRow; row++)
			{
				JIP[] cells = grid[row];
				for (int column = minColumn; column < maxColumn; column++)
				{
					JIP cell = cells[column];
					for (int i = cell.get_Count() - 1; i >= 0; i--)
					{
						Obstacle obstacle = (Obstacle)cell.QP(i);
						if (obstacle.Mark == mark)
						{
							continue;
						}
						obstacle.Mark = mark;
						if (obstacle.NodeIndex == sourceNode)
						{
							continue;
						}
						if (obstacle.NodeIndex == targetNode)
						{
							continue;
						}
						double offsetX = obstacle.X - x1;
						double offsetY = obstacle.Y - y1;
						// projection is the center's offset measured along the segment from its
						// start, and adding factor * (dx, dy) strips that part to leave the
						// perpendicular. Example: segment (0,0)-(10,0), obstacle (4,3) with radius
						// 5: perpendicular 3, start distance 5 (not inside), end distance about
						// 6.7, projection 4 within [0,10), so it hits.
						double projection = (offsetX * dx + offsetY * dy) / length;
						double factor = -projection / length;
						double perpendicularX = offsetX + factor * dx;
						double perpendicularY = offsetY + factor * dy;
						double distance = Math.Sqrt(perpendicularX * perpendicularX + perpendicularY * perpendicularY);
						if (distance > obstacle.Radius)
						{
							continue;
						}
						double startDistance = Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
						if (startDistance < obstacle.Radius)
						{
							return true;
						}
						double endX = obstacle.X - x2;
						double endY = obstacle.Y - y2;
						double endDistance = Math.Sqrt(endX * endX + endY * endY);
						if (endDistance < obstacle.Radius)
						{
							return true;
						}
						if (projection >= 0.0 && projection < length && distance < obstacle.Radius)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Example for distance 10: initialStep 2, maxStep 6, minStep 0.1, searchMargin 120. This
		/// also overwrites minimalDistance, which RouteEdge restores at its end.
		/// </summary>
		private void SetDistanceParameters(double distance)
		{
			initialStep = 1.5 + distance * 0.05;
			minimalDistance = distance;
			maxStep = distance * 0.6;
			minStep = 0.1;
			doubleDistanceSquared = 2.0 * distance;
			doubleDistanceSquared *= doubleDistanceSquared;
			halfDistanceSquared = 0.5 * distance;
			halfDistanceSquared *= halfDistanceSquared;
			searchMargin = 2.0 * distance + 100.0;
		}

		private void ReleaseResources()
		{
			graph = null;
			nodes = null;
			grid = null;
			nodePool = null;
		}

		private void RouteEdge(WRI edge)
		{
			EPI source = edge.U;
			EPI target = edge.K;
			sourceIndex = source.F;
			targetIndex = target.F;
			OWI edgePath = graph.HV(edge);
			nodes.Clear();
			OF offset = edgePath.H;
			HWI box = graph.EV(target);
			// Endpoints are node centers shifted by the edge's port offsets, H for the target and
			// L for the source.
			OF targetPoint = new OF(box.Q + box.D * 0.5 + offset.R, box.S + box.O * 0.5 + offset.I);
			offset = edgePath.L;
			box = graph.EV(source);
			OF sourcePoint = new OF(box.Q + box.D * 0.5 + offset.R, box.S + box.O * 0.5 + offset.I);
			// Starts with a coarse spacing of 64 times the minimal distance, for example 640 for
			// distance 10.
			int level = 6;
			double originalDistance = minimalDistance;
			minimalDistance = originalDistance * (double)(1 << level);
			SetDistanceParameters(minimalDistance);
			energy = 0.0;
			// The chain is built from the target point, the bends from last to first, and the
			// source point through nodes.L and nodes.O. The endpoints are the list's ends, and the
			// loops below never move them.
			PathNode node = CreateNode(targetPoint.R, targetPoint.I);
			node.Cell = nodes.L(node);
			if (edgePath.V() > 0)
			{
				OF previous = new OF(targetPoint.R, targetPoint.I);
				for (int i = edgePath.V() - 1; i >= 0; i--)
				{
					OF bend = edgePath.Q(i);
					// With overlap handling, a bend closer than originalDistance + 20 to the last
					// kept point is dropped.
					if (!handleOverlaps || OF.D(previous, bend) >= originalDistance + 20.0)
					{
						node = CreateNode(bend.R, bend.I);
						node.Cell = nodes.O(node);
						previous = bend;
					}
				}
			}
			node = CreateNode(sourcePoint.R, sourcePoint.I);
			node.Cell = nodes.O(node);
			bool blocked = false;
			// routeAlways skips the test and relaxes every edge. Otherwise segments are tested in
			// order and the first hit stops the test. An unblocked edge still has its kept bends
			// rewritten below.
			if (routeAlways)
			{
				blocked = true;
			}
			else
			{
				TII last = nodes.OI;
				for (TII cell = nodes.DI; cell != last; cell = cell.V())
				{
					PathNode start = (PathNode)cell.S;
					PathNode end = (PathNode)cell.V().S;
					blocked = IntersectsObstacle(start.X, start.Y, end.X, end.Y, sourceIndex, targetIndex);
					if (blocked)
					{
						break;
					}
				}
			}
			if (blocked)
			{
				// Halves the spacing and subdivides until at least 8 points exist or level reaches
				// 0. Example: spacing 10, one 500-long segment: level 5 (320) gives 3 points,
				// level 4 (160) gives 5, level 3 (80) gives 9 and stops.
				while (nodes.Count < 8 && level > 0)
				{
					level--;
					minimalDistance = originalDistance * (double)(1 << level);
					SetDistanceParameters(minimalDistance);
					Subdivide(minimalDistance);
				}
				Vector force = new Vector();
				ResetSteps(initialStep);
				int round = Math.Max(level, 1);
				bool first = true;
				double minSpacing = Math.Max(10.0, originalDistance * 0.2);
				// Each later round halves the spacing, subdivides and resets steps, until the
				// spacing would fall to minSpacing. Example: distance 10 from level 3: the rounds
				// run at spacing 80, 40 and 20, then 10 > 10 fails.
				while (originalDistance * (double)(1 << round) > minSpacing && round >= 0)
				{
					abortHandler.U();
					if (!first)
					{
						minimalDistance = originalDistance * (double)(1 << round);
						SetDistanceParameters(minimalDistance);
						Subdivide(minimalDistance);
						ResetSteps(initialStep);
					}
					first = false;
					round--;
					// Allowed iterations grow as the spacing gets finer: 110, 130 and 150 for
					// round 2, 1 and 0.
					int iterations = 150 - round * 20;
					int checks = 30;
					// At least 30 passes run, and during them the iterations counter is not
					// decremented because of short-circuiting. More passes follow while iterations
					// remain and the average energy per point is at least 1.2 * (round + 2).
					while (checks-- > 0 || (iterations-- > 0 && energy / (double)nodes.Count >= 1.2 * (double)(round + 2)))
					{
						if (nodes.Count > 2)
						{
							TII last = nodes.OI;
							PathNode head = (PathNode)nodes.DI.S;
							// ComputeRepulsion overwrites a node's repulsion with its incoming
							// segment's force and adds the outgoing one to the predecessor. The
							// head has no incoming segment, so its accumulators are zeroed here.
							head.RepulsionX = (head.RepulsionY = (head.Extra = 0.0));
							for (TII cell = nodes.DI.V(); cell != null; cell = cell.V())
							{
								ComputeRepulsion((PathNode)cell.S);
							}
							for (TII cell = nodes.DI.V(); cell != last; cell = cell.V())
							{
								PathNode current = (PathNode)cell.S;
								double length = ComputeForce(current, force);
								UpdateStep(current, force, length);
							}
							// Moves run only after every force is computed, so all points update
							// from the same positions.
							for (TII cell = nodes.DI.V(); cell != last; cell = cell.V())
							{
								Move((PathNode)cell.S);
							}
						}
						if (nodes.Count < 3)
						{
							// With under three points there is nothing to move, so only the
							// remaining mandatory passes run.
							iterations = 0;
						}
					}
				}
			}
			// Bends are replaced by the interior points. The endpoints are not written, since they
			// are the port positions.
			edgePath.O();
			if (nodes.Count > 2)
			{
				RemoveCollinearNodes();
				TII last = nodes.OI;
				for (TII cell = nodes.DI.V(); cell != last; cell = cell.V())
				{
					PathNode bendNode = (PathNode)cell.S;
					edgePath.D(bendNode.X, bendNode.Y);
				}
			}
			ReleaseAllNodes();
			// SetDistanceParameters overwrote the field during refinement, so the base distance is
			// put back for the next edge.
			minimalDistance = originalDistance;
		}

		/// <summary>
		/// Uses a window of first, middle and current point. If the squared distance of current
		/// from the line through first and middle is below 0.25 (0.5 units), the middle point is
		/// removed and first stays. Example: (0,0),(5,0),(10,0.3) gives 0.09, so (5,0) goes. The
		/// head and tail are never removed.
		/// </summary>
		private void RemoveCollinearNodes()
		{
			double tolerance = 0.25;
			if (nodes.Count < 3)
			{
				return;
			}
			TII cell = nodes.DI;
			PathNode node = (PathNode)cell.S;
			double firstX = node.X;
			double firstY = node.Y;
			cell = cell.V();
			node = (PathNode)cell.S;
			double middleX = node.X;
			double middleY = node.Y;
			for (cell = cell.V(); cell != null; cell = cell.V())
			{
				PathNode current = (PathNode)cell.S;
				double dx = middleX - firstX;
				double dy = middleY - firstY;
				double lastX = current.X;
				double lastY = current.Y;
				double offsetX = lastX - firstX;
				double offsetY = lastY - firstY;
				double factor = (0.0 - (offsetX * dx + offsetY * dy)) / (dx * dx + dy * dy);
				double distanceX = offsetX + factor * dx;
				double distanceY = offsetY + factor * dy;
				if (distanceX * distanceX + distanceY * distanceY < tolerance)
				{
					ReleaseNode((PathNode)nodes.JI(cell.Q()));
					middleX = lastX;
					middleY = lastY;
				}
				else
				{
					firstX = middleX;
					firstY = middleY;
					middleX = lastX;
					middleY = lastY;
				}
			}
		}

		/// <summary>
		/// Reuses a pooled node when available. Callers set Cell themselves.
		/// </summary>
		private PathNode CreateNode(double x, double y)
		{
			if (nodePool.Count > 0)
			{
				PathNode node = (PathNode)nodePool.RI();
				node.Reset();
				node.X = x;
				node.Y = y;
				return node;
			}
			return new PathNode(x, y);
		}

		private void ReleaseNode(PathNode node)
		{
			nodePool.II(node);
		}

		private void ReleaseAllNodes()
		{
			nodePool.RP(nodes);
		}

		/// <summary>
		/// Resets interior points to the given step and sets energy to 2.4 plus the sum of their
		/// squared steps. Example: 9 points with step 2 give 2.4 + 7 * 4 = 30.4. UpdateStep keeps
		/// this sum current.
		/// </summary>
		private void ResetSteps(double step)
		{
			TII last = nodes.OI;
			TII cell;
			for (cell = nodes.DI.V(); cell != last; cell = cell.V())
			{
				PathNode node = (PathNode)cell.S;
				node.Reset();
				node.Step = step;
			}
			energy = 2.4 + (double)(nodes.Count - 2) * (step * step);
		}

		/// <summary>
		/// Subdivides each segment from a cell's predecessor to that cell. New points are anchored
		/// at end.Cell, and the loop moves on from end, so they are not split again in the same
		/// call.
		/// </summary>
		private void Subdivide(double distance)
		{
			TII cell = nodes.DI;
			while ((cell = cell.V()) != null)
			{
				SubdivideSegment((PathNode)cell.Q().S, (PathNode)cell.S, distance);
			}
		}

		/// <summary>
		/// Inserts ceil(length / distance) - 1 equally spaced points, at most 10. Example: length
		/// 250, distance 80 gives 3 points 62.5 apart. Longer segments are refined again in later
		/// rounds.
		/// </summary>
		private void SubdivideSegment(PathNode start, PathNode end, double distance)
		{
			double dx = end.X - start.X;
			double dy = end.Y - start.Y;
			double length = Math.Sqrt(dx * dx + dy * dy);
			if (length > distance)
			{
				int count = Math.Min(10, BEV.R(Math.Ceiling(length / distance)) - 1);
				double stepX = dx / (double)(count + 1);
				double stepY = dy / (double)(count + 1);
				double x = start.X + stepX;
				double y = start.Y + stepY;
				for (int i = 0; i < count; i++)
				{
					PathNode node = CreateNode(x, y);
					node.Cell = nodes.T(node, end.Cell);
					x += stepX;
					y += stepY;
				}
			}
		}

		/// <summary>
		/// Sums the push of nearby obstacles on the segment from the predecessor to this node. A
		/// segment of length 1E-06 or less gets no force and sets the node's repulsion to zero.
		/// </summary>
		private void ComputeRepulsion(PathNode node)
		{
			mark++;
			PathNode previous = (PathNode)node.Cell.Q().S;
			double forceX;
			double forceY = (forceX = 0.0);
			double dx = node.X - previous.X;
			double dy = node.Y - previous.Y;
			double length = Math.Sqrt(dx * dx + dy * dy);
			if (length > 1E-06)
			{
				double inverse = 1.0 / length;
				double unitX = dx * inverse;
				double unitY = dy * inverse;
				int minColumn = BEV.R(Math.Floor((Math.Min(node.X, previous.X) - bounds.R - searchMargin) / cellWidth));
				int minRow = BEV.R(Math.Floor((Math.Min(node.Y, previous.Y) - bounds.I - searchMargin) / cellHeight));
				int maxColumn = BEV.R(Math.Floor((Math.Max(node.X, previous.X) - bounds.R + searchMargin) / cellWidth)) + 1;
				int maxRow = BEV.R(Math.Floor((Math.Max(node.Y, previous.Y) - bounds.I + searchMargin) / cellHeight)) + 1;
				minColumn = Math.Max(0, minColumn);
				minRow = Math.Max(0, minRow);
				maxColumn = Math.Min(maxColumn, grid[0].Length);
				maxRow = Math.Min(maxRow, grid.Length);
				for (int row = minRow; row < maxRow; row++)
				{
					JIP[] cells = grid[row];
					for (int column = minColumn; column < maxColumn; column++)
					{
						JIP cell = cells[column];
						for (int i = cell.get_Count() - 1; i >= 0; i--)
						{
							Obstacle obstacle = (Obstacle)cell.QP(i);
							if (obstacle.Mark == mark)
							{
								continue;
							}
							obstacle.Mark = mark;
							if (obstacle.NodeIndex == sourceIndex || obstacle.NodeIndex == targetIndex)
							{
								continue;
							}
							double previousOffsetX = obstacle.X - previous.X;
							double previousOffsetY = obstacle.Y - previous.Y;
							double distanceToPrevious = Math.Sqrt(previousOffsetX * previousOffsetX + previousOffsetY * previousOffsetY);
							double nodeOffsetX = obstacle.X - node.X;
							double nodeOffsetY = obstacle.Y - node.Y;
							double distanceToNode = Math.Sqrt(nodeOffsetX * nodeOffsetX + nodeOffsetY * nodeOffsetY);
							// A short segment ignores obstacles farther than searchMargin plus
							// their radius from both of its ends.
							if (length < searchMargin && distanceToPrevious > searchMargin + obstacle.Radius && distanceToNode > searchMargin + obstacle.Radius)
							{
								continue;
							}
							double projection = (previousOffsetX * dx + previousOffsetY * dy) / length;
							double factor = -projection / length;
							double perpendicularX = previousOffsetX + factor * dx;
							double perpendicularY = previousOffsetY + factor * dy;
							double distance = Math.Sqrt(perpendicularX * perpendicularX + perpendicularY * perpendicularY);
							double normalX;
							double normalY;
							if (distance != 0.0)
							{
								// The normal runs from the obstacle center toward the line, so a
								// positive normal force pushes the segment away.
								double scale = -1.0 / distance;
								normalX = perpendicularX * scale;
								normalY = perpendicularY * scale;
							}
							else
							{
								// A center exactly on the line takes the segment's right-hand
								// perpendicular, and a tiny distance avoids dividing by zero.
								normalX = unitY;
								normalY = -unitX;
								distance = 1E-05;
							}
							// Inside a circle the distance is cut to 1E-06 of its value, which
							// makes the force very large.
							double retain = 0.999999;
							double along;
							if (distance > 0.0)
							{
								if (projection < 0.0)
								{
									if (obstacle.Radius < distanceToPrevious)
									{
										along = -projection + projection * obstacle.Radius / distanceToPrevious;
										distance *= 1.0 - obstacle.Radius / distanceToPrevious;
									}
									else
									{
										along = -projection + projection * retain;
										distance *= 1.0 - retain;
									}
								}
								else if (projection > length)
								{
									if (obstacle.Radius < distanceToNode)
									{
										along = -projection + (projection - length) * obstacle.Radius / distanceToNode;
										distance *= 1.0 - obstacle.Radius / distanceToNode;
									}
									else
									{
										along = -projection + (projection - length) * retain;
										distance *= 1.0 - retain;
									}
								}
								else
								{
									// Within the span of the segment, the distance is reduced by
									// the radius, so the force grows as the segment nears the
									// circle's edge.
									along = -projection;
									if (obstacle.Radius < distance)
									{
										distance -= obstacle.Radius;
									}
									else
									{
										distance *= 1.0 - retain;
									}
								}
							}
							else
							{
								distance = 1E-07 * (distance + obstacle.Radius);
								along = -projection;
							}
							double alongEnd = along + length;
							double distanceSquared = distance * distance;
							double alongSquared = along * along;
							double alongEndSquared = alongEnd * alongEnd;
							double startDistance = Math.Sqrt(alongSquared + distanceSquared);
							double endDistance = Math.Sqrt(alongEndSquared + distanceSquared);
							// These are the exact integrals, over the segment, of an
							// inverse-square field from the obstacle center, split into the part
							// along the segment and the normal part, each scaled by Weight.
							double tangential = obstacle.Weight * (1.0 / startDistance - 1.0 / endDistance);
							double normal = obstacle.Weight * (distance * (alongEnd / (distanceSquared * endDistance) - along / (distanceSquared * startDistance)));
							forceX += unitX * tangential + normalX * normal;
							forceY += unitY * tangential + normalY * normal;
						}
					}
				}
				// The same force is added to the predecessor, so every interior point ends with
				// the sum of both of its segments' forces.
				previous.RepulsionX += forceX;
				previous.RepulsionY += forceY;
			}
			node.RepulsionX = forceX;
			node.RepulsionY = forceY;
		}

		/// <summary>
		/// Spring pull of 3 times the offset to each neighbor, plus repulsion, plus jitter from
		/// random.V(-0.5, 0.5) on each axis. Example: neighbors (0,0) and (10,0) and node (5,2)
		/// give a spring force of (0, -12). Returns the force length.
		/// </summary>
		private double ComputeForce(PathNode node, Vector force)
		{
			PathNode previous = (PathNode)node.Cell.Q().S;
			double x = (previous.X - node.X) * 3.0;
			double y = (previous.Y - node.Y) * 3.0;
			PathNode next = (PathNode)node.Cell.V().S;
			x += (next.X - node.X) * 3.0;
			y += (next.Y - node.Y) * 3.0;
			x += node.RepulsionX;
			y += node.RepulsionY;
			x += random.V(-0.5, 0.5);
			y += random.V(-0.5, 0.5);
			force.X = x;
			force.Y = y;
			return Math.Sqrt(x * x + y * y);
		}

		/// <summary>
		/// Ignores forces of length 1E-05 or less. Otherwise correlation is the cosine between the
		/// new and previous force. When its sign matches the last correlation, the step changes by
		/// 0.45 times it, and otherwise by 0.15 times it, clamped to [minStep, maxStep]. Example:
		/// step 2 with a steady force and cosine 1 becomes 2.45.
		/// </summary>
		private void UpdateStep(PathNode node, Vector force, double length)
		{
			if (length > 1E-05)
			{
				node.PreviousForceLength = node.ForceLength;
				node.PreviousForceX = node.ForceX;
				node.PreviousForceY = node.ForceY;
				node.ForceX = force.X;
				node.ForceY = force.Y;
				node.ForceLength = length;
				double dot = node.ForceX * node.PreviousForceX + node.ForceY * node.PreviousForceY;
				double correlation = dot / (node.ForceLength * node.PreviousForceLength);
				energy -= node.Step * node.Step;
				if (node.Correlation * correlation > 0.0)
				{
					node.Step += correlation * 0.45;
				}
				else
				{
					node.Step += correlation * 0.15;
				}
				if (node.Step > maxStep)
				{
					node.Step = maxStep;
				}
				else if (node.Step < minStep)
				{
					node.Step = minStep;
				}
				energy += node.Step * node.Step;
				node.Correlation = correlation;
			}
		}

		/// <summary>
		/// Moves the node by exactly Step along its current force direction.
		/// </summary>
		private void Move(PathNode node)
		{
			if (node.ForceLength > 0.0)
			{
				double factor = node.Step / node.ForceLength;
				if (factor > 0.0)
				{
					node.X += factor * node.ForceX;
					node.Y += factor * node.ForceY;
				}
			}
		}

		public virtual CVI YX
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
		/// Minimal distance, used as the obstacle margin and the base of all spacing and step
		/// sizes.
		/// </summary>
		public virtual double YVI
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

		public virtual bool AVI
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

		public virtual bool LVI
		{
			get
			{
				return routeAlways;
			}
			set
			{
				routeAlways = value;
			}
		}

		/// <summary>
		/// The returned stage reads this router's minimalDistance when it runs, not when it is
		/// created.
		/// </summary>
		public virtual QZI XVI()
		{
			return new NodeEnlargementStage(this);
		}
	}
}
