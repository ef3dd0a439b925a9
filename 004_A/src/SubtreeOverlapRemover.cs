/*
 * Pulls each subtree of a laid-out tree toward its parent along the edge that joins them, as far
 * as it can go without adding overlaps the starting layout did not already have. ApplyLayoutCore
 * directs the tree from its root and ranks nodes deepest first. It wraps every node, label box and
 * edge segment, extra multi-edge segments included, in a PlaneItem, and records the starting
 * overlaps once in initialOverlaps. For each non-root node, MoveSubtree binary-searches a shift
 * along its in-edge; after each trial HasNewOverlaps refreshes the moved items and runs
 * IntersectionAlgorithm with an OverlapHandler that reports only pairs absent from that record.
 * PlaneItem marked flags are shared state between these steps: CollectRelevantItems marks the
 * items of the subtree being moved and unmarks the rest, and the node, edge and edge–label tests
 * count only pairs with exactly one marked item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using static zaldaNia.Algorithms.Util.Comparers;
using zaldaNia.Layout;

internal class SubtreeOverlapRemover : MultiStageLayout
{
	/// <summary>
	/// Orders out-edges by the angle of their target around center, counted from startAngle. Angles
	/// below startAngle get 2π added, so every angle falls in [startAngle, startAngle + 2π).
	/// Compare returns 1 when edge1's angle is smaller, so a sort yields decreasing angle. Example
	/// with startAngle 0: targets at π/2 and −π/2 become π/2 and 3π/2, and the 3π/2 edge sorts
	/// first.
	/// </summary>
	private sealed class EdgeAngleComparer : IComparer<object>
	{
		private readonly YPoint center;
		private readonly double startAngle;
		private readonly SubtreeOverlapRemover owner;
		public EdgeAngleComparer(SubtreeOverlapRemover owner, YPoint center, double startAngle)
		{
			this.owner = owner;
			this.center = center;
			this.startAngle = startAngle;
		}
		public int Compare(object edge1, object edge2)
		{
			YPoint target1 = owner.graph.GetCenter(((Edge)edge1).Target);
			YPoint target2 = owner.graph.GetCenter(((Edge)edge2).Target);
			double angle1 = SubtreeOverlapRemover.GetAngle(center, target1);
			if (angle1 < startAngle)
			{
				angle1 += 6.2831853071795862;
			}
			double angle2 = SubtreeOverlapRemover.GetAngle(center, target2);
			if (angle2 < startAngle)
			{
				angle2 += 6.2831853071795862;
			}
			if (!(angle1 < angle2))
			{
				if (!(angle1 > angle2))
				{
					return 0;
				}
				return -1;
			}
			return 1;
		}
	}
	/// <summary>
	/// Wraps a node, node label or edge segment for the intersection sweep; kind holds 0, 1 or 2 as
	/// the constants below name them. shape is what the sweep tests and is swapped as the layout
	/// moves. cachedBox means different things per kind: a node's unenlarged bounding box, or a
	/// label's box relative to its node's center. id alone decides Equals and GetHashCode, and
	/// CreatePlaneItems gives each item its own id.
	/// </summary>
	internal class PlaneItem : IPlaneObject
	{
		internal const sbyte NodeKind = 0;
		internal const sbyte EdgeKind = 1;
		internal const sbyte LabelKind = 2;
		private object item;
		private IPlaneObject shape;
		private sbyte kind;
		internal int id;
		private YRectangle cachedBox;
		private bool marked;
		private EdgeOffset edgeOffset;
		private readonly SubtreeOverlapRemover owner;
		/// <summary>
		/// Edge items never keep the given box, so their cachedBox stays null.
		/// </summary>
		public PlaneItem(SubtreeOverlapRemover owner, object item, int id, IPlaneObject shape, YRectangle box, sbyte kind)
		{
			this.owner = owner;
			cachedBox = null;
			edgeOffset = null;
			this.id = id;
			this.item = item;
			this.shape = shape;
			this.kind = kind;
			if (kind != 1)
			{
				cachedBox = box;
			}
		}
		public PlaneItem(SubtreeOverlapRemover owner, object item, int id, IPlaneObject shape, sbyte kind)
		{
			this.owner = owner;
			cachedBox = null;
			edgeOffset = null;
			this.id = id;
			this.item = item;
			this.shape = shape;
			this.kind = kind;
		}
		/// <summary>
		/// The offset is kept only for edge items; for any other kind it is dropped and
		/// HasEdgeOffset returns false.
		/// </summary>
		public PlaneItem(SubtreeOverlapRemover owner, object item, int id, IPlaneObject shape, sbyte kind, EdgeOffset offset)
		{
			this.owner = owner;
			cachedBox = null;
			edgeOffset = null;
			this.id = id;
			this.item = item;
			this.shape = shape;
			this.kind = kind;
			if (kind == 1)
			{
				edgeOffset = offset;
			}
		}
		public virtual bool HasEdgeOffset()
		{
			return edgeOffset != null;
		}
		public virtual EdgeOffset GetEdgeOffset()
		{
			return edgeOffset;
		}
		public virtual bool IsMarked()
		{
			return marked;
		}
		public virtual void SetMarked(bool value)
		{
			marked = value;
		}
		public virtual bool IsMarkedNode()
		{
			return marked && kind == 0;
		}
		public virtual YRectangle GetCachedBox()
		{
			return cachedBox;
		}
		public virtual void SetCachedBox(YRectangle box)
		{
			cachedBox = box;
		}
		public virtual void SetShape(IPlaneObject value)
		{
			shape = value;
		}
		public virtual bool IsNodeItem()
		{
			return kind == 0;
		}
		public virtual bool IsEdgeItem()
		{
			return kind == 1;
		}
		public virtual bool IsLabelItem()
		{
			return kind == 2;
		}
		public virtual object GetItem()
		{
			return item;
		}
		public virtual IPlaneObject GetShape()
		{
			return shape;
		}
		public virtual sbyte GetKind()
		{
			return kind;
		}
		/// <summary>
		/// Taken from the current shape, not from cachedBox, so for a moved node it includes the
		/// objectMargin enlargement.
		/// </summary>
		public virtual YRectangle BoundingBox
		{
			get
			{
				return shape.BoundingBox;
			}
		}
		public override bool Equals(object other)
		{
			return other is PlaneItem && ((PlaneItem)other).id == id;
		}
		public override int GetHashCode()
		{
			return id;
		}
	}
	/// <summary>
	/// Unordered pair of items used as the key in initialOverlaps. (a, b) equals (b, a) because
	/// Equals checks both orders by id, and the XOR hash is symmetric to match. Example: ids 3 and
	/// 5 hash to 6 in either order.
	/// </summary>
	internal class ItemPairKey
	{
		internal PlaneItem first;
		internal PlaneItem second;
		private readonly SubtreeOverlapRemover owner;
		public ItemPairKey(SubtreeOverlapRemover owner, PlaneItem first, PlaneItem second)
		{
			this.owner = owner;
			this.first = first;
			this.second = second;
		}
		public override bool Equals(object other)
		{
			if (other is ItemPairKey)
			{
				ItemPairKey key = (ItemPairKey)other;
				if (first.id == key.first.id && second.id == key.second.id)
				{
					return true;
				}
				return first.id == key.second.id && second.id == key.first.id;
			}
			return false;
		}
		public override int GetHashCode()
		{
			int firstHash = first.GetHashCode();
			int secondHash = second.GetHashCode();
			return firstHash ^ secondHash;
		}
	}
	/// <summary>
	/// Receives candidate pairs from IntersectionAlgorithm and runs the exact test that fits their
	/// two kinds. With recordInitial set, it stores every colliding pair in owner.initialOverlaps
	/// and skips the marked-flag filter. Otherwise it sets overlapFound only for a colliding pair
	/// not already stored there, so overlaps present in the starting layout never block a move.
	/// </summary>
	internal class OverlapHandler : IntersectionAlgorithm.IIntersectionHandler
	{
		private bool overlapFound;
		private bool recordInitial;
		private readonly SubtreeOverlapRemover owner;
		public OverlapHandler(SubtreeOverlapRemover owner, bool recordInitial)
		{
			this.owner = owner;
			this.recordInitial = recordInitial;
			overlapFound = false;
			// A recording handler starts the record afresh; a checking handler leaves it
			// untouched.
			if (recordInitial)
			{
				owner.initialOverlaps.Clear();
			}
		}
		public virtual bool GetOverlapFound()
		{
			return overlapFound;
		}
		private bool IsNewOverlap(ItemPairKey key)
		{
			return !owner.initialOverlaps.ContainsKey(key);
		}
		public virtual void CheckIntersection(object object1, object object2)
		{
			PlaneItem item1 = (PlaneItem)object1;
			PlaneItem item2 = (PlaneItem)object2;
			// Cheap box test first; every branch below needs the boxes to meet.
			if (!YRectangle.Intersects(item1.BoundingBox, item2.BoundingBox))
			{
				return;
			}
			ItemPairKey key = new ItemPairKey(owner, item1, item2);
			PlaneItem nodeItem;
			PlaneItem labelItem;
			PlaneItem labelPart;
			PlaneItem edgePart;
			// Neither item is a label: node–node, edge–edge or node–edge.
			if (!item1.IsLabelItem() && !item2.IsLabelItem())
			{
				if (item1.IsNodeItem() && item2.IsNodeItem())
				{
					if ((owner.HasSingleMarkedFlag(item1, item2) || recordInitial) && owner.DoItemsCollide(item1, item2))
					{
						if (recordInitial)
						{
							owner.initialOverlaps[key] = key;
							return;
						}
						if (IsNewOverlap(key))
						{
							overlapFound = true;
							return;
						}
					}
				}
				else
				{
					if (item1.IsEdgeItem() && item2.IsEdgeItem())
					{
						Edge edge1 = (Edge)item1.GetItem();
						Edge edge2 = (Edge)item2.GetItem();
						// Items of the same edge, such as an edge and its own offset segments, are
						// never compared with each other.
						if (edge1 != edge2 && (owner.HasSingleMarkedFlag(item1, item2) || recordInitial))
						{
							LineSegment segment1 = (LineSegment)item1.GetShape();
							LineSegment segment2 = (LineSegment)item2.GetShape();
							if (LineSegment.GetIntersection(segment1, segment2) != null)
							{
								if (recordInitial)
								{
									owner.initialOverlaps[key] = key;
									return;
								}
								if (IsNewOverlap(key))
								{
									overlapFound = true;
									return;
								}
							}
						}
					}
					else
					{
						if (item1.IsNodeItem() && item2.IsEdgeItem() || (item1.IsEdgeItem() && item2.IsNodeItem()))
						{
							Node node = (Node)((!item1.IsNodeItem()) ? item2.GetItem() : item1.GetItem());
							Edge edge = (Edge)((!item1.IsEdgeItem()) ? item2.GetItem() : item1.GetItem());
							// An edge always touches its own end nodes, so those pairs are
							// skipped.
							if (edge.Source != node && edge.Target != node && (owner.HasSingleMarkedFlag(item1, item2) || recordInitial))
							{
								LineSegment segment = (LineSegment)((!item1.IsEdgeItem()) ? item2.GetShape() : item1.GetShape());
								if (owner.IsNodeNearSegment(node, segment))
								{
									if (recordInitial)
									{
										owner.initialOverlaps[key] = key;
										return;
									}
									if (IsNewOverlap(key))
									{
										overlapFound = true;
										return;
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Label–label pairs count whenever their boxes meet, with no marked-flag filter
				// and no finer test.
				if (item1.IsLabelItem() && item2.IsLabelItem())
				{
					if (recordInitial)
					{
						owner.initialOverlaps[key] = key;
						return;
					}
					if (IsNewOverlap(key))
					{
						overlapFound = true;
						return;
					}
				}
				else
				{
					// One label and one edge: the edge segment must cross the label's box.
					if (!item1.IsNodeItem() && !item2.IsNodeItem())
					{
						labelPart = ((!item1.IsLabelItem()) ? item2 : item1);
						edgePart = ((!item1.IsLabelItem()) ? item1 : item2);
						if ((owner.HasSingleMarkedFlag(item1, item2) || recordInitial) && ((LineSegment)edgePart.GetShape()).Intersects(labelPart.GetShape().BoundingBox))
						{
							if (recordInitial)
							{
								owner.initialOverlaps[key] = key;
								return;
							}
							if (IsNewOverlap(key))
							{
								overlapFound = true;
								return;
							}
						}
					}
					else
					{
						// One node and one label; this pair has no marked-flag filter.
						nodeItem = ((!item1.IsNodeItem()) ? item2 : item1);
						labelItem = ((!item1.IsLabelItem()) ? item2 : item1);
						if (owner.IsNodeItemOverlapping(nodeItem, labelItem))
						{
							if (recordInitial)
							{
								owner.initialOverlaps[key] = key;
								return;
							}
							if (IsNewOverlap(key))
							{
								overlapFound = true;
								return;
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// One extra segment of a multi-edge, stored as fixed offsets added to the source and target
	/// node centers, so GetOffsetSegment follows the nodes wherever they move. Example: centers
	/// (0,0) and (100,0) with offsets (0,5) and (0,5) give the segment (0,5)–(100,5).
	/// </summary>
	internal class EdgeOffset
	{
		private Edge edge;
		private YPoint sourceOffset;
		private YPoint targetOffset;
		internal EdgeOffset(Edge edge, YPoint sourceOffset, YPoint targetOffset)
		{
			this.edge = edge;
			this.sourceOffset = sourceOffset;
			this.targetOffset = targetOffset;
		}
		internal virtual LineSegment GetOffsetSegment(LayoutGraph graph)
		{
			YPoint sourceCenter = graph.GetCenter(edge.Source);
			YPoint targetCenter = graph.GetCenter(edge.Target);
			return new LineSegment(YPoint.Add(sourceCenter, sourceOffset), YPoint.Add(targetCenter, targetOffset));
		}
	}
	/// <summary>
	/// Sorts nodes by depthMap value descending. On a tie, when one sizeMap value is more than
	/// SizeDifferenceThreshold below the other, the smaller goes first; otherwise indexMap decides,
	/// ascending. Example: sizes 50 and 200 put the 50 node first, while 50 and 120 are left to
	/// indexMap.
	/// </summary>
	internal class DeepestFirstComparer : IComparer<object>, IOrderedComparer
	{
		internal INodeMap depthMap;
		internal INodeMap sizeMap;
		internal INodeMap indexMap;
		public DeepestFirstComparer(INodeMap depthMap, INodeMap sizeMap, INodeMap indexMap)
		{
			this.depthMap = depthMap;
			this.sizeMap = sizeMap;
			this.indexMap = indexMap;
		}
		public virtual int Compare(object edge1, object edge2)
		{
			Node node1 = (Node)edge1;
			Node node2 = (Node)edge2;
			if (depthMap.GetInt(node1) < depthMap.GetInt(node2))
			{
				return 1;
			}
			if (depthMap.GetInt(node1) > depthMap.GetInt(node2))
			{
				return -1;
			}
			if (IsMuchSmaller(sizeMap.GetInt(node1), sizeMap.GetInt(node2)))
			{
				return -1;
			}
			if (IsMuchSmaller(sizeMap.GetInt(node2), sizeMap.GetInt(node1)))
			{
				return 1;
			}
			if (indexMap.GetInt(node1) < indexMap.GetInt(node2))
			{
				return -1;
			}
			if (indexMap.GetInt(node1) > indexMap.GetInt(node2))
			{
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// True when value1 is below value2 by more than SizeDifferenceThreshold; both branches
		/// compare the same gap, written two ways.
		/// </summary>
		private bool IsMuchSmaller(int value1, int value2)
		{
			if (value1 < value2)
			{
				if (value1 > -1)
				{
					return SizeDifferenceThreshold < value2 - value1;
				}
				return value1 + SizeDifferenceThreshold < value2;
			}
			return false;
		}
	}
	public const sbyte NodeItemKind = 0;
	public const sbyte EdgeItemKind = 1;
	/// <summary>
	/// MoveSubtree stops halving once the remaining search segment is this long or shorter.
	/// </summary>
	private const double MinSearchLength = 10.0;
	private const double SizeDifferenceThreshold = 100.0;
	private LayoutGraph graph;
	/// <summary>
	/// Pairs of items that already overlapped before any move, keyed and valued by ItemPairKey.
	/// CreatePlaneItems fills it, and every later check reads it.
	/// </summary>
	private HashMap initialOverlaps;
	private IDataProvider nodeShapeProvider;
	private IDataProvider labelBoxesProvider;
	private IDataProvider multiEdgesProvider;
	/// <summary>
	/// Slot in the pair of lists from CollectRelevantItems that holds the moved subtree's items;
	/// nearbyListIndex names the slot holding everything near the sweep, moved items included.
	/// </summary>
	private sbyte movedListIndex = 0;
	/// <summary>
	/// Shortest length a subtree's in-edge and its offset segments may be shrunk to.
	/// </summary>
	private int minimumEdgeSpacing = 10;
	/// <summary>
	/// Margin around moved node boxes and around the sweep area; ApplyLayoutCore raises it to at
	/// least 1.
	/// </summary>
	private int objectMargin = 10;
	/// <summary>
	/// Extra clearance needed between a node and a foreign edge segment; also raised to at least 1.
	/// </summary>
	private int nodeEdgeDistance = 1;
	private sbyte nearbyListIndex = 1;
	/// <summary>
	/// Per-node int shape: 0 or no provider means rectangular, 1 means circular, and any other
	/// value matches neither test.
	/// </summary>
	public static readonly NodeDpKey<int> NodeShapeDpKey = new NodeDpKey<int>(typeof(SubtreeOverlapRemover), "NodeShapeDpKey");
	/// <summary>
	/// Per-node list of YRectangle label boxes, each relative to the node's center.
	/// </summary>
	public static readonly NodeDpKey<YList> NodeToLabelBoxesDpKey = new NodeDpKey<YList>(typeof(SubtreeOverlapRemover), "NodeToLabelBoxesDpKey");
	/// <summary>
	/// Per-edge list of EdgeOffset objects, each adding one more segment for that edge.
	/// </summary>
	public static readonly EdgeDpKey<YList> EdgeToMultiEdgesDpKey = new EdgeDpKey<YList>(typeof(SubtreeOverlapRemover), "EdgeToMultiEdgesDpKey");
	// The names CircularLayout registers its data under.
	public static readonly NodeDpKey<int> ExtentModeDpKey = NodeShapeDpKey;
	public static readonly NodeDpKey<YList> LabelBoxesDpKey = NodeToLabelBoxesDpKey;
	public static readonly EdgeDpKey<YList> EdgeOffsetsDpKey = EdgeToMultiEdgesDpKey;
	/// <summary>
	/// A missing provider and a missing list both yield null, which callers treat as no labels.
	/// </summary>
	private YList GetLabelBoxes(Node node)
	{
		if (labelBoxesProvider == null)
		{
			return null;
		}
		return (YList)labelBoxesProvider.Get(node);
	}
	private YList GetMultiEdgeOffsets(Edge edge)
	{
		if (multiEdgesProvider == null)
		{
			return null;
		}
		return (YList)multiEdgesProvider.Get(edge);
	}
	private bool IsRectangular(Node node)
	{
		return nodeShapeProvider == null || nodeShapeProvider.GetInt(node) == 0;
	}
	private bool IsCircular(Node node)
	{
		return nodeShapeProvider != null && nodeShapeProvider.GetInt(node) == 1;
	}
	/// <summary>
	/// Each step needs the one before it. The edges Trees.DirectTree returns get their layouts
	/// reversed so that source and target points follow the new direction. The three maps feed the
	/// sort, and CreatePlaneItems records the starting overlaps before any node moves.
	/// </summary>
	public override void ApplyLayoutCore(LayoutGraph tree)
	{
		initialOverlaps = new HashMap();
		graph = tree;
		nodeShapeProvider = tree.GetDataProvider(NodeShapeDpKey);
		labelBoxesProvider = tree.GetDataProvider(NodeToLabelBoxesDpKey);
		multiEdgesProvider = tree.GetDataProvider(EdgeToMultiEdgesDpKey);
		// Margin and clearance below 1 are raised to 1 before use.
		objectMargin = Math.Max(1, objectMargin);
		nodeEdgeDistance = Math.Max(1, nodeEdgeDistance);
		Node root = GetRootNode();
		EdgeList reversedEdges = Trees.DirectTree(tree, root);
		IEdgeCursor reversedCursor = reversedEdges.Edges();
		while (reversedCursor.Ok)
		{
			Edge reversedEdge = reversedCursor.Edge;
			LayoutGraphUtilities.ReverseEdgeLayout(tree.GetLayout(reversedEdge));
			reversedCursor.Next();
		}
		// Deepest first, so each subtree is pulled in before the subtrees of its ancestors, and a
		// later move carries already compacted descendants along.
		NodeList nodes = new NodeList(tree.GetNodeCursor());
		INodeMap layerMap = tree.CreateNodeMap();
		AssignBfsLayers(root, layerMap);
		INodeMap areaMap = tree.CreateNodeMap();
		AssignSubtreeAreas(root, areaMap);
		INodeMap orderMap = tree.CreateNodeMap();
		AssignAngularOrder(orderMap);
		nodes.Sort(new DeepestFirstComparer(layerMap, areaMap, orderMap));
		YList items = CreatePlaneItems();
		INodeMap centerMap = tree.CreateNodeMap();
		INodeCursor nodeCursor = nodes.Nodes();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			// The root has no in-edge to slide along.
			if (node != root)
			{
				Edge inEdge = GetFirstInEdge(node);
				MoveSubtree(inEdge, centerMap, items);
			}
			nodeCursor.Next();
		}
		// Reverses those edges and their layouts again once all moves are done.
		IEdgeCursor restoreCursor = reversedEdges.Edges();
		while (restoreCursor.Ok)
		{
			Edge edge = restoreCursor.Edge;
			tree.ReverseEdge(edge);
			LayoutGraphUtilities.ReverseEdgeLayout(tree.GetLayout(edge));
			restoreCursor.Next();
		}
		tree.DisposeNodeMap(centerMap);
		tree.DisposeNodeMap(orderMap);
		tree.DisposeNodeMap(layerMap);
		tree.DisposeNodeMap(areaMap);
	}
	/// <summary>
	/// Gives entries only to children of nodes with more than four out-edges. Their out-edges are
	/// sorted by angle, starting from the direction to the parent, or π when there is no in-edge.
	/// Repeated passes over the remaining children then give every other one the current round
	/// number and remove it, with round rising by one per pass until none are left.
	/// DeepestFirstComparer uses these rounds as its last tie-break, so among siblings of equal
	/// depth and similar size, lower rounds move first.
	/// </summary>
	private void AssignAngularOrder(INodeMap orderMap)
	{
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (node.OutDegree > 4)
			{
				YPoint center = graph.GetCenter(node);
				YPoint parentCenter = ((node.InDegree <= 0) ? null : graph.GetCenter(node.FirstInEdge.Source));
				double startAngle = ((parentCenter != null) ? SubtreeOverlapRemover.GetAngle(center, parentCenter) : 3.1415926535897931);
				EdgeAngleComparer comparer = new EdgeAngleComparer(this, center, startAngle);
				EdgeList outEdges = new EdgeList(node.GetOutEdgeCursor(null));
				outEdges.Sort(comparer);
				NodeList children = new NodeList();
				IEdgeCursor cursor = outEdges.Edges();
				while (cursor.Ok)
				{
					children.Add(cursor.Edge.Target);
					cursor.Next();
				}
				int round = 1;
				while (!children.IsEmpty())
				{
					bool take = true;
					INodeCursor childCursor = children.Nodes();
					while (childCursor.Ok)
					{
						if (take)
						{
							orderMap.SetInt(children.RemoveAt(childCursor), round);
						}
						take = !take;
						childCursor.Next();
					}
					round++;
				}
			}
			nodeCursor.Next();
		}
	}
	/// <summary>
	/// Angle of point as seen from origin, in radians in (−π, π] as Math.Atan2 returns it.
	/// </summary>
	private static double GetAngle(YPoint origin, YPoint point)
	{
		double dx = point.X - origin.X;
		return Math.Atan2(point.Y - origin.Y, dx);
	}
	private YPoint GetMidPoint(LineSegment segment)
	{
		return YPoint.MidPoint(segment.FirstEndPoint, segment.SecondEndPoint);
	}
	/// <summary>
	/// Binary search for how far the subtree can slide along the segment from the edge's target
	/// point to its source point. Each pass stores the centers and moves the subtree by half the
	/// remaining segment. If IsValidPlacement accepts the move, it stays and the far half is
	/// searched next; otherwise the centers are restored and the near half is searched. Example: an
	/// 80-long segment tries 40; if valid it tries 20 more, if not it tries 20 from the start, and
	/// so on until the segment is at most MinSearchLength.
	/// </summary>
	private void MoveSubtree(Edge edge, INodeMap centerMap, YList items)
	{
		Node subtreeRoot = edge.Target;
		// Flags are indexed by Node.Index, so the array is sized by the node count.
		bool[] inSubtree = new bool[graph.NodeCount];
		NodeList subtreeNodes = GetSubtreeNodes(subtreeRoot);
		INodeCursor subtreeCursor = subtreeNodes.Nodes();
		while (subtreeCursor.Ok)
		{
			inSubtree[subtreeCursor.Node.Index] = true;
			subtreeCursor.Next();
		}
		LineSegment segment = new LineSegment(graph.GetTargetPointAbs(edge), graph.GetSourcePointAbs(edge));
		// Sweep bounds and item lists are computed once for the whole segment, since no trial
		// moves the subtree past its end.
		YRectangle sweepBounds = GetSweepBounds(segment, subtreeNodes, objectMargin);
		YList[] itemLists = CollectRelevantItems(inSubtree, sweepBounds, items);
		while (segment.Length() > MinSearchLength)
		{
			StoreCenters(subtreeNodes.Nodes(), centerMap);
			YPoint start = segment.FirstEndPoint;
			YPoint middle = GetMidPoint(segment);
			LayoutGraphUtilities.MoveSubgraph(graph, subtreeNodes.Nodes(), middle.X - start.X, middle.Y - start.Y);
			if (IsValidPlacement(edge, itemLists))
			{
				// The accepted move stays, and the new start is the point just reached.
				segment = new LineSegment(GetMidPoint(segment), segment.SecondEndPoint);
				continue;
			}
			segment = new LineSegment(segment.FirstEndPoint, GetMidPoint(segment));
			RestoreCenters(subtreeNodes.Nodes(), centerMap);
		}
	}
	/// <summary>
	/// Refreshes item shapes and marked flags for the coming search and splits items into two
	/// lists. The moved list gets subtree items whose shape meets bounds; the nearby list gets
	/// every item whose shape meets bounds, moved ones included. Items marked by an earlier
	/// MoveSubtree call but outside this subtree are recomputed at their current place and
	/// unmarked. Unmarked items outside the subtree keep their shape, which was set after their
	/// last move.
	/// </summary>
	private YList[] CollectRelevantItems(bool[] inSubtree, YRectangle bounds, YList items)
	{
		YList[] lists = new YList[2];
		lists[movedListIndex] = new YList();
		lists[nearbyListIndex] = new YList();
		ICursor cursor = items.Cursor();
		while (cursor.Ok)
		{
			PlaneItem item = (PlaneItem)cursor.Current;
			if (item.IsNodeItem())
			{
				Node node = (Node)item.GetItem();
				bool moved;
				if (moved = inSubtree[node.Index])
				{
					YRectangle box = graph.GetBoundingBox(node);
					// Moved nodes are tested with a box grown by objectMargin, while cachedBox
					// keeps the true box for IsNodeItemOverlapping.
					YRectangle enlarged = SubtreeOverlapRemover.Enlarge(box, objectMargin);
					item.SetShape(enlarged);
					item.SetCachedBox(box);
					item.SetMarked(moved);
					if (YRectangle.Intersects(enlarged, bounds))
					{
						lists[movedListIndex].Add(item);
						lists[nearbyListIndex].Add(item);
					}
				}
				else
				{
					// Marked in the previous search: refresh the node from the current layout and
					// drop the margin.
					if (item.IsMarked())
					{
						YRectangle box = graph.GetBoundingBox(node);
						item.SetShape(box);
						item.SetCachedBox(box);
						item.SetMarked(false);
						if (YRectangle.Intersects(box, bounds))
						{
							lists[nearbyListIndex].Add(item);
						}
					}
					else
					{
						if (YRectangle.Intersects(item.BoundingBox, bounds))
						{
							lists[nearbyListIndex].Add(item);
						}
					}
				}
			}
			else
			{
				if (item.IsLabelItem())
				{
					bool moved;
					if (!(moved = inSubtree[((Node)item.GetItem()).Index]) && !item.IsMarked())
					{
						if (YRectangle.Intersects(item.BoundingBox, bounds))
						{
							lists[nearbyListIndex].Add(item);
						}
					}
					else
					{
						Node owner = (Node)item.GetItem();
						YRectangle relativeBox = item.GetCachedBox();
						// Label shapes are rebuilt from the owner's current center plus the
						// relative box kept in cachedBox.
						YRectangle labelBox = new YRectangle(graph.GetCenterX(owner) + relativeBox.X, graph.GetCenterY(owner) + relativeBox.Y, relativeBox.Width, relativeBox.Height);
						item.SetShape(labelBox);
						item.SetMarked(moved);
						if (YRectangle.Intersects(labelBox, bounds))
						{
							if (moved)
							{
								lists[movedListIndex].Add(item);
							}
							lists[nearbyListIndex].Add(item);
						}
					}
				}
				else
				{
					Edge edge = (Edge)item.GetItem();
					// An edge counts as moved when either end is in the subtree, since its segment
					// then changes.
					bool touchesSubtree = inSubtree[edge.Source.Index] || inSubtree[edge.Target.Index];
					bool moved;
					if (!(moved = touchesSubtree) && !item.IsMarked())
					{
						if (YRectangle.Intersects(item.BoundingBox, bounds))
						{
							lists[nearbyListIndex].Add(item);
						}
					}
					else
					{
						// Offset items rebuild their own shifted segment; plain edge items use the
						// port-to-port segment.
						LineSegment segment = ((!item.HasEdgeOffset()) ? GetEdgeSegment(edge) : item.GetEdgeOffset().GetOffsetSegment(graph));
						item.SetShape(segment);
						item.SetMarked(moved);
						if (YRectangle.Intersects(segment.BoundingBox, bounds))
						{
							if (moved)
							{
								lists[movedListIndex].Add(item);
							}
							lists[nearbyListIndex].Add(item);
						}
					}
				}
			}
			cursor.Next();
		}
		return lists;
	}
	/// <summary>
	/// Box covering every subtree node, labels included, both where it is now and after a shift by
	/// the full segment vector, grown by margin on all sides. Example: a node spanning x 0 to 20
	/// with dx −50 gives minX −50 and maxX 20 before the margin.
	/// </summary>
	private YRectangle GetSweepBounds(LineSegment segment, NodeList nodes, double margin)
	{
		YPoint start = segment.FirstEndPoint;
		YPoint end = segment.SecondEndPoint;
		double dx = end.X - start.X;
		double dy = end.Y - start.Y;
		double minX = double.MaxValue;
		double minY = double.MaxValue;
		double maxX = double.MinValue;
		double maxY = double.MinValue;
		INodeCursor nodeCursor = nodes.Nodes();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			YRectangle layout = GetBoundsWithLabels(node);
			if (dx > 0.0)
			{
				minX = Math.Min(minX, layout.X);
				maxX = Math.Max(maxX, layout.X + layout.Width + dx);
			}
			else
			{
				minX = Math.Min(minX, layout.X + dx);
				maxX = Math.Max(maxX, layout.X + layout.Width);
			}
			if (dy > 0.0)
			{
				minY = Math.Min(minY, layout.Y);
				maxY = Math.Max(maxY, layout.Y + layout.Height + dy);
			}
			else
			{
				minY = Math.Min(minY, layout.Y + dy);
				maxY = Math.Max(maxY, layout.Y + layout.Height);
			}
			nodeCursor.Next();
		}
		return new YRectangle(minX - margin, minY - margin, maxX - minX + 2.0 * margin, maxY - minY + 2.0 * margin);
	}
	/// <summary>
	/// The node's box grown to hold its label boxes, which move with the node.
	/// </summary>
	private YRectangle GetBoundsWithLabels(Node node)
	{
		YRectangle bounds = graph.GetBoundingBox(node);
		YList labelBoxes = GetLabelBoxes(node);
		if (labelBoxes != null)
		{
			YPoint center = graph.GetCenter(node);
			for (ICursor labelCursor = labelBoxes.Cursor(); labelCursor.Ok; labelCursor.Next())
			{
				YRectangle relativeBox = (YRectangle)labelCursor.Current;
				// Each label box is made absolute from the node center and merged into the running
				// bounds.
				double minX = Math.Min(bounds.X, center.X + relativeBox.X);
				double minY = Math.Min(bounds.Y, center.Y + relativeBox.Y);
				double maxX = Math.Max(bounds.X + bounds.Width, center.X + relativeBox.X + relativeBox.Width);
				double maxY = Math.Max(bounds.Y + bounds.Height, center.Y + relativeBox.Y + relativeBox.Height);
				bounds = new YRectangle(minX, minY, maxX - minX, maxY - minY);
			}
		}
		return bounds;
	}
	private void StoreCenters(INodeCursor nodeCursor, INodeMap centerMap)
	{
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			centerMap.Set(node, graph.GetCenter(node));
			nodeCursor.Next();
		}
	}
	/// <summary>
	/// Undoes a rejected trial by putting back the centers StoreCenters saved at the start of the
	/// same pass.
	/// </summary>
	private void RestoreCenters(INodeCursor nodeCursor, INodeMap centerMap)
	{
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			graph.SetCenter(node, (YPoint)centerMap.Get(node));
			nodeCursor.Next();
		}
	}
	/// <summary>
	/// Half the larger side, so a circular node's radius covers its whole box.
	/// </summary>
	private double GetRadius(Node node)
	{
		return Math.Max(graph.GetWidth(node), graph.GetHeight(node)) * 0.5;
	}
	/// <summary>
	/// Rejects a trial when the in-edge's port-to-port distance drops below minimumEdgeSpacing, or
	/// when any offset segment of that edge becomes shorter than it. It also rejects one when
	/// HasNewOverlaps finds an overlap absent at the start. Example: with spacing 10, ports 8 apart
	/// fail at once.
	/// </summary>
	private bool IsValidPlacement(Edge edge, YList[] itemLists)
	{
		if (YPoint.Distance(graph.GetSourcePointAbs(edge), graph.GetTargetPointAbs(edge)) < minimumEdgeSpacing)
		{
			return false;
		}
		YList offsets = GetMultiEdgeOffsets(edge);
		if (offsets != null)
		{
			ICursor cursor = offsets.Cursor();
			while (cursor.Ok)
			{
				if (!(((EdgeOffset)cursor.Current).GetOffsetSegment(graph).Length() >= minimumEdgeSpacing))
				{
					return false;
				}
				cursor.Next();
			}
		}
		if (HasNewOverlaps(itemLists, edge))
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Node–node test on the items' current shapes, so moved nodes include objectMargin. After the
	/// box check, two rectangles collide at once. Two circles collide when the center distance is
	/// below the sum of radii, each half the larger side of its box. A rectangle and a circle use
	/// the rectangle's half diagonal in place of its radius. Example: circles with boxes 20 and 30
	/// wide have radii 10 and 15 and collide when centers are under 25 apart.
	/// </summary>
	internal bool DoItemsCollide(PlaneItem item1, PlaneItem item2)
	{
		Node node1 = (Node)item1.GetItem();
		Node node2 = (Node)item2.GetItem();
		YRectangle box1 = item1.BoundingBox;
		YRectangle box2 = item2.BoundingBox;
		if (!YRectangle.Intersects(box1, box2))
		{
			return false;
		}
		if (IsRectangular(node1) && IsRectangular(node2))
		{
			return true;
		}
		double radius1;
		double radius2;
		if (IsCircular(node1) && IsCircular(node2))
		{
			radius1 = Math.Max(box1.Width, box1.Height) * 0.5;
			radius2 = Math.Max(box2.Width, box2.Height) * 0.5;
			return YPoint.Distance(graph.GetCenter(node1), graph.GetCenter(node2)) - radius1 - radius2 < 0.0;
		}
		// Each pick falls back to item2 when node1 is not of the wanted shape.
		PlaneItem rectangularItem = ((!IsRectangular(node1)) ? item2 : item1);
		PlaneItem circularItem = ((!IsCircular(node1)) ? item2 : item1);
		YRectangle rectangularBox = rectangularItem.BoundingBox;
		double width = rectangularBox.Width;
		double height = rectangularBox.Height;
		double halfDiagonal = Math.Sqrt(height * height + width * width) * 0.5;
		YRectangle circularBox = circularItem.BoundingBox;
		double radius = Math.Max(circularBox.Width, circularBox.Height) * 0.5;
		return YPoint.Distance(graph.GetCenter(node1), graph.GetCenter(node2)) - radius - halfDiagonal < 0.0;
	}
	/// <summary>
	/// True when the node, widened by nodeEdgeDistance, reaches the segment. A circular node uses
	/// its radius; any other node uses the distance from its center to its location as its reach.
	/// </summary>
	internal bool IsNodeNearSegment(Node node, LineSegment segment)
	{
		if (!YRectangle.Intersects(graph.GetBoundingBox(node), segment.BoundingBox))
		{
			return false;
		}
		double distance = 0.0;
		if (IsCircular(node))
		{
			distance = SubtreeOverlapRemover.GetPointSegmentDistance(segment, graph.GetCenter(node)) - GetRadius(node) - (double)nodeEdgeDistance;
		}
		else
		{
			double halfDiagonal = YPoint.Distance(graph.GetCenter(node), graph.GetLocation(node));
			distance = SubtreeOverlapRemover.GetPointSegmentDistance(segment, graph.GetCenter(node)) - halfDiagonal - (double)nodeEdgeDistance;
		}
		return distance < 0.0;
	}
	/// <summary>
	/// Grows the box by margin on every side. Example: margin 10 turns a 30×20 box at (0,0) into
	/// 50×40 at (−10,−10).
	/// </summary>
	private static YRectangle Enlarge(YRectangle rectangle, double margin)
	{
		YPoint location = rectangle.Location;
		return new YRectangle(location.X - margin, location.Y - margin, rectangle.Width + 2.0 * margin, rectangle.Height + 2.0 * margin);
	}
	/// <summary>
	/// Uses the node's cachedBox, its unenlarged box, so labels are tested against the true node.
	/// Rectangular nodes overlap on box contact; other nodes compare center distance against the
	/// circle radius plus the label's half diagonal.
	/// </summary>
	internal bool IsNodeItemOverlapping(PlaneItem nodeItem, PlaneItem labelItem)
	{
		Node node = (Node)nodeItem.GetItem();
		YRectangle labelBox = labelItem.BoundingBox;
		if (!YRectangle.Intersects(nodeItem.GetCachedBox(), labelBox))
		{
			return false;
		}
		if (IsRectangular(node))
		{
			return true;
		}
		double halfDiagonal = Math.Sqrt(labelBox.Height * labelBox.Height + labelBox.Width * labelBox.Width) * 0.5;
		double radius = Math.Max(nodeItem.GetCachedBox().Width, nodeItem.GetCachedBox().Height) * 0.5;
		YPoint labelCenter = new YPoint(labelBox.X + labelBox.Width * 0.5, labelBox.Y + labelBox.Height * 0.5);
		return YPoint.Distance(graph.GetCenter(node), labelCenter) - radius - halfDiagonal < 0.0;
	}
	/// <summary>
	/// True when exactly one item is marked, that is one moved and one not; pairs that are both
	/// inside or both outside the moving subtree are ignored.
	/// </summary>
	internal bool HasSingleMarkedFlag(PlaneItem item1, PlaneItem item2)
	{
		return ((item1.IsMarked() ? 1 : 0) + (item2.IsMarked() ? 1 : 0)) == 1;
	}
	/// <summary>
	/// Distance from point to the nearest point of the segment, after translating so that the
	/// segment starts at the origin. A non-positive dot product puts the point behind the start,
	/// and the distance is to the start. Otherwise the vector to the end is used: if it also points
	/// back, the distance is to the end; else the squared projection is subtracted. Example:
	/// segment (0,0)–(10,0) with point (5,3) gives 25 + 9 − 25 = 9, so 3; point (−4,3) gives 5.
	/// </summary>
	private static double GetPointSegmentDistance(LineSegment segment, YPoint point)
	{
		double x1 = segment.FirstEndPoint.X;
		double x2 = segment.SecondEndPoint.X;
		double y1 = segment.FirstEndPoint.Y;
		double y2 = segment.SecondEndPoint.Y;
		double px = point.X;
		double py = point.Y;
		x2 -= x1;
		y2 -= y1;
		px -= x1;
		py -= y1;
		double projectedSquared = 0.0;
		double dot = px * x2 + py * y2;
		if (dot > 0.0)
		{
			px = x2 - px;
			py = y2 - py;
			dot = px * x2 + py * y2;
			if (dot <= 0.0)
			{
				projectedSquared = 0.0;
			}
			else
			{
				projectedSquared = dot * dot / (x2 * x2 + y2 * y2);
			}
		}
		double distanceSquared = px * px + py * py - projectedSquared;
		// Rounding can push the difference slightly below zero.
		if (distanceSquared < 0.0)
		{
			return 0.0;
		}
		return Math.Sqrt(distanceSquared);
	}
	/// <summary>
	/// Rebuilds the moved items' shapes at the trial position and the box around them. It then
	/// keeps the marked nearby items and the unmarked ones meeting that box, and runs the sweep
	/// with a checking handler. The in-edge being searched is left out of the box unless the item
	/// is one of its offset segments, so its own segment does not widen the area, though it is
	/// still tested.
	/// </summary>
	private bool HasNewOverlaps(YList[] itemLists, Edge edge)
	{
		double minX = double.MaxValue;
		double minY = double.MaxValue;
		double maxX = double.MinValue;
		double maxY = double.MinValue;
		YRectangle movedBounds;
		YList candidates;
		ICursor movedCursor = itemLists[movedListIndex].Cursor();
		while (movedCursor.Ok)
		{
			PlaneItem item = (PlaneItem)movedCursor.Current;
			if (item.IsNodeItem())
			{
				Node node = (Node)item.GetItem();
				YRectangle box = graph.GetBoundingBox(node);
				YRectangle enlarged = SubtreeOverlapRemover.Enlarge(box, objectMargin);
				item.SetCachedBox(box);
				item.SetShape(enlarged);
				minX = Math.Min(minX, enlarged.X);
				minY = Math.Min(minY, enlarged.Y);
				maxX = Math.Max(maxX, enlarged.X + enlarged.Width);
				maxY = Math.Max(maxY, enlarged.Y + enlarged.Height);
			}
			else
			{
				if (item.IsEdgeItem())
				{
					Edge itemEdge = (Edge)item.GetItem();
					LineSegment segment;
					if (item.HasEdgeOffset())
					{
						segment = item.GetEdgeOffset().GetOffsetSegment(graph);
					}
					else
					{
						segment = GetEdgeSegment(itemEdge);
					}
					item.SetShape(segment);
					if (itemEdge != edge || item.HasEdgeOffset())
					{
						YRectangle segmentBox = segment.BoundingBox;
						minX = Math.Min(minX, segmentBox.X);
						minY = Math.Min(minY, segmentBox.Y);
						maxX = Math.Max(maxX, segmentBox.X + segmentBox.Width);
						maxY = Math.Max(maxY, segmentBox.Y + segmentBox.Height);
					}
				}
				else
				{
					Node owner = (Node)item.GetItem();
					YPoint ownerCenter = graph.GetCenter(owner);
					YRectangle relativeBox = item.GetCachedBox();
					YRectangle labelBox = new YRectangle(ownerCenter.X + relativeBox.X, ownerCenter.Y + relativeBox.Y, relativeBox.Width, relativeBox.Height);
					item.SetShape(labelBox);
					minX = Math.Min(minX, labelBox.X);
					minY = Math.Min(minY, labelBox.Y);
					maxX = Math.Max(maxX, labelBox.X + labelBox.Width);
					maxY = Math.Max(maxY, labelBox.Y + labelBox.Height);
				}
			}
			movedCursor.Next();
		}
		movedBounds = new YRectangle(minX, minY, maxX - minX, maxY - minY);
		candidates = new YList();
		ICursor nearbyCursor = itemLists[nearbyListIndex].Cursor();
		while (nearbyCursor.Ok)
		{
			PlaneItem item = (PlaneItem)nearbyCursor.Current;
			// Marked items are the moved ones and are always candidates.
			if (item.IsMarked())
			{
				candidates.Add(item);
			}
			else
			{
				if (YRectangle.Intersects(item.BoundingBox, movedBounds))
				{
					candidates.Add(item);
				}
			}
			nearbyCursor.Next();
		}
		OverlapHandler handler = new OverlapHandler(this, false);
		IntersectionAlgorithm.Intersect(candidates, handler);
		return handler.GetOverlapFound();
	}
	/// <summary>
	/// Builds one item per node, per label box, per edge and per edge offset, with ids counted from
	/// 1. It then runs a recording handler over all of them, so initialOverlaps holds the starting
	/// overlaps before any move. Node items use their box as both shape and cachedBox; label items
	/// keep their relative box as cachedBox.
	/// </summary>
	private YList CreatePlaneItems()
	{
		YList items = new YList();
		int nextId = 1;
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			items.Add(new PlaneItem(this, node, nextId++, graph.GetBoundingBox(node), graph.GetBoundingBox(node), 0));
			YList labelBoxes = GetLabelBoxes(node);
			if (labelBoxes != null && !labelBoxes.IsEmpty())
			{
				YPoint center = graph.GetCenter(node);
				ICursor labelCursor = labelBoxes.Cursor();
				while (labelCursor.Ok)
				{
					YRectangle relativeBox = (YRectangle)labelCursor.Current;
					YRectangle labelBox = new YRectangle(center.X + relativeBox.X, center.Y + relativeBox.Y, relativeBox.Width, relativeBox.Height);
					items.Add(new PlaneItem(this, node, nextId++, labelBox, relativeBox, 2));
					labelCursor.Next();
				}
			}
			nodeCursor.Next();
		}
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			items.Add(new PlaneItem(this, edge, nextId++, GetEdgeSegment(edge), 1));
			YList offsets = GetMultiEdgeOffsets(edge);
			if (offsets != null && !offsets.IsEmpty())
			{
				ICursor offsetCursor = offsets.Cursor();
				while (offsetCursor.Ok)
				{
					EdgeOffset offset = (EdgeOffset)offsetCursor.Current;
					LineSegment segment = offset.GetOffsetSegment(graph);
					items.Add(new PlaneItem(this, edge, nextId++, segment, 1, offset));
					offsetCursor.Next();
				}
			}
			edgeCursor.Next();
		}
		OverlapHandler handler = new OverlapHandler(this, true);
		IntersectionAlgorithm.Intersect(items, handler);
		return items;
	}
	private LineSegment GetEdgeSegment(Edge edge)
	{
		return new LineSegment(graph.GetSourcePointAbs(edge), graph.GetTargetPointAbs(edge));
	}
	/// <summary>
	/// The list starts with node itself, followed by what Trees.CollectSubtree adds.
	/// </summary>
	private NodeList GetSubtreeNodes(Node node)
	{
		NodeList nodes = new NodeList(node);
		Trees.CollectSubtree(node, nodes);
		return nodes;
	}
	/// <summary>
	/// Returns null when the node has no in-edge.
	/// </summary>
	private Edge GetFirstInEdge(Node node)
	{
		IEdgeCursor cursor = node.GetInEdgeCursor(null);
		if (!cursor.Ok)
		{
			return null;
		}
		return cursor.Edge;
	}
	public virtual void AssignSubtreeAreas(Node node, INodeMap areaMap)
	{
		ComputeSubtreeArea(node, areaMap);
	}
	/// <summary>
	/// Recursive sum of width × height over the node and all nodes reached through out-edges,
	/// stored for each node. Example: a 20×10 parent with two 10×10 leaves gets 200 + 100 + 100 =
	/// 400.
	/// </summary>
	private double ComputeSubtreeArea(Node node, INodeMap areaMap)
	{
		double area = (double)graph.GetWidth(node) * (double)graph.GetHeight(node);
		for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
		{
			Node child = edge.Target;
			area += ComputeSubtreeArea(child, areaMap);
		}
		areaMap.SetDouble(node, area);
		return area;
	}
	/// <summary>
	/// Layers from a BFS started at root, used as depth by DeepestFirstComparer.
	/// </summary>
	public virtual void AssignBfsLayers(Node root, INodeMap layerMap)
	{
		Bfs.GetLayers(graph, new NodeList(root), layerMap);
	}
	public virtual Node GetRootNode()
	{
		return Trees.GetRoot(graph);
	}
	public virtual int GetMinimumEdgeSpacing()
	{
		return minimumEdgeSpacing;
	}
	public virtual void SetMinimumEdgeSpacing(int value)
	{
		// No check here; IsValidPlacement compares against the value as given.
		minimumEdgeSpacing = value;
	}
	public virtual int GetObjectMargin()
	{
		return objectMargin;
	}
	public virtual void SetObjectMargin(int value)
	{
		// Values below 1 are raised to 1 when ApplyLayoutCore runs.
		objectMargin = value;
	}
}
