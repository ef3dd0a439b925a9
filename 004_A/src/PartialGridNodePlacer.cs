/*
 * Moves one set of nodes, with the edges between them and those edges' labels, to a nearby spot
 * where they don't collide with the rest of the drawing, by rasterizing items into bit grids of
 * square cells. PlaceNodes wraps the movable nodes and the nodes flagged by the fixed-node
 * provider into two NodeGroups, then places the movable group either along given horizontal and
 * vertical boundary segments (PlaceOnSegments) or on rings around its current center (PlaceGroup).
 * Both build an obstacle OccupancyGrid from the other groups and a padded grid for the group,
 * shift the group grid cell by cell until no set cells coincide, and then translate the real graph
 * by the kept cell offset times cellSize. Nested classes read graph, groups, startTime and
 * cellSize through their owner reference, so PlaceNodes must set these before any of them run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

internal class PartialGridNodePlacer
{
	/// <summary>
	/// Upper bound on group-grid cell count below which overlap minimizing is turned on; the same
	/// 150 is the divisor that sets the adaptive cell size, so an adaptive grid covers roughly this
	/// many cells.
	/// </summary>
	private const int MinCellCount = 150;

	/// <summary>
	/// Priority given to boundary segments that are plain LineSegments; lower values rank first in
	/// CandidateComparer and SegmentOrderComparer.
	/// </summary>
	private const int DefaultSegmentPriority = 100;

	/// <summary>
	/// Layout graph being edited; set at the start of PlaceNodes and read by LayoutItem and
	/// NodeGroup through their owner reference.
	/// </summary>
	private LayoutGraph graph;

	private bool preserveLayout;

	/// <summary>
	/// Created only when the graph has a grouping data provider, and disposed and cleared when
	/// PlaceNodes returns.
	/// </summary>
	private GroupingSupport groupingSupport;

	/// <summary>
	/// Holds the movable group at index 0 and the fixed-node group at index 1; CollectObstacles and
	/// GetMinimumCellSize treat every entry other than the group being placed as surrounding
	/// content.
	/// </summary>
	private YList groups;

	private bool nodesFixed;

	private bool edgesFixed;

	/// <summary>
	/// Millisecond stamp taken at the start of PlaceNodes; IsWithinTimeBudget measures against it,
	/// so the search loops stop once timeBudget has elapsed.
	/// </summary>
	private long startTime;

	private bool retainAssignments;

	/// <summary>
	/// Index into the array from CollectSegments of the segments searched with growing circles.
	/// </summary>
	private const int SearchSegmentsIndex = 0;

	/// <summary>
	/// Index of the segments whose pairwise crossings become intersection candidates.
	/// </summary>
	private const int IntersectionSegmentsIndex = 1;

	/// <summary>
	/// Cap per orientation; CollectSegments accepts counts 1 to 99, so at most 99 horizontal and 99
	/// vertical segments are used.
	/// </summary>
	private const int MaxSegmentsPerOrientation = 100;

	/// <summary>
	/// Side length of one grid cell in layout units; PlaceOnSegments and PlaceGroup may overwrite
	/// it for the duration of a placement.
	/// </summary>
	private double cellSize = 10.0;

	/// <summary>
	/// Maximum search distance in layout units; int.MaxValue means unlimited, and GetSearchLimit
	/// turns any other value into cells.
	/// </summary>
	private int maxSpan = int.MaxValue;

	/// <summary>
	/// Square root of int.MaxValue, floored (46340), so a square grid this wide still has a cell
	/// count that fits in an int; GetMinimumCellSize uses it to keep grids below that extent.
	/// </summary>
	private static readonly int MaxGridExtent = LangSupport.TruncateToInt(Math.Floor(Math.Sqrt(2.147483647E+09)));

	/// <summary>
	/// Layout distance between successive search rings; divided by cellSize and rounded up to at
	/// least one cell.
	/// </summary>
	private int edgeSpacing = 10;

	/// <summary>
	/// Padding in layout units around each node, applied only in the group's own grid, which keeps
	/// a gap between placed nodes and obstacles.
	/// </summary>
	private int nodeMargin = 15;

	/// <summary>
	/// Layout distance from the group center within which segments feed crossing candidates and a
	/// crossing may replace a farther line hit.
	/// </summary>
	private int searchRadius = 200;

	private bool labelsFixed = true;

	/// <summary>
	/// Milliseconds allowed for one PlaceNodes call.
	/// </summary>
	private long timeBudget = 1000L;

	/// <summary>
	/// When set, a group placed on a segment is snapped onto its source line and then pulled into a
	/// non-strict region.
	/// </summary>
	private bool alignToEdges = true;

	/// <summary>
	/// When set, cell size is derived from each group's padded area instead of the configured
	/// cellSize.
	/// </summary>
	private bool adaptiveCellSize = true;

	/// <summary>
	/// When cleared, CreateGrid calls Compact to fill enclosed gaps in each grid.
	/// </summary>
	private bool shrinkBounds = true;

	[method: SpecialName]
	public virtual bool ShrinkBounds()
	{
		return shrinkBounds;
	}

	[method: SpecialName]
	public virtual void ShrinkBounds(bool value)
	{
		shrinkBounds = value;
	}

	[method: SpecialName]
	public virtual bool AdaptiveCellSize()
	{
		return adaptiveCellSize;
	}

	[method: SpecialName]
	public virtual void AdaptiveCellSize(bool value)
	{
		adaptiveCellSize = value;
	}

	[method: SpecialName]
	public virtual bool RetainAssignments()
	{
		return retainAssignments;
	}

	[method: SpecialName]
	public virtual void RetainAssignments(bool value)
	{
		retainAssignments = value;
	}

	[method: SpecialName]
	public virtual int SearchRadius()
	{
		return searchRadius;
	}

	[method: SpecialName]
	public virtual void SearchRadius(int value)
	{
		searchRadius = value;
	}

	[method: SpecialName]
	public virtual bool AlignToEdges()
	{
		return alignToEdges;
	}

	[method: SpecialName]
	public virtual void AlignToEdges(bool value)
	{
		alignToEdges = value;
	}

	[method: SpecialName]
	public virtual bool LabelsFixed()
	{
		return labelsFixed;
	}

	[method: SpecialName]
	public virtual void LabelsFixed(bool value)
	{
		labelsFixed = value;
	}

	[method: SpecialName]
	public virtual long TimeBudget()
	{
		return timeBudget;
	}

	[method: SpecialName]
	public virtual void TimeBudget(long value)
	{
		timeBudget = value;
	}

	[method: SpecialName]
	public virtual bool NodesFixed()
	{
		return nodesFixed;
	}

	[method: SpecialName]
	public virtual void NodesFixed(bool value)
	{
		nodesFixed = value;
	}

	[method: SpecialName]
	public virtual bool EdgesFixed()
	{
		return edgesFixed;
	}

	[method: SpecialName]
	public virtual void EdgesFixed(bool value)
	{
		edgesFixed = value;
	}

	[method: SpecialName]
	public virtual int NodeMargin()
	{
		return nodeMargin;
	}

	[method: SpecialName]
	public virtual void NodeMargin(int value)
	{
		nodeMargin = value;
	}

	[method: SpecialName]
	public virtual int EdgeSpacing()
	{
		return edgeSpacing;
	}

	[method: SpecialName]
	public virtual void EdgeSpacing(int value)
	{
		edgeSpacing = value;
	}

	[method: SpecialName]
	public virtual bool PreserveLayout()
	{
		return preserveLayout;
	}

	[method: SpecialName]
	public virtual void PreserveLayout(bool value)
	{
		preserveLayout = value;
	}

	[method: SpecialName]
	public virtual int MaxSpan()
	{
		return maxSpan;
	}

	[method: SpecialName]
	public virtual void MaxSpan(int value)
	{
		maxSpan = value;
	}

	[method: SpecialName]
	public virtual double CellSize()
	{
		return cellSize;
	}

	[method: SpecialName]
	public virtual void CellSize(double value)
	{
		cellSize = value;
	}

	/// <summary>
	/// A cell where the group center may go, with the priority and the one or two segments that
	/// produced it; two segments mark a crossing found by IntersectionCollector.
	/// </summary>
	internal class PlacementCandidate
	{
		internal readonly int CellX;

		internal readonly int CellY;

		internal readonly int Priority;

		internal readonly YList Segments;

		private PlacementCandidate(YPoint point, int priority)
		{
			// The point is already in cell units, since segments are converted by
			// ToPrioritizedSegment before any candidate is made.
			CellX = LangSupport.TruncateToInt(point.X);
			CellY = LangSupport.TruncateToInt(point.Y);
			Priority = priority;
			Segments = new YList();
		}

		internal PlacementCandidate(YPoint point, int priority, PrioritizedSegment segment)
			: this(point, priority)
		{
			Segments.Add(segment);
		}

		internal PlacementCandidate(YPoint point, int priority, PrioritizedSegment firstSegment, PrioritizedSegment secondSegment)
			: this(point, priority)
		{
			Segments.Add(firstSegment);
			Segments.Add(secondSegment);
		}
	}

	/// <summary>
	/// Orders candidates by distance band from an optional reference cell, then more segments
	/// first, then lower priority value first. Without a reference every distance is zero, so only
	/// segment count and priority decide.
	/// </summary>
	internal class CandidateComparer : IComparer<object>, Comparers.IOrderedComparer
	{
		private YPoint reference;

		private readonly PartialGridNodePlacer placer;

		internal CandidateComparer(PartialGridNodePlacer owner)
		{
			placer = owner;
			reference = null;
		}

		internal CandidateComparer(PartialGridNodePlacer owner, double x, double y)
		{
			placer = owner;
			reference = new YPoint(x, y);
		}

		public virtual int Compare(object edge1, object edge2)
		{
			// Distances are compared in bands of 50 layout units expressed in cells; with cellSize
			// 10 a band is 5 cells, so distances 3.0 and 4.9 tie in band 0 while 5.1 falls into
			// band 1.
			double bucketSize = 50.0 / placer.cellSize;
			PlacementCandidate first = (PlacementCandidate)edge1;
			PlacementCandidate second = (PlacementCandidate)edge2;
			double firstDistance = ((reference != null) ? YPoint.Distance(reference.X, reference.Y, first.CellX, first.CellY) : 0.0);
			double secondDistance = ((reference != null) ? YPoint.Distance(reference.X, reference.Y, second.CellX, second.CellY) : 0.0);
			int firstBucket = LangSupport.TruncateToInt(Math.Floor(firstDistance / bucketSize));
			int secondBucket = LangSupport.TruncateToInt(Math.Floor(secondDistance / bucketSize));
			if (firstBucket < secondBucket)
			{
				return -1;
			}
			if (firstBucket > secondBucket)
			{
				return 1;
			}
			// Arguments are swapped so that a candidate with more segments, such as a crossing
			// with two, sorts first.
			int result = Comparers.CompareInts(((PlacementCandidate)edge2).Segments.Count, ((PlacementCandidate)edge1).Segments.Count);
			if (result != 0)
			{
				return result;
			}
			// Lower priority value wins; a crossing of two default segments has priority 200, a
			// single default segment 100.
			return Comparers.CompareInts(((PlacementCandidate)edge1).Priority, ((PlacementCandidate)edge2).Priority);
		}
	}

	/// <summary>
	/// Receives segment pairs from IntersectionAlgorithm.Intersect and turns each pair that
	/// actually meets into a candidate whose priority is the sum of both segment priorities.
	/// </summary>
	internal class IntersectionCollector : IntersectionAlgorithm.IIntersectionHandler
	{
		private YList candidates;

		public virtual void CheckIntersection(object first, object second)
		{
			PrioritizedSegment firstSegment = (PrioritizedSegment)first;
			PrioritizedSegment secondSegment = (PrioritizedSegment)second;
			int priority = firstSegment.Priority() + secondSegment.Priority();
			// Pairs with no common point give null and are dropped.
			YPoint point = LineSegment.GetIntersection(firstSegment, secondSegment);
			if (point != null)
			{
				candidates.Add(new PlacementCandidate(point, priority, firstSegment, secondSegment));
			}
		}

		[method: SpecialName]
		public virtual YList Candidates()
		{
			return candidates;
		}

		public IntersectionCollector()
		{
			candidates = new YList();
		}
	}

	/// <summary>
	/// Puts horizontal segments before vertical ones and, within each orientation, lower priority
	/// values first; equal priority gives 0.
	/// </summary>
	private class SegmentOrderComparer : IComparer<object>
	{
		public virtual int Compare(object edge1, object edge2)
		{
			PrioritizedSegment first = (PrioritizedSegment)edge1;
			PrioritizedSegment second = (PrioritizedSegment)edge2;
			if (first.IsHorizontal && !second.IsHorizontal)
			{
				return -1;
			}
			if (!first.IsHorizontal && second.IsHorizontal)
			{
				return 1;
			}
			int firstPriority = first.Priority();
			int secondPriority = second.Priority();
			if (firstPriority < secondPriority)
			{
				return -1;
			}
			if (firstPriority > secondPriority)
			{
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// A segment in cell coordinates with a priority and, when made by ToPrioritizedSegment, the
	/// layout-coordinate segment it came from, which AlignToSegments uses to snap to the exact
	/// line.
	/// </summary>
	internal class PrioritizedSegment : LineSegment
	{
		internal static readonly IComparer<object> OrderComparer = new SegmentOrderComparer();

		private readonly int priority;

		private readonly LineSegment sourceSegment;

		/// <summary>
		/// A zero-length segment counts as horizontal here, while callers that test equal X first
		/// treat it as vertical.
		/// </summary>
		public override bool IsHorizontal => FirstEndPoint.Y == SecondEndPoint.Y;

		internal PrioritizedSegment(YPoint firstPoint, YPoint secondPoint, int priority)
			: base(firstPoint, secondPoint)
		{
			sourceSegment = null;
			this.priority = priority;
		}

		internal PrioritizedSegment(YPoint firstPoint, YPoint secondPoint, int priority, LineSegment source)
			: base(firstPoint, secondPoint)
		{
			this.priority = priority;
			sourceSegment = source;
		}

		[method: SpecialName]
		public virtual int Priority()
		{
			return priority;
		}

		[method: SpecialName]
		public virtual LineSegment SourceSegment()
		{
			return sourceSegment;
		}

		public override string ToString()
		{
			return FirstEndPoint?.ToString() + " " + SecondEndPoint?.ToString() + " priority: " + priority.ToString();
		}

		/// <summary>
		/// Equality requires the same runtime type, the same priority and both endpoints in the
		/// same order; a segment with swapped endpoints is not equal.
		/// </summary>
		public override bool Equals(object other)
		{
			if (this == other)
			{
				return true;
			}
			if (other != null)
			{
				if (GetType() != other.GetType())
				{
					return false;
				}
				PrioritizedSegment segment = (PrioritizedSegment)other;
				if (priority != segment.priority)
				{
					return false;
				}
				if (FirstEndPoint.Equals(segment.FirstEndPoint) && SecondEndPoint.Equals(segment.SecondEndPoint))
				{
					return true;
				}
				return false;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Combines the same three values Equals compares, so equal segments hash alike.
			int hash = priority;
			return 31 * (31 * hash + FirstEndPoint.GetHashCode()) + SecondEndPoint.GetHashCode();
		}
	}

	/// <summary>
	/// A set of nodes moved as one unit together with the edges whose both ends lie in the set and
	/// those edges' labels; Translate shifts all of them and GetBoundingBox spans them.
	/// </summary>
	internal class NodeGroup
	{
		private NodeList nodes;

		private YList items;

		private bool isNodeGroup;

		private object key;

		private readonly PartialGridNodePlacer placer;

		/// <summary>
		/// The hashed membership map is built first because CollectItems needs it to decide which
		/// edges lie fully inside the group.
		/// </summary>
		internal NodeGroup(PartialGridNodePlacer owner, object groupKey, NodeList nodeList, bool nodeGroup, IDataProvider edgeFilter)
		{
			placer = owner;
			key = groupKey;
			nodes = nodeList;
			isNodeGroup = nodeGroup;
			INodeMap membership = Maps.CreateHashedNodeMap();
			INodeCursor nodeCursor = nodeList.Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				membership.SetBool(node, true);
				nodeCursor.Next();
			}
			CollectItems(membership, edgeFilter);
		}

		/// <summary>
		/// Adds one node item per node, then each incident edge once, keeping edges that pass the
		/// optional filter and have both endpoints in the group, plus an item for each label of
		/// those edges. Example: nodes A and B with edges A-B and B-C give items A, B, A-B and the
		/// labels of A-B; B-C is seen but dropped because C is outside.
		/// </summary>
		private void CollectItems(IDataProvider membership, IDataProvider edgeFilter)
		{
			items = new YList();
			EdgeList edgeList = new EdgeList();
			IEdgeMap visitedEdges = Maps.CreateHashedEdgeMap();
			INodeCursor nodeCursor = nodes.Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				IEdgeCursor edgeCursor = node.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					// The visited map stops an edge between two group nodes from being listed
					// twice, once from each endpoint.
					if (!visitedEdges.GetBool(edge))
					{
						edgeList.Add(edge);
						visitedEdges.SetBool(edge, true);
					}
					edgeCursor.Next();
				}
				LayoutItem nodeItem = new LayoutItem(placer, node, node, LayoutItem.KindNode);
				items.Add(nodeItem);
				nodeCursor.Next();
			}
			IEdgeCursor edges = edgeList.Edges();
			while (edges.Ok)
			{
				Edge edge = edges.Edge;
				if (edgeFilter == null || edgeFilter.GetBool(edge))
				{
					if (membership.GetBool(edge.Source) && membership.GetBool(edge.Target))
					{
						LayoutItem edgeItem = new LayoutItem(placer, edge, edge, LayoutItem.KindEdgePath);
						items.Add(edgeItem);
						foreach (IEdgeLabelLayout edgeLabelLayout in placer.graph.GetEdgeLabelLayout(edge))
						{
							LayoutItem labelItem = new LayoutItem(placer, edgeLabelLayout, edge, LayoutItem.KindEdgeLabel);
							items.Add(labelItem);
						}
					}
				}
				edges.Next();
			}
		}

		/// <summary>
		/// Moves every item by the given layout offset; a zero offset returns at once. Only node
		/// and edge-path items change the graph, and label boxes are derived from their owners, so
		/// they follow.
		/// </summary>
		public virtual void Translate(double dx, double dy)
		{
			if (dx == 0.0 && dy == 0.0)
			{
				return;
			}
			ICursor cursor = items.Cursor();
			while (cursor.Ok)
			{
				((LayoutItem)cursor.Current).Move(dx, dy);
				cursor.Next();
			}
		}

		[method: SpecialName]
		public virtual YRectangle GetBoundingBox()
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			ICursor cursor = items.Cursor();
			while (cursor.Ok)
			{
				YRectangle boundingBox = ((LayoutItem)cursor.Current).BoundingBox;
				minX = Math.Min(minX, boundingBox.OriginX);
				minY = Math.Min(minY, boundingBox.OriginY);
				maxX = Math.Max(maxX, boundingBox.OriginX + boundingBox.WidthValue);
				maxY = Math.Max(maxY, boundingBox.OriginY + boundingBox.HeightValue);
				cursor.Next();
			}
			return new YRectangle(minX, minY, maxX - minX, maxY - minY);
		}

		[method: SpecialName]
		public virtual object Key()
		{
			return key;
		}

		[method: SpecialName]
		public virtual bool IsNodeGroup()
		{
			return isNodeGroup;
		}

		[method: SpecialName]
		public virtual NodeList Nodes()
		{
			return nodes;
		}

		[method: SpecialName]
		public virtual YList Items()
		{
			return items;
		}
	}

	/// <summary>
	/// A node, edge path or label wrapped so grids, obstacles and moves can treat them alike;
	/// element is the object itself and context the owning edge or node used to place a label.
	/// </summary>
	internal class LayoutItem : IPlaneObject
	{
		internal const sbyte KindNode = 0;

		internal const sbyte KindEdgePath = 1;

		internal const sbyte KindNodeLabel = 2;

		internal const sbyte KindEdgeLabel = 3;

		internal object element;

		internal object context;

		internal sbyte kind;

		private readonly PartialGridNodePlacer placer;

		public virtual YRectangle BoundingBox
		{
			get
			{
				// For an edge path the box spans all its path points, so bends count.
				if (kind == KindEdgePath)
				{
					double minX = double.MaxValue;
					double minY = double.MaxValue;
					double maxX = double.MinValue;
					double maxY = double.MinValue;
					IPointCursor pointCursor = placer.graph.GetPath((Edge)element).Points();
					while (pointCursor.Ok)
					{
						YPoint point = pointCursor.Point;
						minX = Math.Min(minX, point.X);
						minY = Math.Min(minY, point.Y);
						maxX = Math.Max(maxX, point.X);
						maxY = Math.Max(maxY, point.Y);
						pointCursor.Next();
					}
					return new YRectangle(minX, minY, maxX - minX, maxY - minY);
				}
				if (kind == KindEdgeLabel)
				{
					Edge edge = (Edge)context;
					IEdgeLabelLayout edgeLabel = (IEdgeLabelLayout)element;
					// Label boxes are recomputed from the label model on each call, from the
					// current edge and end-node layouts, so they reflect earlier moves.
					return edgeLabel.LabelModel.GetLabelPlacement(edgeLabel.OrientedBox.Size, placer.graph.GetEdgeLayout(edge), placer.graph.GetNodeLayout(edge.Source), placer.graph.GetNodeLayout(edge.Target), edgeLabel.ModelParameter).BoundingBox;
				}
				if (kind == KindNodeLabel)
				{
					Node node = (Node)context;
					INodeLabelLayout nodeLabel = (INodeLabelLayout)element;
					return nodeLabel.LabelModel.GetLabelPlacement(nodeLabel.OrientedBox.Size, placer.graph.GetNodeLayout(node), nodeLabel.ModelParameter).BoundingBox;
				}
				// The remaining kind is a node, whose layout box is used directly.
				INodeLayout nodeLayout = placer.graph.GetNodeLayout(element);
				return new YRectangle(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
			}
		}

		internal LayoutItem(PartialGridNodePlacer owner, object element, object context, sbyte kind)
		{
			placer = owner;
			this.element = element;
			this.context = context;
			this.kind = kind;
		}

		[method: SpecialName]
		public virtual bool IsLabel()
		{
			if (kind != KindNodeLabel)
			{
				return kind == KindEdgeLabel;
			}
			return true;
		}

		/// <summary>
		/// Edge paths are rebuilt point by point because the shifted list replaces the stored
		/// points; labels have no branch because their boxes follow their owners.
		/// </summary>
		public virtual void Move(double dx, double dy)
		{
			if (kind == KindEdgePath)
			{
				Edge edge = (Edge)element;
				YPointPath points = placer.graph.GetPoints(edge);
				YList movedPoints = new YList();
				IPointCursor pointCursor = points.Points();
				YPoint point;
				while (pointCursor.Ok)
				{
					point = pointCursor.Point;
					movedPoints.Add(new YPoint(point.X + dx, point.Y + dy));
					pointCursor.Next();
				}
				placer.graph.SetPoints(edge, movedPoints);
			}
			else if (kind == KindNode)
			{
				Node node = (Node)element;
				YPoint location = placer.graph.GetLocation(node);
				placer.graph.SetLocation(node, new YPoint(location.X + dx, location.Y + dy));
			}
		}

		/// <summary>
		/// Edges test each segment against the region so a long edge that only passes through still
		/// counts; other kinds use their bounding box.
		/// </summary>
		public virtual bool OverlapsRegion(YRectangle region)
		{
			if (kind == KindEdgePath)
			{
				ILineSegmentCursor lineSegmentCursor = placer.graph.GetPath((Edge)element).LineSegments();
				while (lineSegmentCursor.Ok)
				{
					if (lineSegmentCursor.LineSegment.Intersects(region))
					{
						return true;
					}
					lineSegmentCursor.Next();
				}
				return false;
			}
			return YRectangle.Intersects(region, BoundingBox);
		}
	}

	/// <summary>
	/// A bit grid in absolute cell coordinates, stored row-major: cell (x, y) is bit (y - Y) *
	/// Width + (x - X). X and Y move during a search while PlacedX and PlacedY add up the kept
	/// shift, which the caller multiplies by cellSize to move the graph.
	/// </summary>
	internal sealed class OccupancyGrid
	{
		internal int Width;

		internal int Height;

		internal int X;

		internal int Y;

		/// <summary>
		/// Net cell shift since construction; every change of X or Y that is kept is added here as
		/// well.
		/// </summary>
		internal int PlacedX;

		internal int PlacedY;

		private BitVector cells;

		/// <summary>
		/// Lowest overlap count seen by TryOffset during one search and the offset that produced
		/// it; reset at the start of TryPlaceNear and TryPlaceAt.
		/// </summary>
		private int bestOverlap;

		private int bestDx;

		private int bestDy;

		private readonly PartialGridNodePlacer placer;

		internal OccupancyGrid(PartialGridNodePlacer owner, int x, int y, int width, int height)
		{
			placer = owner;
			Width = width;
			Height = height;
			X = x;
			PlacedX = 0;
			Y = y;
			PlacedY = 0;
			cells = new BitVector(width * height);
		}

		internal int GetPlacedX()
		{
			return PlacedX;
		}

		internal int GetPlacedY()
		{
			return PlacedY;
		}

		/// <summary>
		/// Fills the half-open box [minX, maxX) x [minY, maxY) in absolute cells; SetRowRange
		/// throws if any part is outside.
		/// </summary>
		internal void FillRect(int minX, int minY, int maxX, int maxY)
		{
			for (int y = minY; y < maxY; y++)
			{
				SetRowRange(minX, maxX, y, true);
			}
		}

		/// <summary>
		/// Fills gaps enclosed in both directions: a cell is set when it lies between its row's
		/// first and last set columns and its column has set cells at or above and at or below its
		/// row. For a ring of set cells the interior becomes filled. Rows with no set bits keep
		/// rowMin Width and rowMax -1, so their loop does nothing.
		/// </summary>
		internal void Compact()
		{
			int[] rowMin = new int[Height];
			int[] rowMax = new int[Height];
			int[] columnMin = new int[Width];
			int[] columnMax = new int[Width];
			for (int i = 0; i < rowMin.Length; i++)
			{
				rowMin[i] = Width;
				rowMax[i] = -1;
			}
			for (int j = 0; j < columnMin.Length; j++)
			{
				columnMin[j] = Height;
				columnMax[j] = -1;
			}
			// First pass records, per row, the leftmost and rightmost set column and, per column,
			// the top and bottom set row.
			int index = cells.NextSetBit(0);
			while (index >= 0)
			{
				int column = index % Width;
				int row = index / Width;
				rowMin[row] = Math.Min(rowMin[row], column);
				columnMin[column] = Math.Min(columnMin[column], row);
				rowMax[row] = Math.Max(rowMax[row], column);
				columnMax[column] = Math.Max(columnMax[column], row);
				index = cells.NextSetBit(index + 1);
			}
			int rowOffset = 0;
			for (int row = 0; row < Height; row++)
			{
				for (int column = rowMin[row]; column < rowMax[row]; column++)
				{
					if (columnMin[column] <= row && columnMax[column] >= row)
					{
						// Extends the run to the right while columns still span this row, then
						// sets it in one call with an exclusive end.
						int end = column + 1;
						while (columnMin[end] <= row && columnMax[end] >= row)
						{
							end++;
						}
						cells.SetRange(rowOffset + column, rowOffset + end);
					}
				}
				rowOffset += Width;
			}
		}

		/// <summary>
		/// Centers the grid on (cellX, cellY), then grows circles by step until a free spot on a
		/// segment is found, the limit is reached or time runs out. A found spot may be replaced by
		/// a better-ranked free crossing near the start; the grid is left at whichever is returned.
		/// Returns null when nothing is found and also when the first hit is at radius 0.
		/// </summary>
		internal PlacementCandidate TryPlaceNear(OccupancyGrid obstacles, int cellX, int cellY, int step, int limit, bool minimizeOverlaps, RegionFinder regionFinder, YList segments, YList intersections, bool horizontalOnly)
		{
			bestOverlap = int.MaxValue;
			bestDx = 0;
			bestDy = 0;
			int centerX = X + Width / 2;
			int centerY = Y + Height / 2;
			// Offset also counts into PlacedX and PlacedY, so this recentering becomes part of the
			// final translation.
			Offset(cellX - centerX, cellY - centerY);
			centerX = X + Width / 2;
			centerY = Y + Height / 2;
			PlacementCandidate candidate = null;
			int radius = 0;
			// Each FindCandidateOnLine call that succeeds has already moved the grid onto its
			// candidate.
			while (radius < limit && placer.IsWithinTimeBudget() && (candidate = FindCandidateOnLine(obstacles, radius, regionFinder, segments, minimizeOverlaps, horizontalOnly)) == null)
			{
				radius += step;
			}
			if (candidate == null)
			{
				// With minimizing on, the least-overlap offset is kept in the grid, though
				// PlaceOnSegments translates the group only for a non-null result.
				if (minimizeOverlaps)
				{
					X += bestDx;
					Y += bestDy;
					PlacedX += bestDx;
					PlacedY += bestDy;
				}
				return null;
			}
			// Distance in cells from the starting center to the line hit; crossings within the
			// larger of this and searchRadius in cells stay eligible.
			double distance = Math.Sqrt((centerX - candidate.CellX) * (centerX - candidate.CellX) + (centerY - candidate.CellY) * (centerY - candidate.CellY));
			if (intersections != null && !intersections.IsEmpty())
			{
				// Moves the grid back to the starting center so each crossing is tried with
				// offsets measured from there.
				int dx = centerX - candidate.CellX;
				int dy = centerY - candidate.CellY;
				X += dx;
				Y += dy;
				PlacedX += dx;
				PlacedY += dy;
				IComparer<object> comparer = new CandidateComparer(placer, centerX, centerY);
				intersections.Sort(comparer);
				ICursor cursor = intersections.Cursor();
				while (cursor.Ok)
				{
					PlacementCandidate intersection = (PlacementCandidate)cursor.Current;
					// A crossing wins when it ranks ahead of the line hit, lies close enough to
					// the start or within 15 layout units of the hit, and its spot is free.
					// Example with cellSize 10: searchRadius 200 gives 20 cells, and a crossing
					// 1.2 cells from the hit passes the second test.
					if (comparer.Compare(intersection, candidate) < 0 && (YPoint.Distance(centerX, centerY, intersection.CellX, intersection.CellY) < Math.Max((double)placer.searchRadius / placer.cellSize, distance) || YPoint.Distance(candidate.CellX, candidate.CellY, intersection.CellX, intersection.CellY) < 15.0 / placer.cellSize) && TryOffset(obstacles, intersection.CellX - centerX, intersection.CellY - centerY, regionFinder, minimizeOverlaps))
					{
						return intersection;
					}
					cursor.Next();
				}
				// No crossing fit, so the grid returns to the line hit found above.
				X -= dx;
				Y -= dy;
				PlacedX -= dx;
				PlacedY -= dy;
			}
			// A radius-0 hit means the center already sat on a segment with no move; returning
			// null sends PlaceNodes on to PlaceGroup.
			if (radius != 0)
			{
				return candidate;
			}
			return null;
		}

		/// <summary>
		/// Centers the grid on (cellX, cellY) and tests rings of growing radius with SearchSpiral
		/// until a free offset is found, the limit is reached or the time budget ends. On failure
		/// with minimizing on, the grid keeps the least-overlap offset so the caller still moves
		/// the group there.
		/// </summary>
		internal bool TryPlaceAt(OccupancyGrid obstacles, int cellX, int cellY, int step, int limit, RegionFinder regionFinder, bool minimizeOverlaps)
		{
			bestOverlap = int.MaxValue;
			bestDx = 0;
			bestDy = 0;
			int centerX = X + Width / 2;
			int centerY = Y + Height / 2;
			Offset(cellX - centerX, cellY - centerY);
			int radius = 0;
			while (radius < limit)
			{
				if (placer.IsWithinTimeBudget())
				{
					if (SearchSpiral(obstacles, 0, 0, radius, regionFinder, minimizeOverlaps))
					{
						return true;
					}
					radius += step;
					continue;
				}
				break;
			}
			if (minimizeOverlaps)
			{
				X += bestDx;
				Y += bestDy;
				PlacedX += bestDx;
				PlacedY += bestDy;
			}
			return false;
		}

		/// <summary>
		/// At radius 0 tries the current center on each segment that contains it. Otherwise
		/// intersects a circle of that radius around the center with each segment's line, keeps
		/// points lying on the segment, sorts them and returns the first whose offset is free,
		/// leaving the grid moved there.
		/// </summary>
		internal PlacementCandidate FindCandidateOnLine(OccupancyGrid obstacles, int radius, RegionFinder regionFinder, YList segments, bool minimizeOverlaps, bool horizontalOnly)
		{
			int centerX = X + Width / 2;
			int centerY = Y + Height / 2;
			if (radius == 0)
			{
				ICursor segmentCursor = segments.Cursor();
				while (segmentCursor.Ok)
				{
					PrioritizedSegment segment = (PrioritizedSegment)segmentCursor.Current;
					if (!horizontalOnly || segment.IsHorizontal)
					{
						YPoint center = new YPoint(centerX, centerY);
						if (segment.Contains(center) && TryOffset(obstacles, 0, 0, regionFinder, minimizeOverlaps))
						{
							return new PlacementCandidate(center, segment.Priority(), segment);
						}
					}
					segmentCursor.Next();
				}
				return null;
			}
			Circle circle = new Circle(new YPoint(centerX, centerY), radius);
			YList candidates = new YList();
			ICursor cursor = segments.Cursor();
			while (cursor.Ok)
			{
				PrioritizedSegment segment = (PrioritizedSegment)cursor.Current;
				if (!horizontalOnly || segment.IsHorizontal)
				{
					YPoint[] intersections;
					// Equal X marks a vertical segment; all others are taken as horizontal lines
					// at the first endpoint's Y, which CollectSegments enforces.
					if (segment.FirstEndPoint.X == segment.SecondEndPoint.X)
					{
						intersections = circle.IntersectVertical(segment.FirstEndPoint.X);
					}
					else
					{
						intersections = circle.IntersectHorizontal(segment.FirstEndPoint.Y);
					}
					if (intersections != null)
					{
						for (int i = 0; i < intersections.Length; i++)
						{
							if (segment.Contains(intersections[i]))
							{
								int priority = segment.Priority();
								candidates.Add(new PlacementCandidate(intersections[i], priority, segment));
							}
						}
					}
				}
				cursor.Next();
			}
			// Without a reference all candidates tie on distance and on segment count, so the sort
			// orders them by ascending priority.
			IComparer<object> comparer = new CandidateComparer(placer);
			candidates.Sort(comparer);
			ICursor candidateCursor = candidates.Cursor();
			while (candidateCursor.Ok)
			{
				PlacementCandidate candidate = (PlacementCandidate)candidateCursor.Current;
				if (TryOffset(obstacles, candidate.CellX - centerX, candidate.CellY - centerY, regionFinder, minimizeOverlaps))
				{
					return candidate;
				}
				candidateCursor.Next();
			}
			return null;
		}

		/// <summary>
		/// Walks one ring of the given radius around (dx, dy) with a midpoint circle scheme, trying
		/// the eight symmetric offsets of each (a, b); radius 0 tries the point itself. current
		/// holds a² + b² exactly: stepping b alone adds 2b + 1, stepping a down and b up adds 2 -
		/// 2a + 2b. Example radius 2: (2,0) has current 4, not below 4, so current becomes 2 and
		/// (1,1) is tried; then current 5 with b 2 ends the ring.
		/// </summary>
		internal bool SearchSpiral(OccupancyGrid obstacles, int dx, int dy, int radius, RegionFinder regionFinder, bool minimizeOverlaps)
		{
			if (radius == 0)
			{
				return TryOffset(obstacles, dx, dy, regionFinder, minimizeOverlaps);
			}
			int a = radius;
			int b = 0;
			int radiusSquared = radius * radius;
			int current = radiusSquared;
			while (a >= b)
			{
				if (TryOffset(obstacles, dx + a, dy + b, regionFinder, minimizeOverlaps))
				{
					return true;
				}
				if (TryOffset(obstacles, dx + a, dy - b, regionFinder, minimizeOverlaps))
				{
					return true;
				}
				if (TryOffset(obstacles, dx - a, dy + b, regionFinder, minimizeOverlaps))
				{
					return true;
				}
				if (TryOffset(obstacles, dx - a, dy - b, regionFinder, minimizeOverlaps))
				{
					return true;
				}
				if (TryOffset(obstacles, dx + b, dy + a, regionFinder, minimizeOverlaps))
				{
					return true;
				}
				if (TryOffset(obstacles, dx + b, dy - a, regionFinder, minimizeOverlaps))
				{
					return true;
				}
				if (TryOffset(obstacles, dx - b, dy + a, regionFinder, minimizeOverlaps))
				{
					return true;
				}
				if (TryOffset(obstacles, dx - b, dy - a, regionFinder, minimizeOverlaps))
				{
					return true;
				}
				// Still inside the circle, so only b advances; otherwise the step is diagonal
				// inward.
				if (current < radiusSquared)
				{
					current += 1 + 2 * b;
					b++;
					continue;
				}
				current += 2 - 2 * a + 2 * b;
				a--;
				b++;
			}
			return false;
		}

		/// <summary>
		/// Accepts an offset only if the region finder allows the shifted center and no set cells
		/// collide. With minimizing on it also counts the colliding cells and records the best
		/// offset seen, but still accepts only zero overlap. An accepted offset stays in X, Y and
		/// the placed totals; a rejected one is undone.
		/// </summary>
		private bool TryOffset(OccupancyGrid obstacles, int dx, int dy, RegionFinder regionFinder, bool minimizeOverlaps)
		{
			// Center in cell units with exact halves, unlike the integer Width / 2 used by the
			// search methods.
			YPoint center = new YPoint((double)dx + (double)X + (double)Width * 0.5, (double)dy + (double)Y + (double)Height * 0.5);
			if (regionFinder != null && !regionFinder.IsPointAllowed(center))
			{
				return false;
			}
			if (!minimizeOverlaps)
			{
				return TryOffsetWithoutOverlap(obstacles, dx, dy);
			}
			X += dx;
			Y += dy;
			int overlap = CountOverlaps(obstacles);
			if (overlap < bestOverlap)
			{
				bestOverlap = overlap;
				bestDx = dx;
				bestDy = dy;
			}
			if (overlap == 0)
			{
				PlacedX += dx;
				PlacedY += dy;
				return true;
			}
			X -= dx;
			Y -= dy;
			return false;
		}

		/// <summary>
		/// Shifts tentatively and keeps the shift only if Overlaps finds no shared set cell,
		/// otherwise undoes it.
		/// </summary>
		private bool TryOffsetWithoutOverlap(OccupancyGrid obstacles, int dx, int dy)
		{
			X += dx;
			Y += dy;
			if (!Overlaps(obstacles))
			{
				PlacedX += dx;
				PlacedY += dy;
				return true;
			}
			X -= dx;
			Y -= dy;
			return false;
		}

		/// <summary>
		/// Counts cells set in both grids across the intersection of their boxes; disjoint boxes
		/// give 0.
		/// </summary>
		private int CountOverlaps(OccupancyGrid other)
		{
			int minX = Math.Max(X, other.X);
			int maxX = Math.Min(X + Width, other.X + other.Width);
			int minY = Math.Max(Y, other.Y);
			int maxY = Math.Min(Y + Height, other.Y + other.Height);
			int count = 0;
			for (int i = minX; i < maxX; i++)
			{
				for (int j = minY; j < maxY; j++)
				{
					if (IsCellSet(i, j) && other.IsCellSet(i, j))
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Cells outside the grid read as empty, which lets grids of different extents be compared.
		/// </summary>
		public bool IsCellSet(int x, int y)
		{
			if (x < X || x >= X + Width || y < Y || y >= Y + Height)
			{
				return false;
			}
			int index = (y - Y) * Width + x - X;
			return cells.Get(index);
		}

		/// <summary>
		/// Unlike IsCellSet, writing outside the grid throws, so callers must size the grid first.
		/// </summary>
		public void SetCell(int x, int y, bool value)
		{
			if (x < X || x >= X + Width || y < Y || y >= Y + Height)
			{
				throw new IndexOutOfRangeException();
			}
			int index = (y - Y) * Width + x - X;
			if (value)
			{
				cells.Set(index);
			}
			else
			{
				cells.Clear(index);
			}
		}

		public void SetRowRange(int fromX, int toX, int y, bool value)
		{
			// toX is exclusive, so it may equal X+Width and a range can reach the grid's last
			// column.
			if (fromX < X || toX > X + Width || y < Y || y >= Y + Height)
			{
				throw new IndexOutOfRangeException();
			}
			int fromIndex = (y - Y) * Width + fromX - X;
			int toIndex = (y - Y) * Width + toX - X;
			if (value)
			{
				cells.SetRange(fromIndex, toIndex);
			}
			else
			{
				cells.ClearRange(fromIndex, toIndex);
			}
		}

		/// <summary>
		/// Moves the grid and counts the move as part of the final translation.
		/// </summary>
		public void Offset(int dx, int dy)
		{
			X += dx;
			Y += dy;
			PlacedX += dx;
			PlacedY += dy;
		}

		/// <summary>
		/// Ors the other grid's set cells into this one, first growing this grid to the union of
		/// both boxes when the other doesn't fit inside.
		/// </summary>
		public void MergeFrom(OccupancyGrid other)
		{
			if (other.X < X || other.X >= X + Width || other.Y < Y || other.Y >= Y + Height || other.X + other.Width > X + Width || other.Y + other.Height > Y + Height)
			{
				Resize(Math.Min(other.X, X), Math.Min(other.Y, Y), Math.Max(other.X + other.Width, X + Width), Math.Max(other.Y + other.Height, Y + Height));
			}
			int index = other.cells.NextSetBit(0);
			while (index >= 0)
			{
				int x = index % other.Width + other.X;
				int y = index / other.Width + other.Y;
				int targetIndex = x - X + (y - Y) * Width;
				cells.Set(targetIndex);
				index = other.cells.NextSetBit(index + 1);
			}
		}

		/// <summary>
		/// Copies each set bit to its place in a bit vector with the new origin and extent; the new
		/// width changes the row stride, so bits are remapped one by one.
		/// </summary>
		internal void Resize(int minX, int minY, int maxX, int maxY)
		{
			int newWidth = maxX - minX;
			BitVector resized = new BitVector(newWidth * (maxY - minY));
			int index = cells.NextSetBit(0);
			while (index >= 0)
			{
				int x = index % Width + X;
				int y = index / Width + Y;
				resized.Set(x - minX + (y - minY) * newWidth);
				index = cells.NextSetBit(index + 1);
			}
			cells = resized;
			X = minX;
			Y = minY;
			Width = newWidth;
			Height = maxY - minY;
		}

		/// <summary>
		/// Looks for a cell set in both grids by a merge walk: each grid yields set cells within
		/// the window in row-major order, and whichever is behind skips ahead to the other's
		/// position. Example: first at (3,5) and second at (4,5) share the row, so first jumps to
		/// its next set cell at or after (4,5); equal positions return true, and running out in
		/// either grid returns false.
		/// </summary>
		public bool Overlaps(OccupancyGrid other)
		{
			if (other.X < X + Width && other.Y < Y + Height && other.X + other.Width > X && other.Y + other.Height > Y)
			{
				OccupancyGrid first = this;
				OccupancyGrid second = other;
				int minX = Math.Max(first.X, second.X);
				int maxX = Math.Min(first.X + first.Width, second.X + second.Width);
				int minY = Math.Max(first.Y, second.Y);
				int maxY = Math.Max(first.Y + first.Height, second.Y + second.Height);
				if (minX < maxX && minY < maxY)
				{
					int firstIndex = first.NextSetCell(minX, minY, minX, minY, maxX, maxY);
					int secondIndex = second.NextSetCell(minX, minY, minX, minY, maxX, maxY);
					while (firstIndex >= 0 && secondIndex >= 0)
					{
						int firstX = firstIndex % first.Width + first.X;
						int secondX = secondIndex % second.Width + second.X;
						int firstY = firstIndex / first.Width + first.Y;
						int secondY = secondIndex / second.Width + second.Y;
						if (firstY == secondY)
						{
							if (firstX != secondX)
							{
								if (firstX < secondX)
								{
									firstIndex = first.NextSetCell(secondX, secondY, minX, minY, maxX, maxY);
								}
								else
								{
									secondIndex = second.NextSetCell(firstX, firstY, minX, minY, maxX, maxY);
								}
								continue;
							}
							return true;
						}
						if (firstY < secondY)
						{
							firstIndex = first.NextSetCell(secondX, secondY, minX, minY, maxX, maxY);
						}
						else
						{
							secondIndex = second.NextSetCell(firstX, firstY, minX, minY, maxX, maxY);
						}
					}
					return false;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Returns the bit index, in this grid's own layout, of the next set cell at or after (x,
		/// y) that lies in the window [minX, maxX) x [minY, maxY), or -1. An index left of the
		/// window jumps to minX in its row, one right of it to the start of the next row. Example:
		/// Width 10, window columns 2 to 4, index 17 (row 1, column 7) moves to 20, and a set bit
		/// found there at column 0 moves the search on to 22.
		/// </summary>
		public int NextSetCell(int x, int y, int minX, int minY, int maxX, int maxY)
		{
			// The start cell and window are converted to this grid's local cells before the bit
			// scan.
			int index = x - X + (y - Y) * Width;
			minX -= X;
			maxX -= X;
			minY -= Y;
			maxY -= Y;
			bool inRange = index >= 0 && index % Width >= minX && index % Width < maxX && index / Width >= minY && index / Width < maxY;
			while (true)
			{
				if (!inRange)
				{
					if (index % Width < minX)
					{
						index += minX - index % Width;
					}
					else
					{
						index += Width - index % Width;
					}
				}
				index = cells.NextSetBit(index);
				if (index < 0)
				{
					return -1;
				}
				inRange = index % Width >= minX && index % Width < maxX && index / Width >= minY && index / Width < maxY;
				if (inRange)
				{
					return index;
				}
			}
		}

		/// <summary>
		/// Text view of the grid: one line per row, '#' for set and '.' for free, under the origin.
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder(Width * Height + Height + 1);
			int index = 0;
			for (int i = 0; i < Height; i++)
			{
				for (int j = 0; j < Width; j++)
				{
					if (cells.Get(index))
					{
						stringBuilder.Append('#');
					}
					else
					{
						stringBuilder.Append('.');
					}
					index++;
				}
				stringBuilder.Append('\n');
			}
			return "x: " + X + " y: " + Y + "\n" + stringBuilder;
		}
	}

	/// <summary>
	/// Returns max |dx| plus max |dy| over every segment endpoint in both lists, measured from the
	/// center cell. Every segment point lies within that many cells of the center, so a larger
	/// circle can't meet any segment; both lists empty gives int.MaxValue. Example: endpoints
	/// (12,3) and (12,20) with center (10,10) give 2 + 10 = 12.
	/// </summary>
	private static int GetSegmentExtent(YList[] segmentLists, int centerX, int centerY)
	{
		int extent = int.MaxValue;
		if (segmentLists[0].IsEmpty() && segmentLists[1].IsEmpty())
		{
			return extent;
		}
		double maxDx = 0.0;
		double maxDy = 0.0;
		for (int i = 0; i < segmentLists.Length; i++)
		{
			ICursor cursor = segmentLists[i].Cursor();
			while (cursor.Ok)
			{
				PrioritizedSegment segment = (PrioritizedSegment)cursor.Current;
				YPoint firstEndPoint = segment.FirstEndPoint;
				YPoint secondEndPoint = segment.SecondEndPoint;
				maxDx = Math.Max(maxDx, Math.Abs(centerX - firstEndPoint.X));
				maxDx = Math.Max(maxDx, Math.Abs(centerX - secondEndPoint.X));
				maxDy = Math.Max(maxDy, Math.Abs(centerY - firstEndPoint.Y));
				maxDy = Math.Max(maxDy, Math.Abs(centerY - secondEndPoint.Y));
				cursor.Next();
			}
		}
		return LangSupport.TruncateToInt(maxDx + maxDy);
	}

	/// <summary>
	/// Resets the timer and graph, builds the movable group from groupInfo's nodes and the fixed
	/// group from nodes the provider flags, then places only the movable group. With a nonempty
	/// boundary it tries segments first and falls back to PlaceGroup; a failed placement is retried
	/// once with the regions cleared when the finder allows a fallback.
	/// </summary>
	public virtual void PlaceNodes(LayoutGraph layoutGraph, IDataProvider fixedNodeProvider, IDataProvider edgeFilter, NodeGroupInfo groupInfo, RegionFinder regionFinder, bool horizontalOnly)
	{
		startTime = LangSupport.GetFixedTimeMillis();
		graph = layoutGraph;
		if (layoutGraph.GetDataProvider(GroupingKeys.GroupDpKey) != null)
		{
			groupingSupport = new GroupingSupport(layoutGraph);
		}
		groups = new YList();
		// The node list serves both as the key and as the members of the movable group.
		groups.Add(new NodeGroup(this, groupInfo.GetNodes(), groupInfo.GetNodes(), false, edgeFilter));
		NodeList fixedNodes = new NodeList();
		INodeCursor nodes = layoutGraph.GetNodeCursor();
		while (nodes.Ok)
		{
			Node node = nodes.Node;
			if (fixedNodeProvider.GetBool(node))
			{
				fixedNodes.Add(node);
			}
			nodes.Next();
		}
		groups.Add(new NodeGroup(this, fixedNodes, fixedNodes, true, edgeFilter));
		// CollectObstacles and CollectGroupItems skip every fixed kind, so with nodes, edges and
		// labels all fixed there is nothing to rasterize and placement is skipped.
		if (!EdgesFixed() || !LabelsFixed() || !NodesFixed())
		{
			ICursor cursor = groups.Cursor();
			while (cursor.Ok && IsWithinTimeBudget())
			{
				NodeGroup group = (NodeGroup)cursor.Current;
				if (!group.IsNodeGroup())
				{
					IOrderedObjectSet boundary = groupInfo.GetBoundary();
					bool placed = false;
					if (boundary != null && !CollectionExtensions.IsEmptyCollection<object>(boundary))
					{
						PlacementCandidate candidate = PlaceOnSegments(group, regionFinder, boundary, horizontalOnly);
						if (candidate != null)
						{
							placed = true;
							// Grid placement is only cell-accurate; snapping puts the group center
							// exactly on the source line or crossing.
							if (alignToEdges)
							{
								AlignToSegments(group, candidate);
							}
						}
						else
						{
							placed = PlaceGroup(group, regionFinder);
						}
					}
					else
					{
						placed = PlaceGroup(group, regionFinder);
					}
					// Clearing both regions lets PlaceGroup search the whole drawing on the second
					// try.
					if (!placed && regionFinder != null && regionFinder.AllowsFallback)
					{
						regionFinder.Region = null;
						regionFinder.OuterRegion = null;
						placed = PlaceGroup(group, regionFinder);
					}
					// Runs after every placement, snapped or not, and acts only on a non-strict
					// region that doesn't contain the group.
					if (alignToEdges && !preserveLayout)
					{
						MoveIntoRegion(group, regionFinder);
					}
				}
				cursor.Next();
			}
		}
		// Released at the end of each call; the next call creates it again if the provider is
		// present.
		if (groupingSupport != null)
		{
			groupingSupport.Dispose();
			groupingSupport = null;
		}
	}

	/// <summary>
	/// For each source segment of the candidate, shifts the group so its bounding center lies on
	/// that segment's line: vertical lines fix x, horizontal lines fix y, so a crossing fixes both
	/// axes. Example: center x 47 and a vertical line at x 50 move the group by +3 horizontally.
	/// The center is measured once and each translation moves a single axis.
	/// </summary>
	private void AlignToSegments(NodeGroup group, PlacementCandidate candidate)
	{
		YRectangle bounds = group.GetBoundingBox();
		YPoint center = new YPoint(bounds.OriginX + 0.5 * bounds.WidthValue, bounds.OriginY + 0.5 * bounds.HeightValue);
		if (candidate.Segments.IsEmpty())
		{
			return;
		}
		ICursor cursor = candidate.Segments.Cursor();
		while (cursor.Ok)
		{
			// Uses the original layout-coordinate segment rather than the cell-rounded one, so the
			// snap is exact.
			LineSegment segment = ((PrioritizedSegment)cursor.Current).SourceSegment();
			if (segment.FirstEndPoint.X == segment.SecondEndPoint.X)
			{
				group.Translate(segment.FirstEndPoint.X - center.X, 0.0);
			}
			else
			{
				group.Translate(0.0, segment.FirstEndPoint.Y - center.Y);
			}
			cursor.Next();
		}
	}

	/// <summary>
	/// Pulls a group that sticks out of a non-strict region back inside, axis by axis: if the
	/// region is narrower than the group it centers the group on that axis, otherwise it shifts by
	/// the overhang on whichever side sticks out. Example: region x 0 to 100 and group x 90 to 130
	/// give a shift of -30, ending at 60 to 100.
	/// </summary>
	private void MoveIntoRegion(NodeGroup group, RegionFinder regionFinder)
	{
		if (regionFinder != null && regionFinder.Region != null && !regionFinder.IsStrict)
		{
			YRectangle region = regionFinder.Region;
			YPoint regionCenter = new YPoint(region.OriginX + 0.5 * region.WidthValue, region.OriginY + 0.5 * region.HeightValue);
			YRectangle bounds = group.GetBoundingBox();
			YPoint groupCenter = new YPoint(bounds.OriginX + 0.5 * bounds.WidthValue, bounds.OriginY + 0.5 * bounds.HeightValue);
			if (!region.Contains(bounds))
			{
				if (region.Width < bounds.Width)
				{
					group.Translate(regionCenter.X - groupCenter.X, 0.0);
				}
				else if (region.OriginX > bounds.OriginX)
				{
					group.Translate(region.OriginX - bounds.OriginX, 0.0);
				}
				else if (region.OriginX + region.WidthValue < bounds.OriginX + bounds.WidthValue)
				{
					group.Translate(region.OriginX + region.WidthValue - bounds.OriginX - bounds.WidthValue, 0.0);
				}
				if (region.Height < bounds.Height)
				{
					group.Translate(0.0, regionCenter.Y - groupCenter.Y);
				}
				else if (region.OriginY > bounds.OriginY)
				{
					group.Translate(0.0, region.OriginY - bounds.OriginY);
				}
				else if (region.OriginY + region.HeightValue < bounds.OriginY + bounds.HeightValue)
				{
					group.Translate(0.0, region.OriginY + region.HeightValue - bounds.OriginY - bounds.HeightValue);
				}
			}
		}
	}

	/// <summary>
	/// Elapsed milliseconds since PlaceNodes began, compared against timeBudget; at the default
	/// 1000 the searches stop after one second.
	/// </summary>
	internal bool IsWithinTimeBudget()
	{
		return LangSupport.GetFixedTimeMillis() - startTime < timeBudget;
	}

	/// <summary>
	/// Picks a cell size large enough that a grid spanning all other groups plus this group's size
	/// stays well below MaxGridExtent cells. With m the larger of total width and total height
	/// divided by 46340, the result is floor(6m); for totals below about 7723 units it is 0 and
	/// leaves cellSize unchanged. Example: total width 100000 gives m about 2.158 and a minimum of
	/// 12.
	/// </summary>
	private int GetMinimumCellSize(NodeGroup group)
	{
		double minX = double.MaxValue;
		double minY = double.MaxValue;
		double maxX = double.MinValue;
		double maxY = double.MinValue;
		ICursor cursor = groups.Cursor();
		while (cursor.Ok)
		{
			NodeGroup other = (NodeGroup)cursor.Current;
			if (other != group)
			{
				YRectangle otherBounds = other.GetBoundingBox();
				minX = Math.Min(minX, otherBounds.OriginX);
				minY = Math.Min(minY, otherBounds.OriginY);
				maxX = Math.Max(maxX, otherBounds.OriginX + otherBounds.WidthValue);
				maxY = Math.Max(maxY, otherBounds.OriginY + otherBounds.HeightValue);
			}
			cursor.Next();
		}
		YRectangle bounds = group.GetBoundingBox();
		double totalWidth = maxX - minX + bounds.WidthValue;
		double totalHeight = maxY - minY + bounds.HeightValue;
		double minSize = Math.Max(totalWidth / (double)MaxGridExtent, totalHeight / (double)MaxGridExtent);
		return LangSupport.TruncateToInt(Math.Floor(Math.Max(5.0 * minSize + totalWidth / (double)MaxGridExtent, 5.0 * minSize + totalHeight / (double)MaxGridExtent)));
	}

	/// <summary>
	/// Converts maxSpan to cells, rounding down, and caps it by the region finder's radius when
	/// there is one. Example: maxSpan 200 and cellSize 10 give 20 cells; int.MaxValue stays
	/// unlimited.
	/// </summary>
	private int GetSearchLimit(RegionFinder regionFinder)
	{
		int limit = ((maxSpan == int.MaxValue) ? int.MaxValue : LangSupport.TruncateToInt(Math.Floor((double)maxSpan / cellSize)));
		if (regionFinder != null)
		{
			limit = Math.Min(limit, regionFinder.GetRegionRadius());
		}
		return limit;
	}

	/// <summary>
	/// Rasterizes obstacles and the group, gathers boundary segments around the group center in
	/// cell units, caps the search at the segments' reach and lets the group grid find a free spot
	/// on a segment or crossing. The graph is moved only when a candidate comes back.
	/// </summary>
	private PlacementCandidate PlaceOnSegments(NodeGroup group, RegionFinder regionFinder, IOrderedObjectSet boundary, bool horizontalOnly)
	{
		YRectangle bounds = group.GetBoundingBox();
		double previousCellSize = cellSize;
		if (adaptiveCellSize)
		{
			// Chooses a cell size so the margin-padded group box covers about 150 cells. Example:
			// a 100 by 50 box with nodeMargin 15 gives 130 * 80 / 150 = 69.3, square root 8.33,
			// rounded up to 9.
			cellSize = LangSupport.TruncateToInt(Math.Ceiling(Math.Sqrt((bounds.Height + (double)(2 * nodeMargin)) * (bounds.Width + (double)(2 * nodeMargin)) / 150.0)));
		}
		// When adaptiveCellSize is off, a raise here stays in the field for later calls, since
		// only the adaptive value is restored at the end.
		cellSize = Math.Max(cellSize, GetMinimumCellSize(group));
		if (regionFinder != null)
		{
			regionFinder.ComputeRegions(bounds, cellSize);
			// An unresolved non-strict region without preserveLayout ends the attempt, so
			// PlaceNodes falls back to PlaceGroup.
			if (!preserveLayout && !regionFinder.IsStrict && regionFinder.IsUnresolved())
			{
				return null;
			}
		}
		YPoint center = new YPoint(bounds.OriginX + 0.5 * bounds.WidthValue, bounds.OriginY + 0.5 * bounds.HeightValue);
		// Obstacles come from the whole drawing here, unlike in PlaceGroup, which limits them to
		// the region.
		YList obstacles = CollectObstacles(null, group);
		OccupancyGrid obstacleGrid = CreateGrid(obstacles, 0.0);
		YList groupItems = CollectGroupItems(group);
		// With a boundary and alignment on, nodes get one extra cell of padding, covering the
		// sub-cell shift AlignToSegments applies after the grid search.
		OccupancyGrid groupGrid = CreateGrid(groupItems, nodeMargin + ((!CollectionExtensions.IsEmptyCollection<object>(boundary) && alignToEdges) ? cellSize : 0.0));
		int cellX = LangSupport.TruncateToInt(Math.Floor(center.X / cellSize));
		int cellY = LangSupport.TruncateToInt(Math.Floor(center.Y / cellSize));
		// Ring spacing in cells, at least one. Example: edgeSpacing 10 and cellSize 9 give
		// ceil(1.11) = 2.
		int step = LangSupport.TruncateToInt(Math.Max(1.0, Math.Ceiling((double)edgeSpacing / cellSize)));
		int limit = GetSearchLimit(regionFinder);
		YList[] segments = CollectSegments(limit, boundary, cellX, cellY);
		limit = Math.Min(limit, GetSegmentExtent(segments, cellX, cellY));
		YList intersections = FindIntersections(segments[IntersectionSegmentsIndex]);
		// Overlaps are minimized only without preserveLayout and without a strict region, and then
		// only for grids under 150 cells or adaptive cell sizes; otherwise any overlap rejects a
		// spot.
		bool minimizeOverlaps = ((!preserveLayout && (regionFinder == null || !regionFinder.IsStrict)) ? (groupGrid.Width * groupGrid.Height < MinCellCount || adaptiveCellSize) : false);
		PlacementCandidate result = groupGrid.TryPlaceNear(obstacleGrid, cellX, cellY, step, limit, minimizeOverlaps, regionFinder, segments[SearchSegmentsIndex], intersections, horizontalOnly);
		if (result != null)
		{
			group.Translate((double)groupGrid.GetPlacedX() * cellSize, (double)groupGrid.GetPlacedY() * cellSize);
		}
		if (adaptiveCellSize)
		{
			cellSize = previousCellSize;
		}
		return result;
	}

	/// <summary>
	/// Converts boundary segments to cell units and sorts them into two lists: those whose box
	/// touches the square of half-side limit around the center (all when unlimited) for circle
	/// searching, and those within searchRadius in cells for crossings. A segment that is neither
	/// horizontal nor vertical throws.
	/// </summary>
	private YList[] CollectSegments(int limit, IOrderedObjectSet boundary, int cellX, int cellY)
	{
		YList[] lists = new YList[2]
		{
			new YList(),
			new YList()
		};
		int horizontalCount = 0;
		int verticalCount = 0;
		IToggleable iterator = CollectionExtensions.AsIterator<object>(boundary);
		while (iterator.IsEnabled())
		{
			LineSegment segment = (LineSegment)iterator.GetValue();
			bool accepted = false;
			if (segment.FirstEndPoint.X == segment.SecondEndPoint.X)
			{
				verticalCount++;
				// The count rises before the test, so the 100th and later segments of an
				// orientation are ignored.
				accepted = verticalCount < MaxSegmentsPerOrientation;
			}
			else
			{
				if (segment.FirstEndPoint.Y != segment.SecondEndPoint.Y)
				{
					throw new Exception("found non horizontal/vertical line segment!");
				}
				horizontalCount++;
				accepted = horizontalCount < MaxSegmentsPerOrientation;
			}
			if (accepted)
			{
				PrioritizedSegment gridSegment = ToPrioritizedSegment(segment, cellSize);
				double minX = Math.Min(gridSegment.FirstEndPoint.X, gridSegment.SecondEndPoint.X);
				double maxX = Math.Max(gridSegment.FirstEndPoint.X, gridSegment.SecondEndPoint.X);
				double minY = Math.Min(gridSegment.FirstEndPoint.Y, gridSegment.SecondEndPoint.Y);
				double maxY = Math.Max(gridSegment.FirstEndPoint.Y, gridSegment.SecondEndPoint.Y);
				if (limit < int.MaxValue)
				{
					if (!(cellX - limit > maxX || cellX + limit < minX || cellY - limit > maxY || cellY + limit < minY))
					{
						lists[SearchSegmentsIndex].Add(gridSegment);
					}
				}
				else
				{
					lists[SearchSegmentsIndex].Add(gridSegment);
				}
				// Example: searchRadius 200 with cellSize 10 gives a square of half-side 20 cells
				// for crossing segments.
				double radius = Math.Floor((double)searchRadius / cellSize);
				if (!(cellX - radius > maxX || cellX + radius < minX || cellY - radius > maxY || cellY + radius < minY))
				{
					lists[IntersectionSegmentsIndex].Add(gridSegment);
				}
			}
		}
		return lists;
	}

	/// <summary>
	/// Returns every crossing among the given segments as a two-segment candidate.
	/// </summary>
	private YList FindIntersections(YList segments)
	{
		IntersectionCollector collector = new IntersectionCollector();
		IntersectionAlgorithm.Intersect(segments, collector);
		return collector.Candidates();
	}

	/// <summary>
	/// Rings around the current center with obstacles limited to the region. If that fails under
	/// preserveLayout or a strict region, the grid is reset to where it started and searched again
	/// with no region limit, all obstacles, the finder inactive and no overlap minimizing. Returns
	/// whether a free spot was found; the graph is moved by whatever shift the grid kept, even on
	/// failure.
	/// </summary>
	private bool PlaceGroup(NodeGroup group, RegionFinder regionFinder)
	{
		double previousCellSize = cellSize;
		YRectangle bounds = group.GetBoundingBox();
		if (adaptiveCellSize)
		{
			cellSize = LangSupport.TruncateToInt(Math.Ceiling(Math.Sqrt((bounds.Height + (double)(2 * nodeMargin)) * (bounds.Width + (double)(2 * nodeMargin)) / 150.0)));
		}
		cellSize = Math.Max(cellSize, GetMinimumCellSize(group));
		if (regionFinder != null)
		{
			regionFinder.ComputeRegions(bounds, cellSize);
			if (!preserveLayout && !regionFinder.IsStrict && regionFinder.IsUnresolved())
			{
				return false;
			}
		}
		YPoint center = new YPoint(bounds.OriginX + 0.5 * bounds.WidthValue, bounds.OriginY + 0.5 * bounds.HeightValue);
		YList obstacles = CollectObstacles(regionFinder, group);
		OccupancyGrid obstacleGrid = CreateGrid(obstacles, 0.0);
		YList groupItems = CollectGroupItems(group);
		OccupancyGrid groupGrid = CreateGrid(groupItems, nodeMargin);
		int cellX = LangSupport.TruncateToInt(Math.Floor(center.X / cellSize));
		int cellY = LangSupport.TruncateToInt(Math.Floor(center.Y / cellSize));
		int step = LangSupport.TruncateToInt(Math.Max(1.0, Math.Ceiling((double)edgeSpacing / cellSize)));
		int limit = GetSearchLimit(regionFinder);
		bool minimizeOverlaps = ((!preserveLayout && (regionFinder == null || !regionFinder.IsStrict)) ? (groupGrid.Width * groupGrid.Height < MinCellCount || adaptiveCellSize) : false);
		// Captured before TryPlaceAt recenters the grid, so the retry can start from the original
		// position with zero placed offset.
		YPoint origin = new YPoint(groupGrid.X, groupGrid.Y);
		bool placed;
		if (!(placed = groupGrid.TryPlaceAt(obstacleGrid, cellX, cellY, step, limit, regionFinder, minimizeOverlaps)) && regionFinder != null && (preserveLayout || regionFinder.IsStrict))
		{
			groupGrid.X = LangSupport.TruncateToInt(origin.X);
			groupGrid.PlacedX = 0;
			groupGrid.Y = LangSupport.TruncateToInt(origin.Y);
			groupGrid.PlacedY = 0;
			limit = GetSearchLimit(null);
			obstacles = CollectObstacles(null, group);
			obstacleGrid = CreateGrid(obstacles, 0.0);
			// The finder is switched off only around the retry and turned back on afterwards.
			regionFinder.SetActive(false);
			placed = groupGrid.TryPlaceAt(obstacleGrid, cellX, cellY, step, limit, regionFinder, false);
			regionFinder.SetActive(true);
		}
		if (groupGrid.GetPlacedX() != 0 || groupGrid.GetPlacedY() != 0)
		{
			group.Translate((double)groupGrid.GetPlacedX() * cellSize, (double)groupGrid.GetPlacedY() * cellSize);
		}
		if (adaptiveCellSize)
		{
			cellSize = previousCellSize;
		}
		return placed;
	}

	/// <summary>
	/// Floors both endpoints to cell indices, keeps an existing priority or uses 100, and stores
	/// the original segment. Example: (25,40) to (25,95) with size 10 becomes (2,4) to (2,9).
	/// </summary>
	internal static PrioritizedSegment ToPrioritizedSegment(LineSegment segment, double size)
	{
		int priority = ((segment is PrioritizedSegment prioritized) ? prioritized.Priority() : DefaultSegmentPriority);
		YPoint firstEndPoint = segment.FirstEndPoint;
		YPoint secondEndPoint = segment.SecondEndPoint;
		YPoint firstCell = new YPoint(LangSupport.TruncateToInt(Math.Floor(firstEndPoint.X / size)), LangSupport.TruncateToInt(Math.Floor(firstEndPoint.Y / size)));
		YPoint secondCell = new YPoint(LangSupport.TruncateToInt(Math.Floor(secondEndPoint.X / size)), LangSupport.TruncateToInt(Math.Floor(secondEndPoint.Y / size)));
		return new PrioritizedSegment(firstCell, secondCell, priority, segment);
	}

	/// <summary>
	/// Gathers items of every group except the excluded one, keeping labels only when labels aren't
	/// fixed, edge paths only when edges aren't, and nodes only when nodes aren't. With a region,
	/// only items touching it count.
	/// </summary>
	private YList CollectObstacles(RegionFinder regionFinder, NodeGroup excludedGroup)
	{
		YList obstacles = new YList();
		YRectangle region = regionFinder?.Region;
		ICursor cursor = groups.Cursor();
		while (cursor.Ok)
		{
			NodeGroup group = (NodeGroup)cursor.Current;
			if (group != excludedGroup)
			{
				ICursor itemCursor = group.Items().Cursor();
				while (itemCursor.Ok)
				{
					LayoutItem item = (LayoutItem)itemCursor.Current;
					// A label with labels fixed falls through to the later tests and, being
					// neither an edge path nor a node, is dropped.
					if (!LabelsFixed() && item.IsLabel())
					{
						if (region == null || item.OverlapsRegion(region))
						{
							obstacles.Add(item);
						}
					}
					else if (!EdgesFixed() && item.kind == LayoutItem.KindEdgePath)
					{
						if (region == null || item.OverlapsRegion(region))
						{
							obstacles.Add(item);
						}
					}
					else if (!NodesFixed() && item.kind == LayoutItem.KindNode && (region == null || item.OverlapsRegion(region)))
					{
						obstacles.Add(item);
					}
					itemCursor.Next();
				}
			}
			cursor.Next();
		}
		return obstacles;
	}

	/// <summary>
	/// Same kind rules as CollectObstacles, for one group and without a region test.
	/// </summary>
	private YList CollectGroupItems(NodeGroup group)
	{
		YList result = new YList();
		ICursor cursor = group.Items().Cursor();
		while (cursor.Ok)
		{
			LayoutItem item = (LayoutItem)cursor.Current;
			if (!LabelsFixed() && item.IsLabel())
			{
				result.Add(item);
			}
			else if (!EdgesFixed() && item.kind == LayoutItem.KindEdgePath)
			{
				result.Add(item);
			}
			else if (!NodesFixed() && item.kind == LayoutItem.KindNode)
			{
				result.Add(item);
			}
			cursor.Next();
		}
		return result;
	}

	/// <summary>
	/// Rasterizes items in two passes: first their extent in cells, then their cells. Edge paths
	/// are marked segment by segment, nodes are padded by margin, and other items use their box. An
	/// empty list gives an empty 5 by 5 grid at the origin.
	/// </summary>
	private OccupancyGrid CreateGrid(YList items, double margin)
	{
		if (items.IsEmpty())
		{
			return new OccupancyGrid(this, 0, 0, 5, 5);
		}
		int minX = int.MaxValue;
		int maxX = int.MinValue;
		int minY = int.MaxValue;
		int maxY = int.MinValue;
		Rectangle2D frame = new Rectangle2D();
		ICursor cursor = items.Cursor();
		while (cursor.Ok)
		{
			LayoutItem item = (LayoutItem)cursor.Current;
			if (item.kind == LayoutItem.KindEdgePath)
			{
				ILineSegmentCursor lineSegmentCursor = graph.GetPath((Edge)item.element).LineSegments();
				while (lineSegmentCursor.Ok)
				{
					LineSegment lineSegment = lineSegmentCursor.LineSegment;
					minX = Math.Min(minX, LangSupport.TruncateToInt(Math.Floor(lineSegment.FirstEndPoint.X / cellSize)));
					maxX = Math.Max(maxX, LangSupport.TruncateToInt(Math.Floor(lineSegment.FirstEndPoint.X / cellSize)));
					minY = Math.Min(minY, LangSupport.TruncateToInt(Math.Floor(lineSegment.FirstEndPoint.Y / cellSize)));
					maxY = Math.Max(maxY, LangSupport.TruncateToInt(Math.Floor(lineSegment.FirstEndPoint.Y / cellSize)));
					minX = Math.Min(minX, LangSupport.TruncateToInt(Math.Floor(lineSegment.SecondEndPoint.X / cellSize)));
					maxX = Math.Max(maxX, LangSupport.TruncateToInt(Math.Floor(lineSegment.SecondEndPoint.X / cellSize)));
					minY = Math.Min(minY, LangSupport.TruncateToInt(Math.Floor(lineSegment.SecondEndPoint.Y / cellSize)));
					maxY = Math.Max(maxY, LangSupport.TruncateToInt(Math.Floor(lineSegment.SecondEndPoint.Y / cellSize)));
					lineSegmentCursor.Next();
				}
			}
			else if (margin > 0.0 && item.kind == LayoutItem.KindNode)
			{
				YRectangle boundingBox = item.BoundingBox;
				// Example: a node spanning x 0 to 40 with margin 15 and cellSize 10 covers -15 to
				// 55, so cells -2 to 5.
				frame.SetFrame(boundingBox.X - margin, boundingBox.Y - margin, boundingBox.Width + 2.0 * margin, boundingBox.Height + 2.0 * margin);
				minX = Math.Min(LangSupport.TruncateToInt(Math.Floor(frame.left / cellSize)), minX);
				minY = Math.Min(LangSupport.TruncateToInt(Math.Floor(frame.top / cellSize)), minY);
				maxX = Math.Max(LangSupport.TruncateToInt(Math.Floor((frame.left + frame.width) / cellSize)), maxX);
				maxY = Math.Max(LangSupport.TruncateToInt(Math.Floor((frame.top + frame.height) / cellSize)), maxY);
			}
			else
			{
				YRectangle boundingBox = item.BoundingBox;
				frame.SetFrame(boundingBox.X, boundingBox.Y, boundingBox.Width, boundingBox.Height);
				minX = Math.Min(LangSupport.TruncateToInt(Math.Floor(frame.left / cellSize)), minX);
				minY = Math.Min(LangSupport.TruncateToInt(Math.Floor(frame.top / cellSize)), minY);
				maxX = Math.Max(LangSupport.TruncateToInt(Math.Floor((frame.left + frame.width) / cellSize)), maxX);
				maxY = Math.Max(LangSupport.TruncateToInt(Math.Floor((frame.top + frame.height) / cellSize)), maxY);
			}
			cursor.Next();
		}
		// Two spare cells on each side keep FillRect's exclusive end, the right cell plus one,
		// inside the grid. The example above gives minX -4 and width 11.
		minX -= 2;
		minY -= 2;
		maxX += 2;
		maxY += 2;
		OccupancyGrid grid = new OccupancyGrid(this, minX, minY, maxX - minX, maxY - minY);
		ICursor fillCursor = items.Cursor();
		while (fillCursor.Ok)
		{
			LayoutItem item = (LayoutItem)fillCursor.Current;
			if (item.kind == LayoutItem.KindEdgePath)
			{
				ILineSegmentCursor lineSegmentCursor = graph.GetPath((Edge)item.element).LineSegments();
				while (lineSegmentCursor.Ok)
				{
					LineSegment lineSegment = lineSegmentCursor.LineSegment;
					MarkSegmentCells(grid, lineSegment.FirstEndPoint.X, lineSegment.FirstEndPoint.Y, lineSegment.SecondEndPoint.X, lineSegment.SecondEndPoint.Y, cellSize);
					lineSegmentCursor.Next();
				}
			}
			else if (margin > 0.0 && item.kind == LayoutItem.KindNode)
			{
				YRectangle boundingBox = item.BoundingBox;
				frame.SetFrame(boundingBox.X - margin, boundingBox.Y - margin, boundingBox.Width + 2.0 * margin, boundingBox.Height + 2.0 * margin);
				// The end is the cell holding the right or bottom edge plus one, since FillRect
				// excludes its end.
				grid.FillRect(LangSupport.TruncateToInt(Math.Floor(frame.left / cellSize)), LangSupport.TruncateToInt(Math.Floor(frame.top / cellSize)), 1 + LangSupport.TruncateToInt(Math.Floor((frame.left + frame.width) / cellSize)), 1 + LangSupport.TruncateToInt(Math.Floor((frame.top + frame.height) / cellSize)));
			}
			else
			{
				YRectangle boundingBox = item.BoundingBox;
				frame.SetFrame(boundingBox.X, boundingBox.Y, boundingBox.Width, boundingBox.Height);
				grid.FillRect(LangSupport.TruncateToInt(Math.Floor(frame.left / cellSize)), LangSupport.TruncateToInt(Math.Floor(frame.top / cellSize)), 1 + LangSupport.TruncateToInt(Math.Floor((frame.left + frame.width) / cellSize)), 1 + LangSupport.TruncateToInt(Math.Floor((frame.top + frame.height) / cellSize)));
			}
			fillCursor.Next();
		}
		// Without shrinking, enclosed gaps are filled so each grid acts as a solid block.
		if (!shrinkBounds)
		{
			grid.Compact();
		}
		return grid;
	}

	/// <summary>
	/// Sets every cell the segment passes through. Same-column or same-row segments fill a straight
	/// run; otherwise it walks along the longer axis one cell at a time, marking the cell where the
	/// line enters each column or row and, if different, the one where it leaves. Along the longer
	/// axis the slope is below 1 in magnitude, so one step crosses at most one border and two cells
	/// per step suffice.
	/// </summary>
	internal static void MarkSegmentCells(OccupancyGrid grid, double x1, double y1, double x2, double y2, double size)
	{
		double dx = x2 - x1;
		double dy = y2 - y1;
		// Tolerance for near-zero spans: 0.1 divided by ten for each decimal digit of the rounded
		// size plus one, capped at 1e-5. Example: size 10 gives 11, two digits, 0.001, so 1e-5.
		double epsilonX = 0.1;
		if (size > 1.0)
		{
			for (int digits = 1 + LangSupport.TruncateToInt(LangSupport.RoundToEven(size)); digits > 0; digits /= 10)
			{
				epsilonX /= 10.0;
			}
		}
		epsilonX = Math.Min(epsilonX, 1E-05);
		double epsilonY = 0.1;
		if (size > 1.0)
		{
			for (int digits = 1 + LangSupport.TruncateToInt(LangSupport.RoundToEven(size)); digits > 0; digits /= 10)
			{
				epsilonY /= 10.0;
			}
		}
		epsilonY = Math.Min(epsilonY, 1E-05);
		int startX = LangSupport.TruncateToInt(Math.Floor(x1 / size));
		int startY = LangSupport.TruncateToInt(Math.Floor(y1 / size));
		int endX = LangSupport.TruncateToInt(Math.Floor(x2 / size));
		int endY = LangSupport.TruncateToInt(Math.Floor(y2 / size));
		int spanX = endX - startX;
		int spanY = endY - startY;
		if (spanX == 0 || Math.Abs(dx) < epsilonX)
		{
			grid.FillRect(startX, Math.Min(startY, endY), startX + 1, Math.Max(startY, endY) + 1);
			return;
		}
		if (spanY == 0 || Math.Abs(dy) < epsilonY)
		{
			grid.FillRect(Math.Min(startX, endX), startY, Math.Max(startX, endX) + 1, startY + 1);
			return;
		}
		if (Math.Abs(dx) > Math.Abs(dy))
		{
			// The second endpoint is the left one here, so the walk starts from it.
			if (startX > endX)
			{
				double slope = dy / dx;
				double currentY = y2;
				// nextY is the y where the segment leaves the current column: the distance to
				// the column's right border times the slope is added to y.
				double nextY = ((Math.Floor(x2 / size) + 1.0) * size - x2) * slope + y2;
				// Change in y across one full column.
				double stepY = size * slope;
				for (int x = endX; x < startX; x++)
				{
					int cellY = LangSupport.TruncateToInt(Math.Floor(currentY / size));
					int nextCellY = LangSupport.TruncateToInt(Math.Floor(nextY / size));
					grid.SetCell(x, cellY, true);
					if (cellY != nextCellY && x < startX)
					{
						grid.SetCell(x, nextCellY, true);
					}
					currentY = nextY;
					nextY += stepY;
				}
				// The last column is marked after the loop, plus the endpoint's own cell if the
				// tracked row differs, so the endpoint cell is always set.
				int lastCellY = LangSupport.TruncateToInt(Math.Floor(currentY / size));
				grid.SetCell(startX, lastCellY, true);
				if (lastCellY != startY)
				{
					grid.SetCell(startX, startY, true);
				}
			}
			else
			{
				// Example with size 10 from (5,5) to (35,18): slope 0.433 and first border y 7.17
				// keep column 0 in row 0; column 1 runs 7.17 to 11.5, so rows 0 and 1 are set;
				// column 2 gives row 1; the end column 3 gets row 1, which equals endY.
				double slope = dy / dx;
				double currentY = y1;
				double nextY = ((Math.Floor(x1 / size) + 1.0) * size - x1) * slope + y1;
				double stepY = size * slope;
				for (int x = startX; x < endX; x++)
				{
					int cellY = LangSupport.TruncateToInt(Math.Floor(currentY / size));
					int nextCellY = LangSupport.TruncateToInt(Math.Floor(nextY / size));
					grid.SetCell(x, cellY, true);
					if (cellY != nextCellY)
					{
						grid.SetCell(x, nextCellY, true);
					}
					currentY = nextY;
					nextY += stepY;
				}
				int lastCellY = LangSupport.TruncateToInt(Math.Floor(currentY / size));
				grid.SetCell(endX, lastCellY, true);
				if (lastCellY != endY)
				{
					grid.SetCell(endX, endY, true);
				}
			}
		}
		else if (startY > endY)
		{
			// Mirrors the horizontal case with x and y swapped, walking rows from the lower-y end,
			// which is the second endpoint here.
			double slope = dx / dy;
			double currentX = x2;
			double nextX = ((Math.Floor(y2 / size) + 1.0) * size - y2) * slope + x2;
			double stepX = size * slope;
			for (int y = endY; y < startY; y++)
			{
				int cellX = LangSupport.TruncateToInt(Math.Floor(currentX / size));
				int nextCellX = LangSupport.TruncateToInt(Math.Floor(nextX / size));
				grid.SetCell(cellX, y, true);
				if (cellX != nextCellX)
				{
					grid.SetCell(nextCellX, y, true);
				}
				currentX = nextX;
				nextX += stepX;
			}
			int lastCellX = LangSupport.TruncateToInt(Math.Floor(currentX / size));
			grid.SetCell(lastCellX, startY, true);
			if (lastCellX != startX)
			{
				grid.SetCell(startX, startY, true);
			}
		}
		else
		{
			// Same row walk starting from the first endpoint, which has the lower y.
			double slope = dx / dy;
			double currentX = x1;
			double nextX = ((Math.Floor(y1 / size) + 1.0) * size - y1) * slope + x1;
			double stepX = size * slope;
			for (int y = startY; y < endY; y++)
			{
				int cellX = LangSupport.TruncateToInt(Math.Floor(currentX / size));
				int nextCellX = LangSupport.TruncateToInt(Math.Floor(nextX / size));
				grid.SetCell(cellX, y, true);
				if (cellX != nextCellX)
				{
					grid.SetCell(nextCellX, y, true);
				}
				currentX = nextX;
				nextX += stepX;
			}
			int lastCellX = LangSupport.TruncateToInt(Math.Floor(currentX / size));
			grid.SetCell(lastCellX, endY, true);
			if (lastCellX != endX)
			{
				grid.SetCell(endX, endY, true);
			}
		}
	}
}
